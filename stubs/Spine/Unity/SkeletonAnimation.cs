// Stand-in for the Spine runtime for Unity (Spine.Unity): a skeleton renderer whose animation
// state the host loop advances each frame (Update), firing the state's and its entries'
// callbacks then.
using UnityEngine;

namespace Spine.Unity {

	public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
		public event UpdateBonesDelegate UpdateLocal;
		public event UpdateBonesDelegate UpdateWorld;
		public event UpdateBonesDelegate UpdateComplete;

		[System.NonSerialized] public AnimationState state;
		public bool loop;
		public float timeScale = 1;

		[SerializeField] private string _animationName;

		/// <summary>
		/// The animation on track 0; setting another name starts it, an empty one clears the track.
		/// </summary>
		public string AnimationName {
			get {
				if (!valid) return _animationName;
				TrackEntry entry = state.GetCurrent(0);
				return entry == null ? null : entry.animation.name;
			}
			set {
				if (_animationName == value && valid && state.GetCurrent(0) != null) return;
				_animationName = value;
				if (!valid) return;
				if (string.IsNullOrEmpty(value))
					state.ClearTrack(0);
				else
					state.SetAnimation(0, value, loop);
			}
		}

		/// <summary>
		/// Builds the skeleton and a new state, and starts AnimationName on track 0.
		/// </summary>
		public override void Reset () {
			base.Reset();
			state = new AnimationState(skeletonDataAsset != null ? skeletonDataAsset.GetAnimationStateData() : new AnimationStateData(skeleton.data));
			if (!string.IsNullOrEmpty(_animationName)) {
				state.SetAnimation(0, _animationName, loop);
				Update(0);
			}
		}

		public virtual void Update () {
			Update(Time.deltaTime);
		}

		public virtual void Update (float deltaTime) {
			if (!valid) return;

			deltaTime *= timeScale;
			skeleton.Update(deltaTime);
			state.Update(deltaTime);
			state.Apply(skeleton);

			if (UpdateLocal != null) UpdateLocal(this);
			if (UpdateWorld != null) UpdateWorld(this);
			if (UpdateComplete != null) UpdateComplete(this);
		}

		/// <summary>
		/// Activates the skeleton's object and plays AnimationName again from its start.
		/// </summary>
		public void PlayAnimation (bool activate) {
			PlayAnimation(this, activate);
		}

		/// <summary>
		/// Activates the skeleton's object and plays AnimationName from its start after delay seconds;
		/// onComplete is called when it completes (at once when there is nothing to play).
		/// </summary>
		public static void PlayAnimation (SkeletonAnimation animation, bool activate, System.Action onComplete = null, float delay = 0) {
			if (activate) animation.gameObject.SetActive(true);
			if (!animation.valid) animation.Reset();
			if (string.IsNullOrEmpty(animation._animationName)) {
				if (onComplete != null) onComplete();
				return;
			}
			TrackEntry entry = animation.state.SetAnimation(0, animation._animationName, animation.loop);
			entry.Time = -delay;
			if (onComplete != null) entry.Complete += (state, trackIndex, loopCount) => onComplete();
		}
	}
}
