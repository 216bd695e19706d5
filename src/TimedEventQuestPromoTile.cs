/*
 * Sets up the lobby tile for a timed quest event. Init creates TimedEventQuestsManager if missing,
 * records the event version and end date, reads the unlock level from the first Unlock action, and
 * listens for lobby tag resets to refresh the locked look. Update removes the tile once server
 * time passes the end date. OnClick records the tap and, if the tile is unlocked and no download
 * is running, loads the event bundles; the enter promo then shows only if the lobby is active with
 * no window open.
 */
using FC;
using UnityEngine;
using UnityEngine.UI;


public class TimedEventQuestPromoTile : MonoBehaviour
{
	public Transform                  _spinnerRoot;
	public Image                      _cardImage;
	public string                     eventName;

	private PromoInfo                 _info;
	private int                       _unlockLevel;
	private GameObject                _lockedTag;

	private UITileNew                 _tile;
	
	[SerializeField]
	private bool _useDummyEndDate;
	
	public void Init(PromoInfo info, UITileNew tile)
	{
		FC.Debug.Log("TimedEventQuestPromoTile.Init");
		_info = info;
		_tile = tile;

		if (TimedEventQuestsManager.instance == null)
		{
			QuestManager.instance.gameObject.AddComponent<TimedEventQuestsManager>();
		}
		
		TimedEventQuestsManager.instance.CheckEventPersistedData(eventName, info._eventVersion);
		TimedEventQuestsManager.instance.SetEventEndDate(eventName, _info._endDateUTC);
		
		PromoAction[] actions = _info.GetActionsOfType(PromoAction.ActionType.Unlock);

		if (actions != null && actions.Length > 0)
		{
			// With no Unlock action the level stays 0, so the tile counts as unlocked at any xp
			// level of 0 or more.
			_unlockLevel = (int)actions[0]._amount;
		}

		// Removing before adding keeps a repeated Init from subscribing twice.
		UILobby.instance.OnResetTags -= SetLockedView;
		UILobby.instance.OnResetTags += SetLockedView;
		
		SetLockedView();
	}

	private void Update()
	{
		if (_info != null && ServerTimeManager.instance.GetServerTimeUtcNow() > _info._endDateUTC)
		{
			UILobby.instance.DestroyPromoTile(_tile);
		}
	}

	private void OnDestroy()
	{
		UILobby.instance.OnResetTags -= SetLockedView;
	}

	public bool IsLocked()
	{
		return _unlockLevel > DataPersister.instance._data.xpLevel;
	}

	public void SetLockedView()
	{
		FC.Debug.Log($"TimedEventQuestPromoTile.SetLockedView _info({_info}) _unlockLevel({_unlockLevel}) _lockedTag({_lockedTag}) _cardImage({_cardImage})");
		// The tag is created once, only while the tile is locked, and afterwards just shown or
		// hidden.
		if (IsLocked() && _lockedTag == null)
		{
			_lockedTag = GameObject.Instantiate(ThemeTagsArtProvider.instance._middleLocked);
			_lockedTag.transform.SetParent(_cardImage.transform.parent);
			_lockedTag.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			var textProxies = _lockedTag.GetComponentsInChildren<TextBoxProxy>(true);
			foreach (var textProxy in textProxies)
			{
				textProxy.text = $"LEVEL {_unlockLevel}";
			}
		}
		
		FC.Debug.Log($"TimedEventQuestPromoTile.SetLockedView _lockedTag({_lockedTag})");
		if (_lockedTag != null)
		{
			_lockedTag.SetActive(IsLocked());
		}

		_cardImage.color = IsLocked() ? Color.grey : Color.white;
	}
	
	public void OnClick(UITileNew tile)
	{
		if (_info == null) 
		{ 
			FC.Debug.LogError("TimedEventQuestPromoTile.OnClick _info is null");
			// Without promo info, the optional debug setting gives the event an end date 14 days
			// from now.
			if (_useDummyEndDate)
			{
				TimedEventQuestsManager.instance.SetEventEndDate(eventName, System.DateTime.Now.AddDays(14));
			}
		}
		else
		{
			TrackingEngine.UploadEvent(
					new TrackingEvent(TrackingEventCategory.tile, TrackingEventType.timed_quest)
					{
						sub3			= _info._tileUrl,
						interaction		= "click"
					}
				);			
		}

		// The null check comes first so the later checks never touch a missing manager.
		if (TimedEventQuestsManager.instance == null || TimedEventQuestsManager.instance.DownloadingEventAssetBundles || IsLocked())
		{
			return;
		}

		TimedEventQuestsManager.instance.LoadEventAssetBundles(tile, eventName,EventDownloadError, EventDownloadComplete);
	}

	private void EventDownloadError(DownloadRequest download)
	{
		FC.Debug.LogError("TimedEventQuest: Download error!");
	}
	
	private void EventDownloadComplete()
	{
		if (UiManager.instance._parentState == UiState.Lobby && !WindowManager.instance.IsShowingWindow())
		{
			TimedEventQuestsManager.instance.ShowEnterPromo(eventName);
		}
	}
}
