/*
 * Drives the visual states of one reel symbol: a static image (a Spine skeleton or a
 * SpriteRenderer), a regular win animation, two special animations, a small animation for tall
 * symbols and a blurred static. Each state method switches on its own objects and switches off
 * most of the others. Play and Rewind share a per-frame guard through _framePlayed, and _isPlaying
 * stops Start from forcing the static look once a play has begun. Mask ids flow from
 * SetMaskIdToReel into every FCSymbolMask and masked Spine child. Other components react through
 * the events, as SymbolAnimationBlinking does with OnPlay and OnPause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SymbolAnimation : MonoBehaviour
{    
	public event Action<SymbolAnimation, SymbolValue> OnPaytableCreate;
	public event Action<SymbolAnimation, ReelSymbol> OnAttach;
	public event Action<SymbolAnimation, ReelSymbol, PaylineController.PaylineAnimationState> OnPlay;
	public event Action<SymbolAnimation, ReelSymbol, PaylineController.PaylineAnimationState> OnPlaySpecial;
	public event Action<SymbolAnimation> OnPause;
	public event Action<SymbolAnimation> OnReelStop;
    public event Func<SymbolAnimation, Sprite> OnGetNormalSprite;

	public Transform _t { get; private set; }
	/// <summary>
	/// These hold the last ids passed to SetMaskId and are kept even when no _mask is assigned.
	/// </summary>
	public int _maskId { get; private set; }
	public int _maskMask { get; private set; }

	/// <summary>
	/// Created in Awake; every object in it is destroyed, and the list cleared, on each Pause.
	/// </summary>
	public List<GameObject> _spawnedGos { get; private set; }

	/// <summary>
	/// Read only by Play on the non-tween path; when true, the static image is hidden while the
	/// animated children run.
	/// </summary>
	public bool _hideStaticDuringSpineAnimation = true;

	public SmoothPaylineAnimationParts _smooth { get; private set; }

	public bool _darkened { get; set; }
        	
	public enum UsedCamera
	{
		Reels,
		Symbols,
		None
	}

	public UsedCamera _usedCamera;
	public FCSymbolMask _mask;
	[HideInInspector]
	public SymbolValue _symbolValue;
	[HideInInspector]
	public int _poolIndex;
	public GameObject _animatedGameObject;
	public GameObject _specialAnimatedGameObject;
	public FCSymbolMask _specialAnimationMask;

	public GameObject _specialAnimatedGameObject2;
	public FCSymbolMask _specialAnimationMask2;

	public GameObject _smallAnimForTallSymbol; //if the symbol is tall but the animation is small, used for blur animation on mechanical reels
	public bool _playAnimationWithSmall;

	public GameObject _landingAnimation;
	
	public SkeletonAnimation[] _animations;
	public SkeletonAnimation _staticAnimation;
    public SpriteRenderer _staticAnimationSR;
	public bool _rewindOnEachPulse = true;
	/// <summary>
	/// Read by Rewind: when set, particles are stopped and cleared in addition to the animators
	/// being disabled.
	/// </summary>
	public bool _stopParticlesOnRewind = true;
	public GameObject _specialStatic;
	public GameObject _reelTint;
	public GameObject _frame;
	public GameObject _blurredStatic;
	public TweenAnimationSettings _tweenSettings = new TweenAnimationSettings();
	
	public Sprite _normalSprite;
	public Sprite _highlightSprite;
	public Sprite _blurredSprite;

	public bool _onlyColorHighlight;
	public Texture2D _defaultRainbow;

	public SymbolArtProvider _artProvider;

	public bool _useTweenAnimation;
	public bool _playAnimatedChildrenDuringTweenAnimation;
		
	/// <summary>
	/// Target localScale for the tween in PlayTweenAnimation: _scaleV3 when _nonUniformScale is
	/// set, otherwise _scale on all three axes. The default of 1.13 grows a unit-scale symbol by 13
	/// percent.
	/// </summary>
	[Serializable]
	public class TweenAnimationSettings
	{
		public bool _nonUniformScale;
		public float _scale = 1.13f;
		public Vector3 _scaleV3 = Vector3.one;
	}		
	

	[Serializable]
	public class DarkeningSettings
	{
		public bool _darkenSpecial1;
		public bool _darkenSpecial2;
		public Color _special1TintColor = new Color(0f, 0f, 0f, 0.5f);
		public Color _special2TintColor = new Color(0f, 0f, 0f, 0.5f);				
	}    
	
	[Header("VFX Settings")]
	[Space(10)]
	public Transform _fx;

	[Space(10)]
	public SkeletonAnimation[] _staticChildAnimationsForMasking;
	public AnimChildren _animatedChildren;	
	public AnimChildren _special1AnimatedChildren;
	public AnimChildren _special2AnimatedChildren;

	/// <summary>
	/// Caches the particle systems, Animators and Spine skeletons under a root object so they can
	/// be started, stopped and paused together. Init fills the lists, and Clear empties them
	/// without touching the components.
	/// </summary>
	[Serializable]
	public class AnimChildren
	{		
		public bool _initiated;
		public List<SkeletonAnimation> _animations = new List<SkeletonAnimation>();
		public List<ParticleSystem> _particles = new List<ParticleSystem>();		
		public List<Animator> _animators = new List<Animator>();

		public void Play()
		{
			// Animators start before particles and Spine; each list is handled on its own, and
			// null entries are skipped.
			PlayAnimators(_animators);
			PlayParticles(_particles);
			PlayAnimations(_animations);
		}

		public void Rewind()
		{
			// Only the Animators are disabled; Spine tracks and particles keep running, so callers
			// reset particles separately.
			StopAnimators(_animators);
		}

		public void ResetParticles()
		{
			StopParticles(_particles);
		}

		public void RewindNonLoopingSpineAnimations()
		{
			// Calls Reset on every cached skeleton, looping or not.
			RewindNonLoopingAnim(_animations);
		}

		public void Pause()
		{
			// Freezes Spine by zeroing timeScale; PlayAnimations sets it back to one.
			PauseAnimations(_animations);
		}

		public void Init(GameObject go)
		{						
			// These calls append rather than replace, so calling Init twice on the same object
			// lists every component twice.
			AppendParticles(go);
			AppendAnimators(go);
			AppendSpine(go);
			_initiated = true;
		}

		public void Clear()
		{
			_particles.Clear();
			_animators.Clear();
			_animations.Clear();
		}

		public void AppendParticles(GameObject go)
		{
			// includeInactive finds components on inactive children, but only particle systems
			// whose own GameObject is active at this moment are kept. Ones switched on later are
			// never played by this cache.
			ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>(true);

			for(int i = 0, count = ps.Length; i < count; i++)
			{
				ParticleSystem p = ps[i];
				
				if(p != null && p.gameObject.activeSelf)
				{
					_particles.Add(p);
				}
			}
		}
		
		public void AppendAnimators(GameObject go)
		{
			Animator[] anms = go.GetComponentsInChildren<Animator>(true);

			for(int i = 0, count = anms.Length; i < count; i++)
			{
				Animator an = anms[i];
				if(an != null)
				{
					_animators.Add(an);
				}
			}
		}
		
		public void AppendSpine(GameObject go)
		{
			SkeletonAnimation[] anims = go.GetComponentsInChildren<SkeletonAnimation>(true);

			for(int i = 0, count = anims.Length; i < count; i++)
			{
				SkeletonAnimation anim = anims[i];
				if(anim != null)
				{
					_animations.Add(anim);
				}
			}
		}
		
		public static void PlayParticles(List<ParticleSystem> ps)
		{
			if(ps == null)
			{
				return;
			}

			for(int i = 0; i < ps.Count; i++)
			{
				if(ps[i] != null)
				{
					ps[i].Play();
				}
			}
		}

		public static void StopParticles(List<ParticleSystem> ps)
		{
			if(ps == null)
			{
				return;
			}

			for(int i = 0, count = ps.Count; i < count; i++)
			{					
				if(ps[i] != null)
				{						
					ps[i].Stop();
					ps[i].Clear();
				}
			}
		}

		public static void PlayAnimators(List<Animator> ans)
		{
			if(ans == null)
			{
				return;
			}

			for(int i = 0, count = ans.Count; i < count; i++)
			{
				Animator an = ans[i];
				if(an != null)
				{
					an.enabled = true;
					// Restarts the current state on layer 0 from normalized time zero instead of
					// resuming where it was disabled.
					an.Play(an.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0f);
				}
			}
		}

		public static void StopAnimators(List<Animator> ans)
		{
			if(ans == null)
			{
				return;
			}

			for(int i = 0, count = ans.Count; i < count; i++)
			{
				Animator an = ans[i];
				if(an != null)
				{
					an.enabled = false;
				}
			}
		}

		public static void PlayAnimations(List<SkeletonAnimation> anims)
		{
			if(anims == null)
			{
				return;
			}

			for(int i=0, count = anims.Count; i < count; i++)
			{
				SkeletonAnimation anim = anims[i];
				// Skeletons without an animation state are skipped.
				if(anim != null  && anim.state != null)
				{
					anim.timeScale = 1f;

					Spine.TrackEntry t = anim.state.GetCurrent(0);
					if(t != null)
					{
						// Only track 0 is rewound to time zero; Update(0) applies the pose at once
						// without advancing time, and other tracks keep their time.
						t.Time = 0f;
					}

					anim.Update(0f);
				}
			}
		}

		static void PauseAnimations(List<SkeletonAnimation> anims)
		{
			if(anims == null)
			{
				return;
			}

			for(int i=0, count = anims.Count; i < count; i++)
			{
				SkeletonAnimation anim = anims[i];
				if(anim != null)
				{
					anim.timeScale = 0f;
				}
			}
		}

		public static void RewindNonLoopingAnim(List<SkeletonAnimation> anims)
		{
			if(anims == null)
			{
				return;
			}

			for(int i=0, count = anims.Count; i < count; i++)
			{
				SkeletonAnimation anim = anims[i];
				if(anim != null)
				{					
					anim.Reset();
				}
			}
		}

		public void SetMaskId()
		{
			for(int i = 0, count = _animations.Count; i < count; i++)
			{
				// Each cached skeleton refreshes its own mask id; PlaySpecialAnimation2 calls this
				// after the mask has been moved to a reel.
				_animations[i].SetMaskId();
			}
		}
	}
	
	/// <summary>
	/// Each skeleton listed here is reset once, in Start.
	/// </summary>
	public List<SkeletonAnimation> _resetOnStart;
	/// <summary>
	/// True from any play method until Pause runs or the scale tween completes; Start forces the
	/// static look only while this is false.
	/// </summary>
	bool _isPlaying;
	/// <summary>
	/// Frame on which Play last ran, with 0 meaning none. Play ignores a second call in the same
	/// frame and Rewind skips that frame, so a rewind issued alongside a play does not undo it.
	/// </summary>
	public int _framePlayed = 0;
	/// <summary>
	/// Kept between plays so that a repeat play restarts it; it is nulled when it completes.
	/// </summary>
	Holoville.HOTween.Tweener _tweener;

	public bool _useReelIdAsMaskMod;

	void Awake()
	{	
		_t = transform;		
		_smooth = GetComponent<SmoothPaylineAnimationParts>();
		// A fresh AnimChildren replaces whatever was serialized and is then filled from
		// _animatedGameObject; _special1AnimatedChildren is not built here.
		_animatedChildren = new AnimChildren();

		if(_animatedGameObject != null)
		{		
			_animatedChildren.Init(_animatedGameObject);
		}

		if(_specialAnimatedGameObject2 != null)
		{
			_special2AnimatedChildren = new AnimChildren();
			_special2AnimatedChildren.Init(_specialAnimatedGameObject2);
		}

		// Particles under _fx join the regular children, so Play and Rewind drive them too; Play
		// and Pause also toggle _fx itself.
		if(_fx != null)
		{
			_animatedChildren.AppendParticles(_fx.gameObject);
		}
		
		_spawnedGos = new List<GameObject>();
	}

	void Start()
	{		
		// If a play method ran between Awake and Start, its visuals are kept.
		if(!_isPlaying)
		{
			MakeStatic();
		}

		if(_resetOnStart != null)
		{			
			foreach(var anim in _resetOnStart)
			{
				anim.Reset();
			}
		}
	}

	public void EmitOnPaytableCreate(SymbolValue sv)
	{
		if(OnPaytableCreate != null)
		{
			OnPaytableCreate.Invoke(this, sv);
		}
	}


	public void MakeStatic()
	{        
        // Picks the first available static form: the Spine static with the other skeletons hidden,
        // then an existing sprite renderer with all skeletons hidden, then a new child
        // SpriteRenderer built from _normalSprite. The created renderer is stored, so later calls
        // take the second branch.
        if(_staticAnimation != null)
        {
            _staticAnimation.gameObject.SetActive(true);            

            for(int i = 0; i < _animations.Length; i++)
            {
                if(_animations[i] != _staticAnimation)
                {
                    _animations[i].gameObject.SetActive(false);
                }
            }            
        }
        else if(_staticAnimationSR != null)
        {
            _staticAnimationSR.gameObject.SetActive(true);

            for(int i = 0; i < _animations.Length; i++)
            {
                _animations[i].gameObject.SetActive(false);
            }
        }
        else if(_normalSprite != null)
        {
            // The child takes this object's layer, so cameras that filter by layer treat it like
            // its parent; it sits at the parent's origin with unit scale.
            var sgo = new GameObject("static");
            sgo.transform.SetParent(transform);
            sgo.layer = gameObject.layer;
            sgo.transform.localPosition = Vector3.zero;
            sgo.transform.localScale = Vector3.one;
            _staticAnimationSR = sgo.AddComponent<SpriteRenderer>();
            _staticAnimationSR.sprite = _normalSprite;
        }
				
		// Whichever branch ran, the animated, special, small, fx and blurred objects all end up
		// hidden; _isPlaying is left unchanged.
		FCUtils.SafeSetStatus(_animatedGameObject, false);
		FCUtils.SafeSetStatus(_specialAnimatedGameObject, false);
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, false);
		FCUtils.SafeSetStatus(_smallAnimForTallSymbol, false);
		FCUtils.SafeSetStatus(_specialStatic, false);
		
		FCUtils.SafeSetStatus(_fx, false);

		FCUtils.SafeSetStatus(_blurredStatic, false);		
	}
	
	public void MakeStaticSpecial()
	{	
		// Marks the symbol as playing so that Start does not replace this state with the normal
		// static.
		_isPlaying = true;

		FCUtils.SafeSetStatus(_specialStatic, true);
		
		FCUtils.SafeSetStatus(_animatedGameObject, false);        
		FCUtils.SafeSetStatus(_specialAnimatedGameObject, false);
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, false);
		FCUtils.SafeSetStatus(_staticAnimation, false);
        FCUtils.SafeSetStatus(_staticAnimationSR, false);

		FCUtils.SafeSetStatus(_blurredStatic, false);
	}

	public void SetBlurredStatic(bool status)
	{
		FCUtils.SafeSetStatus(_blurredStatic, status);
	}
	
	public void Play(ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		// A second call in the same frame is ignored, so the child restarts and OnPlay happen once
		// per frame.
		if(Time.frameCount == _framePlayed)
		{
			return;
		}

		FCUtils.SafeSetStatus(_animatedGameObject, true);
		
		FCUtils.SafeSetStatus(_fx, true);
		
		FCUtils.SafeSetStatus(_specialAnimatedGameObject, false);
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, false);
		FCUtils.SafeSetStatus(_blurredStatic, false);
		
		_isPlaying = true;
		_framePlayed = Time.frameCount;		

		// Tween mode scales the static image instead of hiding it, so the static stays visible
		// while _animatedGameObject is also active.
		if(_useTweenAnimation)
		{
			if(_staticAnimation != null)
			{
				PlayTweenAnimation(_staticAnimation.transform);
			}
            else if(_staticAnimationSR != null)
            {
                PlayTweenAnimation(_staticAnimationSR.transform);
            }

			if(_playAnimatedChildrenDuringTweenAnimation)
			{
				if(_animatedChildren != null)
				{
					_animatedChildren.Play();
				}
			}
		}
		else
		{
			if(_hideStaticDuringSpineAnimation)
			{
				FCUtils.SafeSetStatus(_staticAnimation, false);
                FCUtils.SafeSetStatus(_staticAnimationSR, false);
			}

			if(_animatedChildren != null)
			{
				_animatedChildren.Play();
			}
		}			
		
		// OnPlay fires on both paths, after the visuals are switched.
		if(OnPlay != null)
		{
			OnPlay.Invoke(this, symbol, state);
		}
	}
			
	/// <summary>
	/// Unlike Play, this neither plays child caches nor moves masks, and it has no frame guard; it
	/// fires OnPlaySpecial with possibly null arguments.
	/// </summary>
	public void PlaySpecialAnimation1(ReelSymbol symbol = null, PaylineController.PaylineAnimationState state = null)
	{	
		_isPlaying = true;

		FCUtils.SafeSetStatus(_specialAnimatedGameObject, true);
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, false);

		FCUtils.SafeSetStatus(_animatedGameObject, false);        
		FCUtils.SafeSetStatus(_staticAnimation, false);
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
		FCUtils.SafeSetStatus(_specialStatic, false);
		FCUtils.SafeSetStatus(_blurredStatic, false);

		if(OnPlaySpecial != null)
		{
			OnPlaySpecial.Invoke(this, symbol, state);
		}
	}

	public void PlaySpecialAnimation2(ReelSymbol symbol, PaylineController.PaylineAnimationState state, int reelId)
	{	
		_isPlaying = true;

		// The mask is moved to the reel and the special skeletons refresh their ids before the
		// object is activated and played. Without a second special mask, the ids stay as they
		// were.
		if(_specialAnimationMask2 != null)
		{
			SetMaskIdToReel(reelId);

			if(_special2AnimatedChildren != null)
			{
				_special2AnimatedChildren.SetMaskId();
			}
		}

		// Activated before its children are played, so its particles and animators are already
		// active when started.
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, true);
		
		if(_special2AnimatedChildren != null)
		{
			_special2AnimatedChildren.Play();
		}

		FCUtils.SafeSetStatus(_specialAnimatedGameObject, false);

		FCUtils.SafeSetStatus(_animatedGameObject, false);        
		FCUtils.SafeSetStatus(_staticAnimation, false);
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
        FCUtils.SafeSetStatus(_specialStatic, false);
		FCUtils.SafeSetStatus(_blurredStatic, false);
	}

	public void PlaySmallAnim()
	{
		_isPlaying = true;
		FCUtils.SafeSetStatus(_smallAnimForTallSymbol, true);
		// Shows the second special object alongside the small animation rather than hiding it; the
		// blurred static is left as it was.
		FCUtils.SafeSetStatus(_specialAnimatedGameObject2, true);

		FCUtils.SafeSetStatus(_specialAnimatedGameObject, false);
		FCUtils.SafeSetStatus(_animatedGameObject, false);        
		FCUtils.SafeSetStatus(_staticAnimation, false);
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
        FCUtils.SafeSetStatus(_specialStatic, false);		
	}

	public void Rewind()
	{
		// Skipped in the frame Play ran, so a same-frame rewind cannot disable animators that were
		// just restarted. Spine tracks are not touched.
		if(Time.frameCount == _framePlayed)
		{
			return;
		}

		if(_animatedChildren != null)
		{
			_animatedChildren.Rewind();

			if(_stopParticlesOnRewind)
			{
				_animatedChildren.ResetParticles();
			}
		}
	}

	public void Pause()
	{		
		// The tween returns to its start scale but the tweener is kept for reuse; spawned objects
		// are destroyed before the state is reset.
		StopTweenAnimation();

		DestroySpawnedObjects();
		
		_isPlaying = false;
		// Resetting to 0 lets Play and Rewind run again at once. Static visuals are not re-enabled
		// here; MakeStatic does that.
		_framePlayed = 0;
						
		FCUtils.SafeSetStatus(_animatedGameObject, false);
		FCUtils.SafeSetStatus(_fx, false);

		if(OnPause != null)
		{
			OnPause.Invoke(this);
		}
	}

	void PlayTweenAnimation(Transform tr)
	{
		if(tr == null)
		{			
			return;
		}

		// An existing tweener is replayed from the start rather than rebuilt, so a changed
		// _paylineAnimTime or scale setting takes effect only after the previous tween completes.
		if(_tweener != null)
		{
			_tweener.Restart();
			_tweener.Play();
			return;
		}

		float time = 2f;
        // The tween spans the payline animation time: half is spent moving out to the target scale
        // and half coming back, through a two-loop yoyo. For example, 2 seconds gives 1 s growing
        // and 1 s shrinking.
        time = SlotMachine._paylineAnimTime;

        Vector3 v = _tweenSettings._nonUniformScale ? _tweenSettings._scaleV3 : new Vector3(_tweenSettings._scale, _tweenSettings._scale, _tweenSettings._scale);
		Holoville.HOTween.EaseType ease = Holoville.HOTween.EaseType.EaseOutBack;
        
		ease = Holoville.HOTween.EaseType.EaseInOutSine;

		// The target is an absolute localScale, not a multiple of the current one. OnComplete
		// clears the play state and drops the tweener, so the next play builds a fresh one.
		_tweener = Holoville.HOTween.HOTween.To(tr, time / 2f, new Holoville.HOTween.TweenParms().
			Prop("localScale", v).
			Ease(ease).
			Loops(2, Holoville.HOTween.LoopType.Yoyo).
			OnComplete(() => {_isPlaying = false; _framePlayed = 0; _tweener = null;}));
	}

	void StopTweenAnimation()
	{
		if(_tweener != null)
		{			
			// Rewind returns the transform to its starting scale and leaves the tweener in place
			// for Restart.
			_tweener.Rewind();
		}
	}

	void DestroySpawnedObjects()
	{
		if(_spawnedGos == null)
		{
			return;
		}

		for(int i = 0, count = _spawnedGos.Count; i < count; i++)
		{
			Destroy(_spawnedGos[i]);
		}

		_spawnedGos.Clear();
	}

	public void SetMaskIdToReel(int reelId)
	{
		if(_mask != null)
		{			
			// Does nothing without a _mask. With overlapping masks, the reel's id doubles as the
			// mask value; otherwise the mask value is 255.
			bool overlappingMasks = SlotMachine.instance._themeConfig._overlappingMasks;
			int uniqueReelId = FCSymbolMask.GetMaskIdForReel(reelId, overlappingMasks, gameObject, _useReelIdAsMaskMod);
			SetMaskId(uniqueReelId, overlappingMasks ? uniqueReelId : 255);
		}
	}

	public void SetMaskId(int uniqueMaskId, int uniqueMaskMask)
	{
		// The ids are stored even without a _mask but are pushed to components only when one
		// exists.
		_maskId = uniqueMaskId;
		_maskMask = uniqueMaskMask;

		if(_mask != null)
		{				
			_mask.SetUniqueId(uniqueMaskId, uniqueMaskMask);

			// The static skeleton is refreshed only when it uses a mask material; the child list
			// has no such check.
			if(_staticAnimation != null && _staticAnimation.useMaskMaterial)
			{
				_staticAnimation.SetMaskId();
			}

			for(int i = 0, count = _staticChildAnimationsForMasking.Length; i < count; i++)
			{
				var anim = _staticChildAnimationsForMasking[i];
				anim.SetMaskId();
			}

			if(_specialAnimationMask != null)
			{
				_specialAnimationMask.SetUniqueId(uniqueMaskId, uniqueMaskMask);				
			}

			if(_specialAnimationMask2 != null)
			{
				_specialAnimationMask2.SetUniqueId(uniqueMaskId, uniqueMaskMask);				
			}			
		}
	}

	public void Attached(ReelSymbol symbol)
	{			
		if(OnAttach != null)
		{
			OnAttach.Invoke(this, symbol);
		}		
	}
	
	public void ReelStopped()
	{		
		if(OnReelStop != null)
		{
			OnReelStop.Invoke(this);
		}
	}

	public void SetStaticMaterial(Material material)
	{
        // Only the sprite-renderer static gets the material; a Spine static is left unchanged.
        if(_staticAnimationSR != null)
        {            
            _staticAnimationSR.material = material;
        }
    }
}
