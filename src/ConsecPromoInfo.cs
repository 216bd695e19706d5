/*
 * Tracks a run of consecutive daily prizes against server UTC dates. The constructor pins the
 * start to today's date. GetDailyPrizeIndex maps the days since the start to a prize slot, but
 * only when today is after the last claim. SetTodayClaimed must be called after a claim so that
 * the same day then returns -1.
 */
using System;

public class ConsecPromoInfo
{
    public PromoInfo.ComboInfo[] dailyPrizes { get; private set; }
    public string _promoId;
    public DateTime startDate;
    public DateTime lastClaimedDate;

    public ConsecPromoInfo()
    {
    }

    public ConsecPromoInfo(string promoId, PromoInfo.ComboInfo[] comboInfo)
    {
        _promoId = promoId;
        dailyPrizes = comboInfo;
        startDate = ServerTimeManager.instance.GetServerTimeUtcNow(true).Date;
        // The day before startDate, so the start day itself is claimable and index 0 is the first
        // index returned.
        lastClaimedDate = startDate.AddDays(-1);
    }

    public int GetDailyPrizeIndex()
    {
        var serverTime = ServerTimeManager.instance.GetServerTimeUtcNow(true).Date;
        if (serverTime > lastClaimedDate)
        {
            // Example: with a start on the 1st and today the 3rd, the index is 2. With three
            // prizes, the 4th gives 3, which returns -1.
            int prizeIndex = (serverTime - startDate).Days;
            if (prizeIndex >= dailyPrizes.Length)
            {
                return -1;
            }
            return prizeIndex;
        }
        return -1;
    }

    public void SetTodayClaimed()
    {
        lastClaimedDate = ServerTimeManager.instance.GetServerTimeUtcNow(true).Date;
    }

    public bool IsOver()
    {
        int prizeIndex = (ServerTimeManager.instance.GetServerTimeUtcNow(true).Date - startDate).Days;
        return prizeIndex >= dailyPrizes.Length;
    }
}
