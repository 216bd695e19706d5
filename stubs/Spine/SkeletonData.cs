// Stand-in for the Spine runtime (Spine): the setup data of a skeleton. No skeleton file is
// loaded, so an animation or skin asked for by name is made on first use, empty: such an
// animation lasts 0 s.
using System.Collections.Generic;

namespace Spine {

	public class SkeletonData {
		public string name;
		public List<Animation> animations = new List<Animation>();
		public List<Skin> skins = new List<Skin>();

		public Animation FindAnimation (string animationName) {
			if (string.IsNullOrEmpty(animationName)) return null;
			foreach (Animation animation in animations)
				if (animation.name == animationName) return animation;
			Animation made = new Animation(animationName, 0);
			animations.Add(made);
			return made;
		}

		public Skin FindSkin (string skinName) {
			if (string.IsNullOrEmpty(skinName)) return null;
			foreach (Skin skin in skins)
				if (skin.name == skinName) return skin;
			Skin made = new Skin(skinName);
			skins.Add(made);
			return made;
		}
	}
}
