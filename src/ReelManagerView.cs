/*
 * Creates, owns and drives the array of reel controllers for the current slot machine, passing
 * most calls on to every reel through ForEachReel. Awake registers the static instance, then a
 * coroutine waits for Brain.FullyLoaded before subscribing to the slot machine's load and
 * before-disable events. CreateReels has to run before the load event, because OnMachineLoad reads
 * _reels[0]. On disable each reel is notified and destroyed and the array is set to null, so
 * ForEachReel does nothing until reels are created again. The indexed getters assume a valid reel
 * id and an existing array.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ReelManagerView : MonoBehaviour
{
    /// <summary>
    /// Filled by CreateReels, where index i is the reel id given to that reel's Init.
    /// OnMachineDisable sets it to null.
    /// </summary>
    private ReelController[] _reels;
    private Transform _reelsRoot;

    public static ReelManagerView instance;

	public int _NumReels { get; private set; }

	public event Action OnMachineSetupComplete;

	void Awake()
	{
		// A second instance only logs an error and still takes over the static reference, so the
		// newest view wins.
		if(instance != null)
		{
			FC.Debug.LogError("more than one reel manager instance");
		}
		instance = this;
		
		StartCoroutine(WaitForFullyLoaded());
	}

	IEnumerator WaitForFullyLoaded()
	{
		// Yielding a plain value resumes the coroutine on the next frame, so this polls once per
		// frame until loading has finished.
		while(!Brain.FullyLoaded)
		{
			yield return 1;
		}

		SlotMachine.instance.OnLoad += OnMachineLoad;
		SlotMachine.instance.OnBeforeDisable += OnMachineDisable;
	} 

	protected virtual void OnDestroy()
	{
		// Guards the unsubscribe for the case where the slot machine object is already gone when
		// this view is destroyed.
		if(SlotMachine.instance != null)
		{
			SlotMachine.instance.OnLoad -= OnMachineLoad;
			SlotMachine.instance.OnBeforeDisable -= OnMachineDisable;
		}
	}

	void OnMachineLoad(SlotMachineThemeConfig themeConfig)
	{
		// Pools are built from the theme before any reel's OnMachineLoad runs.
		SymbolPoolManager.CreatePools(themeConfig);

		// Only the first reel's mask is reset. This needs CreateReels to have filled _reels
		// beforehand.
		_reels[0].ResetMask();

		ForEachReel((reel)=>
		{
			reel.OnMachineLoad(themeConfig);
		});

		if(OnMachineSetupComplete != null)
		{
			OnMachineSetupComplete();
		}
	}

	void OnMachineDisable()
	{
		ForEachReel((reel)=>
		{
			reel.OnMachineDisable();
			// Once every reel is destroyed the array is cleared, so later ForEachReel calls return
			// at once.
			Destroy(reel.gameObject);
		});
		_reels = null;
	}

    public void ShowReels()
    {
        _reelsRoot.gameObject.SetActive(true);
    }

    public void HideReels()
    {
        _reelsRoot.gameObject.SetActive(false);
    }

    public void CreateReels(SlotMachine slotMachine, ReelsConfig reelsConfig)
    {
        // The reels are parented under this holder, which ShowReels and HideReels toggle.
        _reelsRoot = slotMachine._reelsHolder;

        FC.Debug.Log("Creating reels");
        var reels = new List<ReelController>();
		for(var i = 0; i < reelsConfig._NumReels; i++)
		{
			var reel = Instantiate(reelsConfig._ReelPrefab);
			reel.Init(i, reelsConfig, _reelsRoot, slotMachine._themeConfig._SymbolSize.x, slotMachine._themeConfig._ReelPadding);
            // Every reel reports its stop to the same slot machine callback.
            reel.AddReelStoppedCallback(slotMachine.ReelHasStopped);
			reels.Add(reel);
		}
        _reels = reels.ToArray();
        _NumReels = _reels.Length;

        // The spin manager receives the same array instance that this view iterates.
        ReelSpinManager.instance.SetReels(_reels);
    }

    public void UpdateReelLocks()
    {
        ForEachReel((reel) => { reel.UpdateReelLock(); });
    }

	public void ToggleReelColliders(bool enable)
	{
		ForEachReel((reel) => { reel.ToggleCollider(enable); });
	}

	public void SetReelEdit(bool enable)
	{
		ForEachReel((reel) => { reel.SetReelEdit(enable); });
	}

   public void ForEachReel(System.Action<ReelController> action)
    {
		if(_reels == null)
		{
			return;
		}
		// Bounded by _NumReels, which CreateReels sets to the array length.
		for(var i = 0; i < _NumReels; i++)
		{
			action(_reels[i]);
		}
    }

    public ReelController GetReel(int index)
    {
        return _reels[index];
    }

    public virtual void SetReelBackground(Texture texture, Vector2 scale, Vector2 offset)
    {
        ForEachReel((reel) => { reel.SetReelBackground(texture, scale, offset); });
    }

    public void AnimateExpandSymbols(int reelId, 
                                    ReelSymbol symbol, 
                                    Vector3 startPos, 
                                    SymbolAnimation anim,
                                    float expandTime, 
                                    IExpandingSymbolsAnimator animator, 
                                    int expandingIndex)
    {
        // The as-cast yields null for reels that are not 2D, so those reels only log an error.
        ReelController2D reel = _reels[reelId] as ReelController2D;
        if (reel == null)
        {
            FC.Debug.LogError("Expanding Symbols only support 2d reels");
            return;
        }

        reel.AnimateExpandedSymbols(symbol, startPos, anim, expandTime, animator, expandingIndex);
    }

    public Vector3 GetReelPosition(int reelId)
    {
        return _reels[reelId].transform.position;
    }

	public Vector3[] GetSymbolPositions(int reelId, bool includeExtra = false)
	{
		// Returns null for an id outside 0 to reel count minus 1.
		if(reelId >= 0 && reelId < _reels.Length)
		{
			return includeExtra ? _reels[reelId]._allSymbolPositions : _reels[reelId]._symbolPositions;  
		}
		else return null;
	}

	public ReelSymbol[] GetSymbols(int reelId, bool includeExtra = false)
	{
		if(reelId >= 0 && _reels != null && reelId < _reels.Length)
		{	   
			return includeExtra ? _reels[reelId]._symbols : _reels[reelId]._symbolsVisible;
		}
		else return null;
	}

	public void ForEachSymbol(Action<ReelSymbol> cb, bool includeExtra = false)
	{
		// Both narrower overloads wrap the callback and delegate to the three-argument form.
		ForEachSymbol((ReelSymbol symbol, int reelId, int symbolId) => cb(symbol), includeExtra);
	}

	public void ForEachSymbol(Action<int, int> cb, bool includeExtra = false)
	{
		ForEachSymbol((ReelSymbol symbol, int reelId, int symbolId) => cb(reelId, symbolId), includeExtra);
	}

    public void ForEachSymbol(Action<ReelSymbol, int, int> cb, bool includeExtra = false)
    {
        // Symbol ids restart at 0 on each reel. For example, 5 reels with 3 visible symbols each
        // give 15 calls, from (0,0) to (4,2).
        for (var reelId = 0; reelId < _reels.Length; reelId++)
        {
            var symbols = includeExtra ? _reels[reelId]._symbols : _reels[reelId]._symbolsVisible;
            for (var symbolId = 0; symbolId < symbols.Length; symbolId++)
            {
                cb(symbols[symbolId], reelId, symbolId);
            }
        }
    }

    public ReelSymbol GetVisibleSymbol(SymbolPosition position)
    {
       // Indexes the arrays directly, so an out-of-range reel or position throws
       // IndexOutOfRangeException.
       return _reels[position._reel]._symbolsVisible[position._position];
    }

    public void AddOnCycleSymbolCallback(Action<int, ReelSymbol, SymbolSpriteData> callback)
    {
        // Subscribes only the reels that exist at the time of the call.
        ForEachReel((reel) => { reel._onCycleSymbol += callback; });
    }

    public void RemoveOnCycleSymbolCallback(Action<int, ReelSymbol, SymbolSpriteData> callback)
    {
        ForEachReel((reel) => { reel._onCycleSymbol -= callback; });
    }

    public void AddOnReelVfxCallback(Action<int, ReelSpinVFXConfiguration> callback)
    {
        ForEachReel((reel) => { reel._onReelVfx += callback; });
    }

    public void RemoveOnReelVfxCallback(Action<int, ReelSpinVFXConfiguration> callback)
    {
        ForEachReel((reel) => { reel._onReelVfx -= callback; });
    }

    /// <summary>
    /// The symbols (XP stars, tournament gems) placed over each reel's visible symbols for the
    /// spin, SymbolValue.None where there is none; CustomOverlaySymbols sets them reel by reel.
    /// </summary>
    public SymbolValue[][] _overlaySymbols { get; private set; }

    public void SetOverlaySymbols(int reelId, SymbolValue[] overlaySymbols)
    {
        // Allocated lazily and rebuilt whenever the reel count has changed, which discards earlier
        // entries. For example, 5 reels give 5 null slots, which are then filled one reel at a
        // time.
        if (_overlaySymbols == null || _overlaySymbols.Length != _reels.Length)
        {
            _overlaySymbols = new SymbolValue[_reels.Length][];
        }
        _overlaySymbols[reelId] = overlaySymbols;
    }

    public int[] GetFinalReelIndexesArray()
    {
        var finalReelIndexes = new int[_reels.Length];
        var i = 0;
        var len = _reels.Length;
        for (; i < len; i++)
        {
            finalReelIndexes[i] = _reels[i].GetFinalReelIndex();
        }
        return finalReelIndexes;
    }

    public void SetAnticipationActive(int reelId, bool active)
    {
        _reels[reelId].SetAnticipationActive(active);
    }

    public string GetFinalReelIndexes()
	{
		string reelString = string.Empty;
		int length = _reels.Length;
		int i = 0;
		// The loop appends every reel except the last with a trailing comma, and the last reel is
		// added without one. For example, final indexes 4, 17 and 9 give "4,17,9".
		for(; i < length - 1; i++)
		{
            reelString = reelString + _reels[i].GetFinalReelIndex().ToString() + ",";
		}
        reelString += _reels[i].GetFinalReelIndex().ToString();
        return reelString;
	}

    public IEnumerator NudgeReel(int reelId, int numSymbols, AnimationCurve animCurve, float animTime)
    {
        var reel = _reels[reelId];
        var curDistance = 0f;
        // Tweens t linearly from 0 to 1. Each update spins by the curve value times numSymbols,
        // minus the distance already moved. With numSymbols 2 and a curve through 0, 0.5 and 1,
        // the distances are 0, 1 and 2, giving spins of 1 and then 1. WaitForCompletion holds the
        // calling coroutine until the tween ends.
        yield return DOTween.To(() => 0f, (t) =>
        {
            var targetDistance = animCurve.Evaluate(t)*numSymbols;
            reel.Spin(targetDistance - curDistance, 0f);
            curDistance = targetDistance;
        }, 1f, animTime).SetEase(Ease.Linear).WaitForCompletion();
    }
}
