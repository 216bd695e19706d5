// Stand-in for the Spine runtime for Unity (Spine.Unity): the asset that holds a skeleton's
// data. No skeleton file is read; its data starts empty.
using UnityEngine;

namespace Spine.Unity {

	public class SkeletonDataAsset : ScriptableObject {
		private SkeletonData skeletonData;
		private AnimationStateData stateData;

		public SkeletonData GetSkeletonData (bool quiet) {
			if (skeletonData == null) {
				skeletonData = new SkeletonData();
				skeletonData.name = name;
			}
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData () {
			if (stateData == null) stateData = new AnimationStateData(GetSkeletonData(false));
			return stateData;
		}
	}
}
