// Stand-in for the Spine runtime for Unity (Spine.Unity): marks a string field as the name of an
// animation of a skeleton, for the inspector.
using UnityEngine;

namespace Spine.Unity {

	public class SpineAnimation : PropertyAttribute {
		public SpineAnimation (string dataField = "") {
		}
	}
}
