/*
 * Fills one ranking ribbon with a player's winnings, downloaded profile picture and the ball's
 * end-screen sprite. If the ball reached the goal, the sprite is hidden and a cheering animated
 * monkey at 0.6 scale takes its place. The monkey is shifted so its ball target sits on the
 * sprite's position. The local player's frame is tinted with _heroColor.
 */
using UnityEngine;
using UnityEngine.UI;


public class SuperMonkeyBonusEndScreenMonkey : MonoBehaviour
{
	public TextBoxProxy _credits;
	public SuperMonkeyBonus3d.BonusPlayer _Player { get; private set; }
	public Transform _animRoot;
	public FCQuadSpriteDownload _fbPic;
	public Image _ribbon, _monkey, _frame;
	public Color _heroColor = Color.white;

	public void Init(SuperMonkeyBonus3d.BonusPlayer player)
	{
		_Player = player;
		gameObject.SetActive(true);
		_credits.text = HelperMethods.ConvertToShortNumberNotation(player.GetWinnings());
		_fbPic.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(player._player._player.fbId));
		_monkey.sprite = player._ball._endScreenSprite;

		if (player._ball._reachedGoal)
		{
			_monkey.enabled = false;
			HeroMonkeyController monkey = Instantiate(player._ball._monkeyAnim);
			monkey.transform.SetParent(_monkey.transform);
			monkey.transform.localScale = Vector3.one * 0.6f;
			monkey.transform.ChangeLayersRecursively("3DSceneOrthographic");
			monkey.PlayBonusCheer();
			Vector3 diff = _monkey.transform.position - monkey._ballTarget.position;
			monkey.transform.position += diff;
			// Passing true also moves inactive child renderers to the "FSW" sorting layer.
			foreach (Renderer r in monkey.GetComponentsInChildren<Renderer>(true))
			{
				r.sortingLayerName = "FSW";
			}
		}

		if (player._IsPlayer && _frame != null)
		{
			_frame.color = _heroColor;
		}
	}
}
