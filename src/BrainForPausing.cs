using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Brain's part for the app's life outside the game: going to the background and coming back,
/// quitting, local notifications, and frame rate tracking with the offer of standard graphics on
/// a slow device.
/// </summary>
public class BrainForPausing : MonoBehaviour
{
	public enum MachineFeature
	{
		None,
		Spin,
		FreeSpin,
		Bonus
	}

	public static BrainForPausing instance;
	public static bool _appIsQuitting;
	/// <summary>
	/// Local notifications come 15 to 60 seconds after leaving instead of days later.
	/// </summary>
	public static bool _testNotifs;

	/// <summary>
	/// Frame rates below this, measured over at least MIN_FPS_SECONDS, count as slow.
	/// </summary>
	const float LOW_FPS = 20f;
	const float MIN_FPS_SECONDS = 10f;

	public bool _forcePerfDialog;

	bool _loaded;
	event Action _onBackFromPause;

	string _fpsName;
	MachineFeature _fpsFeature;
	float _fpsStartTime = -1f;
	int _fpsStartFrame;
	Coroutine _fpsCor;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Called by Brain once the game is fully loaded.
	/// </summary>
	public void AfterLoaded()
	{
		_loaded = true;
		DeviceNotifs.Init();
	}

	void OnApplicationPause(bool paused)
	{
		FC.Debug.Log("BrainForPausing.OnApplicationPause: " + paused);
		if (!_loaded)
		{
			return;
		}

		if (paused)
		{
			if (SlotMachine.instance != null)
			{
				SlotMachine.instance.OnPause();
			}
			EndFpsTracking();
			// A forced upload also schedules the local notifications.
			DataPersister.instance.SaveData(true);
			return;
		}

		SocialNetworkFacebook.OnResumeFromPause();
		DeviceNotifs.OnResumeFromPause();
		// A purchase that has not answered shortly after the store gives the game back was
		// cancelled.
		IAPManager.instance.OnResumePause();
		if (_onBackFromPause != null)
		{
			_onBackFromPause();
		}
	}

	void OnApplicationQuit()
	{
		_appIsQuitting = true;
		// A clean exit: the next start finds no crash file.
		DataPersister.instance.DeleteCrashFile();
	}

	public void AddBackFromPauseCallback(Action cb)
	{
		_onBackFromPause -= cb;
		_onBackFromPause += cb;
	}

	public void RemoveBackFromPauseCallback(Action cb)
	{
		_onBackFromPause -= cb;
	}

	#region Notifications

	public void ToggleNotifications(bool status)
	{
		DataPersister.instance._log.notifications = status;
		if (!status)
		{
			DeviceNotifs.ClearNotificationsAndBadge();
		}
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.settings)
		{
			sub2 = TrackingEventSub2.notification,
			sub6 = status ? TrackingEventSub6.on.ToString() : TrackingEventSub6.off.ToString(),
			cnt = 1
		}, true);
	}

	/// <summary>
	/// Schedules the tuning data's reminders ("title~message"), the first a day after leaving and
	/// one more each day, unless the player turned notifications off.
	/// </summary>
	public void CreateLocalNotifications()
	{
		if (DataPersister.instance._log == null || !DataPersister.instance._log.notifications)
		{
			return;
		}
		TuningData tuning = TuningDataManager._data;
		if (tuning == null || tuning.localNotifs == null)
		{
			return;
		}

		DeviceNotifs.ClearNotificationsAndBadge();
		for (int i = 0; i < tuning.localNotifs.Length; i++)
		{
			int seconds = _testNotifs ? 15 * (i + 1) : 24 * 3600 * (i + 1);
			DeviceNotifs.ScheduleLocalNotification(tuning.localNotifs[i], seconds, i + 1);
		}
		_testNotifs = false;
	}

	#endregion

	#region Frame rate

	/// <summary>
	/// Starts measuring the frame rate of a part of the game after delay seconds; the part ends
	/// with EndFpsTracking (or the next StartFpsTracking).
	/// </summary>
	public void StartFpsTracking(string name, MachineFeature feature, float delay = 0f)
	{
		EndFpsTracking();
		_fpsName = name;
		_fpsFeature = feature;
		_fpsCor = StartCoroutine(StartFpsTrackingCor(delay));
	}

	IEnumerator StartFpsTrackingCor(float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		_fpsStartTime = Time.realtimeSinceStartup;
		_fpsStartFrame = Time.frameCount;
		_fpsCor = null;
	}

	/// <summary>
	/// Reports the average frame rate of the part being measured, and offers standard graphics
	/// when it was slow.
	/// </summary>
	public void EndFpsTracking()
	{
		if (_fpsCor != null)
		{
			StopCoroutine(_fpsCor);
			_fpsCor = null;
		}
		if (_fpsStartTime < 0f)
		{
			return;
		}

		float seconds = Time.realtimeSinceStartup - _fpsStartTime;
		int frames = Time.frameCount - _fpsStartFrame;
		_fpsStartTime = -1f;
		if (seconds <= 0f || frames <= 0)
		{
			return;
		}

		float fps = frames / seconds;
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
		{
			sub1 = TrackingEventSub1.frame_rate,
			sub3 = _fpsName,
			sub6 = _fpsFeature.ToString(),
			val = Math.Round(fps, 1),
			val2 = seconds,
			cnt = frames
		}, true);

		if (_forcePerfDialog || (fps < LOW_FPS && seconds >= MIN_FPS_SECONDS))
		{
			TryShowPerfDialog();
		}
	}

	/// <summary>
	/// Ends the current measurement after seconds.
	/// </summary>
	public void FinishFpsTimer(float seconds)
	{
		StartCoroutine(FinishFpsTimerCor(seconds));
	}

	IEnumerator FinishFpsTimerCor(float seconds)
	{
		yield return new WaitForSecondsRealtime(seconds);
		EndFpsTracking();
	}

	/// <summary>
	/// On a device in high definition (sd -1), offers once to switch to standard definition.
	/// </summary>
	void TryShowPerfDialog()
	{
		PersistedDataLog log = PersistedDataLog.GetLog();
		if (PlayerPrefs.GetInt("sd", 0) != -1 || log == null || (log.sdNotice != 0 && !_forcePerfDialog))
		{
			return;
		}
		log.sdNotice = 1;
		UiManager.instance.ShowGenericDialog("Performance",
			"The game is running slowly on this device. Switch to standard graphics?",
			yes =>
			{
				if (yes)
				{
					PlayerPrefs.SetInt("sd", 1);
					PlayerPrefs.Save();
					Brain.SetDevicePerfState(true);
				}
			}, "Yes", "No");
	}

	#endregion
}
