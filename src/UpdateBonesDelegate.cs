/// <summary>
/// Callback type taking a SkeletonRenderer, used by the three bone-update events of
/// ISkeletonAnimation.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);
