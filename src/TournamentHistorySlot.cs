/*
 * Fills one tournament history row with prizes, score and finishing rank. It then creates a child
 * object that downloads the theme icon for the tournament key and caches it to disk.
 */
using UnityEngine;

public class TournamentHistorySlot : MonoBehaviour
{
    public tk2dTextMesh _themeName;
    public tk2dTextMesh _rankText;
    public tk2dTextMesh _xpText;
    public tk2dTextMesh _coinText;
    public tk2dTextMesh _pointsText;
    public tk2dSprite _themeIconHolder;  // submesh 0 holds icon, submesh 1 holds background.
    private FCQuadSpriteDownload _themeIcon;

    public void SetData(TournamentUserScore data)
    {
        _xpText.text = data.xpPrize.ToString("N0");
        _xpText.Commit();

        _coinText.text = data.coinPrize.ToString("N0");
        _coinText.Commit();

        _pointsText.text = data.score.ToString("N0");
        _pointsText.Commit();

        // The stored rank is passed as rank + 1, so a stored 0 is formatted as rank 1.
        _rankText.text = HelperMethods.GetEndedRank(data.rank + 1, true);
        _rankText.Commit();

        string theme = Tournament.GetThemeFromKey(data.key);

        // Each SetData call creates another icon object; existing ones are not removed.
        var go = new GameObject("downloaded theme icon");
        _themeIcon = go.AddComponent<FCQuadSpriteDownload>();
        _themeIcon.DownloadAndReplaceInternalTextureCacheToDisk(
            TournamentDataManagerModel.IconFilenameForTheme(theme), 
            DownloadRequestSource.TournamentsHistory);
        _themeIcon.transform.parent = this.transform;
    }
}
