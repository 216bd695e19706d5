// Stand-in for the ironSource ads SDK's IronSourcePlacement: the reward of a watched video. No
// video is ever watched here, so none is made.
public class IronSourcePlacement
{
    readonly string _placementName;
    readonly string _rewardName;
    readonly int _rewardAmount;

    public string getPlacementName()
    {
        return _placementName;
    }

    public string getRewardName()
    {
        return _rewardName;
    }

    public int getRewardAmount()
    {
        return _rewardAmount;
    }
}
