/*
 * Shows the player's key count and runs the window for unlocking a theme with keys. Awake
 * subscribes to the sibling KeyManager's events, so the label follows the stored count. ShowWindow
 * creates a window and wires its close, buy and before-destroy callbacks. A successful buy pays
 * through PayAndUnlockTheme, flies key sprites to the window and sets _themeWasUnlocked. The
 * before-destroy handler reads that flag to start the tile's unlock, and the close handler reads
 * it to skip its "close" tracking event.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Plugins;
using FC;
using Debug = FC.Debug;

public class KeyManagerUI : MonoBehaviour
{
	public TextBoxProxy _text;
	public Transform _keyLocator;
	public Transform _panelT;
	public Transform _posLobby;
	public Transform _posGame;
	public Transform _smallKeyPreafab;
	[HideInInspector] public KeyManager _keyManager;
	[HideInInspector] public Transform _t;
	public KeyManagerWindow _keyManagerWindowPrefab;
	[HideInInspector] public KeyManagerWindow _keyManagerWindow;
	public static KeyManagerUI instance;
	/// <summary>
	/// Mirrors the label rather than the stored count, so AddKeys offsets from what is shown; the
	/// two differ after KeyManager changes the count with updateView false.
	/// </summary>
	private int _displayedKeys;
	/// <summary>
	/// Cleared in ShowWindow and set only after a successful buy; KeyManagerWindowOnBeforeDestroy
	/// clears it again, so the tile unlock runs once per purchase.
	/// </summary>
	private bool _themeWasUnlocked;
	/// <summary>
	/// Set only in Awake, so the secs value in both tracking events counts from this component's
	/// Awake, not from when the window opened.
	/// </summary>
	private float _showTime;

	void Awake()
	{
		instance = this;
		_t = transform;
		_keyManager = GetComponent<KeyManager>();
		if (_keyManager != null)
		{
			_keyManager.OnDataChange += OnDataChange;
			// OnStart is raised by KeyManager.DelayedStart; passing true refreshes the label even
			// though no key change happened.
			_keyManager.OnStart += delegate
			{
				OnDataChange(true);
			};
		}
		else
		{
			Debug.LogError("Key manager not created.");
		}

		_showTime = Time.time;
	}

	#region Basic View
	public void SetKeys(int keys)
	{
		// Without a label, _displayedKeys is left unchanged as well.
		if (_text == null)
		{
			return;
		}
		_displayedKeys = keys;
		_text.text = keys.ToString();
	}

	public void SyncKeys()
	{
		SetKeys(_keyManager._keys);
	}

	public void AddKeys(int keys)
	{
		SetKeys(_displayedKeys + keys);
	}

	public void MoveToGamePos()
	{
		if (_posGame != null)
		{
			_panelT.position = _posGame.position;
		}
	}

	public void MoveToLobbyPos()
	{
		if (_posLobby != null)
		{
			_panelT.position = _posLobby.position;
		}
	}

	private void MoveToFront()
	{
		// The 650 shift along z is undone by MoveToBack, so calls must be paired to restore the
		// original depth.
		_panelT.position += new Vector3(0f, 0f, -650f);
	}

	private void MoveToBack()
	{
		_panelT.position += new Vector3(0f, 0f, 650f);
	}

	public void KeyOnClick()
	{
	}
	#endregion

	#region Window
	public void ShowWindow(string theme, int keyCost, bool hasEnoughKeys, UITileNew sender)
	{
		if (_keyManagerWindowPrefab == null)
		{
			return;
		}
		_themeWasUnlocked = false;
		_keyManagerWindow = UnityEngine.Object.Instantiate(_keyManagerWindowPrefab);
		if (_keyManagerWindow == null)
		{
			Debug.LogError("Key manager window is null.");
			return;
		}
		_keyManagerWindow._themeId = theme;
		_keyManagerWindow._sender = sender;
		if (sender != null && sender is MonoBehaviour)
		{
			_keyManagerWindow._expandFromPosition = sender.transform;
		}

		if (hasEnoughKeys)
		{
			_keyManagerWindow.SetFromPrefab(keyCost, sender._lobbyCard);
		}
		else
		{
			// With keyCost 1 this gives "Requires 1 key"; with 3 it gives "Requires 3 keys".
			string lockedMessage = string.Format("Requires {0} key{1}", keyCost, (keyCost != 1) ? "s" : string.Empty);
			_keyManagerWindow.SetLocked(keyCost, sender._lobbyCard, lockedMessage);
		}
		_keyManagerWindow.AddOnCloseCallback(KeyManagerWindowOnClose);
		_keyManagerWindow.OnBuy += KeyManagerWindowOnBuy;
		_keyManagerWindow.OnBeforeDestroy += KeyManagerWindowOnBeforeDestroy;
	}
	#endregion

	private void OnDataChange(bool updateView)
	{
		Debug.LogFormat ("KeyManagerUI.OnDataChange: _keys({0}), _displayedKeys({1}), updateView({2})", _keyManager._keys, _displayedKeys, updateView);
		if (updateView)
		{
			SetKeys(_keyManager._keys);
		}
	}

	private void KeyManagerWindowOnClose()
	{
		if (_keyManagerWindow != null)
		{
			_keyManagerWindow.OnBuy -= KeyManagerWindowOnBuy;
			_keyManagerWindow.RemoveOnCloseCallback(KeyManagerWindowOnClose);

			if (!_themeWasUnlocked)
			{
				// val counts the machines unlocked beyond the initial themes.
				TrackingEvent e = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.unlock_machine) { action = "close", val = DataPersister.instance._data.unlockedMachines.Count - Brain.instance._gameConsts.INITIAL_THEMES.Count, secs = Time.time - _showTime };
				e.machine = _keyManagerWindow._themeId;
				TrackingEngine.UploadEvent(e);
			}
		}
	}

	private void KeyManagerWindowOnBeforeDestroy(KeyManagerWindow window)
	{
		if (window != null && _themeWasUnlocked)
		{
			_themeWasUnlocked = false;

			UITileNew tileNew = window._sender as UITileNew;
			if (tileNew != null)
			{
				Debug.Log("KeyManagerUI: theme was unlocked, so triggering download: " + tileNew._theme._id);
				tileNew.OnUnlock();
			}
		}
	}

	private void KeyManagerWindowOnBuy(KeyManagerWindow window)
	{
		string themeType = window._themeId;
		// Read before paying, because the fallback cost in NextMachineUnlockKeyCost depends on
		// unlockedMachines.Count, which the unlock changes; this keeps the number of keys animated
		// equal to the cost charged.
		int keyCost = _keyManager.NextMachineUnlockKeyCost(themeType);

		if (_keyManager.PayAndUnlockTheme(themeType, delegate { OnThemeUnlock(themeType, false); }))
		{
			AnimateKeys(window._smallKeyT, keyCost);
			SetKeys(_keyManager._keys);
			_themeWasUnlocked = true;

			TrackingEvent e = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.unlock_machine) { action = "unlock", val = DataPersister.instance._data.unlockedMachines.Count - Brain.instance._gameConsts.INITIAL_THEMES.Count, secs = Time.time - _showTime };
			e.machine = themeType;
			TrackingEngine.UploadEvent(e); 
		}
		else
		{
			Debug.LogError("KeyManagerWindowOnBuy: Failed to unlock theme: " + themeType);
		}
	}

	private void OnThemeUnlock(string themeType, bool isDebug)
	{
	}

	#region Key Animation
	private void AnimateKeys(Transform end, int keyCost)
	{
		if (_smallKeyPreafab == null)
		{
			return;
		}
		Vector3 start = _keyLocator.transform.position;
		AnimateKeys(start, end, keyCost);
	}

	public void AnimateKeys(Vector3 start, Transform end, int keyCount, float startDelay = 0f, System.Action onComplete = null)
	{
		AnimateKeys(start, end.position, keyCount, startDelay, onComplete);
	}

	public void AnimateKeys(Vector3 start, Vector3 end, int keyCount, float startDelay = 0f, System.Action onComplete = null)
	{
		if (_smallKeyPreafab == null)
		{
			return;
		}
		// With no keys to fly, completion is reported at once, so the window and the caller still
		// get their callbacks.
		if (keyCount == 0)
		{
			if (_keyManagerWindow != null)
			{
				_keyManagerWindow.AnimationIsCompleted();
			}
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// The midpoint is pushed 50 units along x to bow the curve, and all three points share
		// start.z. For example, start (0,0,5) and end (100,200,9) give control (100,100,5) and end
		// (100,200,5).
		Vector3 controlPoint = (start + end) * 0.5f + new Vector3(50f, 0f, 0f);
		controlPoint.z = start.z;
		Vector3 endPoint = end;
		endPoint.z = start.z;
		Vector3[] path = new Vector3[3]
		{
			start,
			controlPoint,
			endPoint
		};
		for (int i = 0; i < keyCount; i++)
		{
			// A per-iteration copy, so each closure sees its own key index.
			int index = i;
			Transform key = UnityEngine.Object.Instantiate(_smallKeyPreafab);
			key.position = start;
			key.gameObject.SetActive(false);

			bool lastKey = (i == (keyCount - 1));

			// Each flight lasts 0.7s and starts 0.3s after the previous one: three keys with
			// startDelay 0 start at 0, 0.3 and 0.6s, and the last lands at 1.3s.
			HOTween.To(key, 0.7f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved)).Delay(startDelay + 0.3f * index).OnStart(delegate
			{
				key.gameObject.SetActive(true);
				HelperMethods.ChangeLayer(key.gameObject, "Treasure");
			}).OnComplete(delegate()
			{
				AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockKeyHit);

				// Only the last key reports completion to the window and to onComplete; every key
				// plays the hit sound and destroys itself.
				if (index == keyCount - 1 && _keyManagerWindow != null)
				{
					_keyManagerWindow.AnimationIsCompleted();
				}
				if (key != null)
				{
					UnityEngine.Object.Destroy(key.gameObject);
				}
				if (lastKey && onComplete != null)
				{
					onComplete();
				}
			}));
		}
	}
	#endregion
}
