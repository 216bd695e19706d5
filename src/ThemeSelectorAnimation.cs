/*
 * Base class for lobby-to-machine loading animations, whose subclasses override the virtual hooks.
 * The base tracks a loaded flag and a static _runningInstance, which ThemeSelectorObjectAnimator
 * sets and OnMachineAfterDoneLoading clears. It also reads and writes remembered load times
 * through DataPersister.
 */
using System;
using UnityEngine;

public class ThemeSelectorAnimation : MonoBehaviour
{
	public static ThemeSelectorAnimation _runningInstance = null;

	public bool _loaded = false;

	public Action OnAnimationFinished = null;

	public ThemeSelectorAnimation()
	{
	}

	public virtual void Fill(SlotMachineLobbyConfig config)
	{
	}

	public virtual void PlayAnimation(Transform newCard, SlotMachineLobbyConfig config)
	{
		this._loaded = false;
	}

	public virtual void StopAnimation()
	{
	}

	public virtual void OnMachineLoad(Action unloadLobbyCb)
	{
	}

	public virtual void OnMachineAfterDoneLoading(Action onDoneCb)
	{
		this._loaded = true;
		ThemeSelectorAnimation._runningInstance = null;
	}

	public float GetLoadingTime(SlotMachineLobbyConfig config)
	{
		bool downloadOn = config._DlSlot;
		// _DlSlot chooses between lltsmab and lltsmr; a stored zero means no value yet and gives a
		// default of 4 s or 2 s.
		float loadingTime = (!downloadOn) ? DataPersister.instance._log.lltsmr : DataPersister.instance._log.lltsmab;
		if (loadingTime == 0f)
		{
			loadingTime = ((!downloadOn) ? 2f : 4f);
		}
		FC.Debug.Log("GetLoadingTime: loadFromAb=" + downloadOn + ", time=" + loadingTime.ToString("N2"));
		return loadingTime;
	}

	public void StoreLoadingTime(bool download, float loadingTime)
	{
		FC.Debug.Log("StoreLoadingTime: download=" + download + ", time=" + loadingTime.ToString("N2"));
		if (download)
		{
			DataPersister.instance._log.lltsmab = loadingTime;
		}
		else
		{
			DataPersister.instance._log.lltsmr = loadingTime;
		}
	}
}
