// Stand-in for the Spine runtime for Unity (Spine.Unity): a transform that follows a bone of a
// skeleton. The stand-in's skeletons have no bones, so it keeps its own pose.
using UnityEngine;

namespace Spine.Unity {

	public class SkeletonUtilityBone : MonoBehaviour {

		/// <summary>
		/// Looks the bone up again; there are no bones to find, so the transform stays as it is.
		/// </summary>
		public void Reset () {
		}
	}
}
