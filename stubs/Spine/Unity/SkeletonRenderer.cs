// Stand-in for the Spine runtime for Unity (Spine.Unity): the component that builds a skeleton
// from its data asset and renders it. Nothing is drawn: "rendering" marks it rendered and raises
// OnRendered the first time. Without a data asset the skeleton's data is empty.
using UnityEngine;

namespace Spine.Unity {

	public class SkeletonRenderer : MonoBehaviour {
		public delegate void SkeletonRendererDelegate (SkeletonRenderer skeletonRenderer);

		/// <summary>
		/// Raised once, at the first render after the skeleton is built.
		/// </summary>
		public event SkeletonRendererDelegate OnRendered;

		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public bool useMaskMaterial;
		public bool runOnRenderMaskedObjectCallback;
		public bool overrideVertexColor;
		public Color vertexColor = Color.white;

		[System.NonSerialized] public bool valid;
		[System.NonSerialized] public bool rendered;
		[System.NonSerialized] public Skeleton skeleton;

		public Skeleton Skeleton { get { return skeleton; } }

		/// <summary>
		/// Builds the skeleton again from the data asset and applies initialSkinName.
		/// </summary>
		public virtual void Reset () {
			SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData(false) : new SkeletonData();
			skeleton = new Skeleton(data);
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
				skeleton.SetSkin(initialSkinName);
			valid = true;
		}

		public virtual void Awake () {
			Reset();
		}

		public virtual void LateUpdate () {
			if (!valid || rendered) return;
			rendered = true;
			if (OnRendered != null) OnRendered(this);
		}

		/// <summary>
		/// The symbol mask whose id the mask material draws with.
		/// </summary>
		public FCSymbolMask maskProvider;

		/// <summary>
		/// Takes the mask of the symbol the skeleton is drawn in, when none is set. Nothing is
		/// drawn, so there is no stencil to set.
		/// </summary>
		public void SetMaskId () {
			if (maskProvider == null) maskProvider = GetComponentInParent<FCSymbolMask>();
		}
	}
}
