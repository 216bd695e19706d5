// Stand-in for the Spine runtime (Spine): a posed instance of skeleton data, with its tint and
// skin. Nothing is drawn.
namespace Spine {

	public class Skeleton {
		public SkeletonData data;
		public Skin skin;
		public float R = 1, G = 1, B = 1, A = 1;
		public float time;

		public Skeleton (SkeletonData data) {
			this.data = data;
		}

		/// <summary>
		/// An empty name takes the skin off.
		/// </summary>
		public void SetSkin (string skinName) {
			skin = data.FindSkin(skinName);
		}

		public void Update (float delta) {
			time += delta;
		}
	}
}
