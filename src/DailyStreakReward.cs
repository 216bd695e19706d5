using UnityEngine;
using TMPro;

public class DailyStreakReward : FullScreenWindow {
    public TreasurePrizeUguiLayout _prizePrefab;
    public Transform _prizeRoot;
    public TextMeshProUGUI _progressText;
    public RectTransform _progressBar;

    ConsecPromoInfo _consecInfo;

    public void Init(ConsecPromoInfo consecInfo) {
        _consecInfo = consecInfo;

        // The prize index is the next day to claim; the shown progress counts it, so index 2 of 7
        // shows "3/7 Days".
        int streakIdx = _consecInfo.GetDailyPrizeIndex();
        var combo = consecInfo.dailyPrizes[streakIdx];
        double coinAmt = combo._coinAmount;
        double expPrize = combo._expAmount;
        int vipPrize = combo._vipPoints;
        int keyPrize = combo._keyAmount;

        if (coinAmt > 0) {
            CreatePrize(TreasurePrizeType.CoinVariableAmount, coinAmt);
        }
        if (expPrize > 0) {
            CreatePrize(TreasurePrizeType.ExperienceVariableAmount, expPrize);
        }
        if (vipPrize > 0) {
            CreatePrize(TreasurePrizeType.VIPPoints, vipPrize);
        }
        if (keyPrize > 0) {
            CreatePrize(TreasurePrizeType.Key, keyPrize);
        }


        //The prize we are showing during the streak is 1 ahead of what the player has claimed so far.
        _progressText.text = string.Format("{0}/{1} Days", streakIdx + 1, consecInfo.dailyPrizes.Length);

        //We multiply the daily streak progress bar with current day / total streak days to make the bar smaller according to the streak
        float scaling = (streakIdx + 1) / (float)consecInfo.dailyPrizes.Length;
        // Scales the current width, so a second Init on the same window would shrink the bar
        // again.
        _progressBar.sizeDelta = new Vector2(_progressBar.sizeDelta.x * scaling, _progressBar.sizeDelta.y);

        DoneLoading();
    }

    void CreatePrize(TreasurePrizeType type, double amount) {
        // Each non-zero prize kind gets its own instance; all-zero days show no prizes.
        TreasurePrizeUguiLayout prize = Instantiate(_prizePrefab);
        prize.Init(type, amount);
        prize.transform.SetParent(_prizeRoot);
    }

    public void ClaimPrizes() {
        int streakIdx = _consecInfo.GetDailyPrizeIndex();
        var combo = _consecInfo.dailyPrizes[streakIdx];

        // Only marks today as claimed; nothing here grants the prizes.
        _consecInfo.SetTodayClaimed();
        Hide();
    }
}
