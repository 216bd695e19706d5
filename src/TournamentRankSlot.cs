/*
 * Fills one leaderboard row from a LeaderboardRank: an avatar, the rank, name, score, winnings and
 * a trophy count. The current player's row shows "YOU" and turns on its highlight background.
 */
using UnityEngine;

using UnityEngine.UI;
using Facebook.MiniJSON;

public class TournamentRankSlot : MonoBehaviour {

    public TextBoxProxy _rank;
    public TextBoxProxy _name;
    public TextBoxProxy _points;
    public TextBoxProxy _winnings;
    public TextBoxProxy _trophies;
    public Image _icon;
    public RawImage _fbImage;
    public GameObject _playerBg;

    public void SetData(LeaderboardRank data)
    {
        
        // An empty f uses a guest sprite looked up by g, and the icon is hidden when no sprite is
        // found. Otherwise a Facebook picture is downloaded into _fbImage.
        if(string.IsNullOrEmpty(data.f))
        {
            var sprite = TournamentDataManager.instance.GetGuestSprite(data.g);
            _icon.sprite = sprite;
            _icon.gameObject.SetActive(_icon.sprite != null);
            _fbImage.gameObject.SetActive(false);
        }
        else
        {

            FCQuadSpriteDownload spriteDownload = GetComponent<FCQuadSpriteDownload>();
            // The download component is added once and reused when the row is set again.
            if (spriteDownload == null)
            {
                spriteDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
                spriteDownload._image = _fbImage;
            }

            spriteDownload.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(data.f, false));
            _icon.gameObject.SetActive(false);
            _fbImage.gameObject.SetActive(true);
        }
        // r is shown one-based, so 0 becomes "#1".
        _rank.text = "#" + (data.r+1);
	    if (data.IsCurrentPlayer())
	    {
	        _name.text = "YOU";
            _playerBg.SetActive(true);
	    }
	    else
        {
	        _name.text = data.n;
        }
        _points.text = HelperMethods.ConvertToShortNumberNotation3(data.s, false);
        _winnings.text = data.p.ToString("N0");
        _trophies.text = data.t.ToString("N0");

        // A count of zero or below hides the trophy text.
        if (data.t <= 0)
        {
            _trophies.gameObject.SetActive(false);
        }
    }
}
