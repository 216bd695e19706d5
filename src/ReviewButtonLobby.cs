/*
 * Punch-scales the stars one after another on a repeating cycle while the object is enabled, and
 * opens the review screen when pressed. It also decides, from tuning data, payer status and
 * persisted progress, whether the lobby button should appear.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ReviewButtonLobby : MonoBehaviour
{
	public Transform[] _stars;
	public float _starScaleMax;
	public float _starScaleUpAnimTime;
	public float _cycleTime;

	void OnEnable()
	{
		StartCoroutine(ScaleStars());
	}

	IEnumerator ScaleStars()
	{
		for (int i = 0, n = _stars.Length; i < n; i++)
		{
			_stars[i].DOPunchScale(new Vector3(_starScaleMax, _starScaleMax), _starScaleUpAnimTime, 0, 0f);
			// Each star starts halfway through the previous star's punch, so the punches overlap.
			yield return new WaitForSeconds(_starScaleUpAnimTime / 2f);
		}
		yield return new WaitForSeconds(_cycleTime);
		// Each cycle starts a fresh coroutine instead of looping in place.
		StartCoroutine(ScaleStars());
	}

	public void OpenReviewScreen()
	{
		UiManager.instance.ShowReviewScreen(true, 0f);
	}

	public bool ShouldShowButton()
	{
		PersistedData data = DataPersister.instance._data;

		// The button stays hidden until tuning data has downloaded; a rateAppVersion of 0 disables
		// it, and 1 hides it from payers.
		if (TuningDataManager.instance == null ||
			!TuningDataManager.instance._tuningDataDownloaded)
		{
			return false;
		}


		if (TuningDataManager._data.rateAppVersion == 1 && Brain.instance.IsPayer())
		{
			return false;
		}
		if (TuningDataManager._data.rateAppVersion == 0) //Disable
		{
			return false;
		}
		if (TuningDataManager._data.incentReviewMinLevel <= 0 || 
			(int)DataPersister.instance._data.xpLevel < TuningDataManager._data.incentReviewMinLevel)
		{
			return false;
		}
		if (data.lastReviewAppVersion == AppVersion.buildDateInt)
		{
			return false;
		}

		// In the first session, the button waits until a slot machine has been logged.
		if (data.numSessions == 1)
		{
			string lastSlotMachine = DataPersister.instance._log.lastSlotMachine;
			if (string.IsNullOrEmpty(lastSlotMachine))
			{
				return false;
			}
		}

		return true;
	}
}
