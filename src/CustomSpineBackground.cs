/*
 * Switches a Spine background between idle, big-win, free-spins and bonus animations in response
 * to slot machine and big-win events. When callbacks are enabled, Awake subscribes the handlers
 * and can start idle at once. Entering and leaving free spins each swap which background
 * GameObject is active and play a sound. They then either run a one-shot transition that queues
 * the looping target, or set the loop directly with an optional sprite fade. PlayAnim is the
 * shared path that applies time scale, skin and animation on track 0.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

public class CustomSpineBackground : MonoBehaviour
{
	public SkeletonAnimation _animationLayer;
	
	[Header("Config")]
	public bool _disableGameobjectForMissingAnim = true;
	public bool _useBigWin = true;
	public bool _useCallBacks = true;
	public bool _endFsOnSummaryEnd = true;
	public bool _playIdleOnStart = true;
	public bool _disableMainBG = true;
	public float _idleTimeScale = 1.0f;
	public float _bigWinTimeScale = 1.0f;
	public float _freeSpinsTimeScale = 1.0f;
	public string _freeSpinSkinName = string.Empty;
	public string _normalSpinSkinName = string.Empty;
	public string _originalLayer = "Default";
	
	[Header("Animations")]
	public string _idleAnimName;
	public string _gameEntranceAnimName;
	public string _bigWinAnimName;
	public string _freeSpinsAnimName;
	public string _bonusInAnimName;
	public string _bonusInAnimName2;
	public string _bonusOutAnimName;
	public string _bonusOutAnimName2;
	public string _normalToFreeTransition;
	public string _freeToNormalTransition;
	
	public SpriteRenderer _fadeInOnFSStart;
	
	[Header("Sounds")]
	public FCSoundClip _toFreeSpins;
	public FCSoundClip _fromFreeSpins;
	
	[Header("Gameobjects")]
	public GameObject _normalBg;
	public GameObject _freeSpinsBg;
	public int _originalOrder;
	public float _transitionTime;
	
	private BigWinText _bigWin;
	private SlotMachine _slotMachine;
	private bool _ignoreBigWinEnd;
	/// <summary>
	/// Captured in Awake, before any ChangeAnimationLayers call, so that RestoreSortingLayer can
	/// return the object to it.
	/// </summary>
	private string _originalCameraLayer;
	
	private void Awake()
	{
		if (_useCallBacks)
		{
			_slotMachine = SlotMachine.instance;
			_bigWin = Core.Get<BigWinText>();
			
			if (_useBigWin)
			{
				_bigWin.OnStart += PlayBigWin;
				_bigWin.OnHide += OnEndBigWin;
			}
			
			_slotMachine.OnStartFreeSpins += PlayFreeSpins;
			
			// OnDestroy reads this flag again to pick which event to unsubscribe from, so both
			// reads must see the same value.
			if (_endFsOnSummaryEnd)
			{
				_slotMachine.OnAfterFreeSpinsSummary += PlayIdleFromFreeSpins;
			}
			else 
			{
				_slotMachine.OnEndFreeSpins += PlayIdleFromFreeSpins;
			}
			
			if(_playIdleOnStart)
			{
				PlayIdle();	
			}
		}
		
		_originalCameraLayer = LayerMask.LayerToName(_animationLayer.gameObject.layer);
	}
	
	private void OnDestroy()
	{
		if (_useCallBacks)
		{
			if (_useBigWin)
			{
				_bigWin.OnStart -= PlayBigWin;
				_bigWin.OnHide -= OnEndBigWin;
			}
			
			_slotMachine.OnStartFreeSpins -= PlayFreeSpins;
			
			if (_endFsOnSummaryEnd)
			{
				_slotMachine.OnAfterFreeSpinsSummary -= PlayIdleFromFreeSpins;
			}
			else 
			{
				_slotMachine.OnEndFreeSpins -= PlayIdleFromFreeSpins;
			}
		}
	}

	public void RestoreSortingLayer()
	{
		ChangeAnimationLayers(_originalLayer, _originalOrder, _originalCameraLayer);
	}

	public void ChangeAnimationLayers(string layer, int order, string cameraLayer)
	{
		UITools.SetSortingLayer(layer, _animationLayer.gameObject);
		UITools.SetOrderInLayer(order, _animationLayer.gameObject);
		UITools.SetLayer(_animationLayer.gameObject, LayerMask.NameToLayer(cameraLayer));
	}
	
	private void PlayBigWin(BigWinText.CustomBigWin.Message message)
	{
		// During free spins, or after winning them, the big-win animation is skipped. The flag
		// makes the matching OnEndBigWin skip its return to idle, so the free-spins animation
		// keeps running.
		if (!_slotMachine._inFreeSpinModeOrWonFreeSpins)
		{
			PlayAnim(_bigWinAnimName, _bigWinTimeScale);
		}
		else 
		{
			_ignoreBigWinEnd = true;
		}
	}

	public void PlayIdle()
	{
        PlayAnim(_idleAnimName, _idleTimeScale, true, _normalSpinSkinName);
	}
	
	public void PlayGameEntrance(float timeScale = 1)
	{
		PlayAnim(_gameEntranceAnimName, timeScale, false);
	}
	
	[ContextMenu("Play Normal")]
	public void PlayNormal()
	{
		// The 0 only satisfies the event signature; PlayIdleFromFreeSpins never reads its
		// argument.
		PlayIdleFromFreeSpins(0);
	}
	
	public void PlayIdleFromFreeSpins(double value)
	{
		FCUtils.SafeSetStatus(_normalBg, true);

		if (FCSoundClip.IsValid(_fromFreeSpins))
		{
			AudioPlayer.instance.PlaySoundEffect(_fromFreeSpins);
		}
		
		if (_freeToNormalTransition.IsNotEmpty())
		{
			// The transition plays once on track 0, and the idle loop is queued to follow it
			// without the idle time scale or skin being applied.
			PlayTransitionAnim(_freeToNormalTransition, _idleAnimName);

		    if (!_disableMainBG)
		    {
                PlayAnim(_idleAnimName, 1.0f);
		    }
		}
		else 
		{
			PlayAnim(_idleAnimName, _idleTimeScale, true, _normalSpinSkinName);

		    if (_fadeInOnFSStart != null)
		    {
		        _fadeInOnFSStart.gameObject.SetActive(true);
                _fadeInOnFSStart.color = Color.white;
                // From() makes the sprite fade in from transparent to the white just set, and it
                // is deactivated when the tween completes.
                _fadeInOnFSStart.DOFade(0f, 0.3f).From().OnComplete(() => _fadeInOnFSStart.gameObject.SetActive(false));
		    }
		}
	
		// The free-spins background stays on for _transitionTime seconds so it is still visible
		// while the transition plays.
		HelperMethods.CallAfterDelay (()=>
		{
			FCUtils.SafeSetStatus(_freeSpinsBg, false);
		}, _transitionTime);
	}
	
	[ContextMenu("Play Free Spins")]
	public void PlayFreeSpins()
	{
		PlayFreeSpins(0);
	}
	
	public void PlayFreeSpins(int spins)
	{
		FCUtils.SafeSetStatus(_freeSpinsBg, true);
		if (FCSoundClip.IsValid(_toFreeSpins))
		{
			AudioPlayer.instance.PlaySoundEffect(_toFreeSpins);
		}
		
		if (_normalToFreeTransition.IsNotEmpty())
		{
			PlayTransitionAnim(_normalToFreeTransition, _freeSpinsAnimName);
		}
		else 
		{
			PlayAnim(_freeSpinsAnimName, _freeSpinsTimeScale, true, _freeSpinSkinName);

		    if (_fadeInOnFSStart != null)
		    {
		        _fadeInOnFSStart.gameObject.SetActive(true);
                _fadeInOnFSStart.color = Color.white;
                // Unlike the return path, this fades from white to transparent and leaves the
                // sprite's GameObject active.
                _fadeInOnFSStart.DOFade(0f, 0.3f);
		    }
		}
		
		if (_disableMainBG)
		{
			HelperMethods.CallAfterDelay (()=>
			{
				FCUtils.SafeSetStatus(_normalBg, false);
			}, _transitionTime);
		}
	}

    public void PlayBonusInTransition(int bonusGameId)
	{
		PlayAnim(bonusGameId == 0 ? _bonusInAnimName : _bonusInAnimName2, 1, false);
	}

    public void PlayBonusOutTransition(int bonusGameId)
	{
		PlayAnim(bonusGameId == 0 ? _bonusOutAnimName : _bonusOutAnimName2, 1, false);
	}
	
	private void OnEndBigWin()
	{
		if(!_ignoreBigWinEnd)
		{
			PlayIdle();
		}
	
		// Cleared every time, so only the one big win that started during free spins is ignored.
		_ignoreBigWinEnd = false;
	}
	
    private void PlayAnim(string animName, float timeScale = 1, bool loop = true, string skinName = "")
	{
		// An empty name or a missing Spine state falls through to the else branch. That branch
		// hides the layer only when _disableGameobjectForMissingAnim is set; otherwise it leaves
		// the current display unchanged.
		if (animName.IsNotEmpty() && _animationLayer.state != null)
		{
			_animationLayer.timeScale = timeScale;
			_animationLayer.gameObject.SetActive(true);

		    if (_animationLayer != null && skinName.IsNotEmpty())
		    {
		        _animationLayer.initialSkinName = skinName;
		        // Setting initialSkinName does not change the live skeleton by itself; Reset
		        // re-initialises the skeleton so the new skin is used.
		        _animationLayer.Reset();
		    }
			
			// Skipping the call when the name already matches stops a running loop from
			// restarting. For example, PlayIdle while idle keeps the current frame.
			if (animName != _animationLayer.AnimationName)
			{
				_animationLayer.state.SetAnimation(0, animName, loop);
			}
		}
		else if (_disableGameobjectForMissingAnim)
		{
            _animationLayer.gameObject.SetActive(false);
		}
	}

    private void PlayTransitionAnim(string animName, string nextAnim)
	{
		_animationLayer.state.SetAnimation(0, animName, false);
		if (nextAnim.IsNotEmpty())
		{
			// A delay of 0 starts the queued loop as soon as the one-shot transition finishes.
			_animationLayer.state.AddAnimation(0, nextAnim, true, 0);
		}
	}
}
