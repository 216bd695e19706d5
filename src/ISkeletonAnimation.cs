/// <summary>
/// Contract for a Spine skeleton animator: three bone-update events, a LateUpdate hook, and the
/// skeleton.
/// </summary>
public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;
	void LateUpdate();
	Spine.Skeleton Skeleton { get; }
}
