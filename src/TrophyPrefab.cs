/*
 * Shows one trophy in a list: its name, its owned-to-required card count, completed or incomplete
 * decorations, and an image downloaded at runtime. SetTrophy fills everything and starts the
 * download, hiding the spinner when the image arrives, and UpdateCollectedStatus later refreshes
 * the count from the card model. For a reveal, PrepareCountRootAnimation moves the count under a
 * follower object and hides it. ShowCountRootAnimation then fades and scales it in and plays
 * effects.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = ZENLANIX.Debug;

public class TrophyPrefab : MonoBehaviour {
	#region Variables
	[HeaderAttribute("UI")]
	public Button _button;
	public RawImage _trophyImage;
	public GameObject _loadingSpinner;
	public GameObject[] _completedObjects;
	public GameObject[] _incompletedObjects;
	public CanvasGroup _countRoot;
	public Transform _countPosition;
	public Transform _vfxRoot;
	public GameObject _buttonRoot;

	[HeaderAttribute("Texts")]
	public GameObject _nameRoot;
	public TextBoxProxy _nameText;
	public TextBoxProxy _completedCountText;
	public TextBoxProxy _incompletedCountText;

	[HeaderAttribute("AnimationTuning")]
	public float _countRootScale;
	public float _countRootAnimTime;

	[HeaderAttribute("Vfx")]
	public Transform _vfx;

	public Action<Trophy, int> _onTrophyClick;

	private FCQuadSpriteDownload _trophyImageDownload;
	private Trophy _trophy;
	private GameObject _existingVfx;
	private int _displayIndex;
	#endregion

	#region Private Methods
	private void Awake() {
		// Uses a downloader already in the hierarchy when one exists; otherwise it adds one that
		// draws into _trophyImage at native size.
		_trophyImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();
		if (_trophyImageDownload == null) {
			_trophyImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
			_trophyImageDownload._image = _trophyImage;
			_trophyImageDownload._useNativeSize = true;
		}
		_loadingSpinner.SetActive(true);
	}
	#endregion

	#region Public Methods
	public void SetTrophy(Trophy trophy, bool collected, int cardsOwned, int displayIndex = 0, bool isButton = false, bool showName = true) {
		_trophy = trophy;
		_displayIndex = displayIndex;
		if (showName) {
			_nameRoot.SetActive(true);
			_nameText.text = trophy._trophyName;
		}
		else {
			_nameRoot.SetActive(false);
		}

		SetCollectedStatus(collected, cardsOwned);
		
		_button.interactable = isButton;
		_buttonRoot.gameObject.SetActive(isButton);

		// The handler reads the field _trophy when the image loads, so it uses whichever trophy
		// was set last; a zero art position keeps the layout's default.
		_trophyImageDownload.OnLoad += delegate () {
			_loadingSpinner.SetActive(false);
			_trophyImage.gameObject.SetActive(true);
			if (_trophy._artPosition != Vector2.zero) {
				_trophyImage.rectTransform.anchoredPosition = _trophy._artPosition;
			}
		};
		_trophyImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(trophy.FullFileName, DownloadRequestSource.CollectibleCards);

		if (_existingVfx != null) {
			_existingVfx.SetActive(false);
		}
	}

	private void SetCollectedStatus(bool collected, int cardsOwned) {
		TextBoxProxy textBox = collected ? _completedCountText : _incompletedCountText;
		// Example: 3 owned of 5 required reads 3/5, written into the completed or the incomplete
		// text box.
		textBox.text = cardsOwned + "/" + _trophy._requiredCards.Count;
		if (collected) {
			int totalCompletedObjects = _completedObjects.Length;
			for (int i = 0; i < totalCompletedObjects; i++) {
				_completedObjects[i].SetActive(true);
			}

			int totalIncompletedObjects = _incompletedObjects.Length;
			for (int i = 0; i < totalIncompletedObjects; i++) {
				_incompletedObjects[i].SetActive(false);
			}		
		} else {
			int totalCompletedObjects = _completedObjects.Length;
			for (int i = 0; i < totalCompletedObjects; i++) {
				_completedObjects[i].SetActive(false);
			}

			int totalIncompletedObjects = _incompletedObjects.Length;
			for (int i = 0; i < totalIncompletedObjects; i++) {
				_incompletedObjects[i].SetActive(true);
			}
		}	
	}

	public void UpdateCollectedStatus() {
		SetCollectedStatus(CardManagerModel.IsTrophyCompleted(_trophy._number), CardManagerModel.GetTrophyProgress(_trophy));
	}

	public void PrepareCountRootAnimation( FollowPosition newParent ) {
		_countRoot.alpha = 0f;
		_countRoot.transform.localScale = new Vector3(_countRootScale, _countRootScale, _countRootScale);
		// Reparenting with worldPositionStays false and then zeroing the local position puts the
		// count at the new parent's origin; the follower is then pointed at _countPosition to
		// track the slot.
		_countRoot.transform.SetParent(newParent.transform, false);
		_countRoot.transform.localPosition = Vector3.zero;
		newParent._posToFollow = _countPosition;
	}

	public void ShowCountRootAnimation() {
		_countRoot.DOFade(1f, _countRootAnimTime);
		// Effects are created once and reused on later reveals; SetTrophy hides them again.
		_countRoot.transform.DOScale(1f, _countRootAnimTime).SetEase(Ease.InCirc).OnComplete(delegate { 
			if (_existingVfx != null) {
				_existingVfx.SetActive(true);
			} else {
				var vfx = FCUtils.InstantiateAsChild(_vfx, _vfxRoot, true);
				_existingVfx = vfx.gameObject;
			}
		});
	}

	public void TrophyClicked() {
		// Passes the trophy and its display index to the listener; nothing happens when no
		// listener is set.
		_onTrophyClick?.Invoke(_trophy, _displayIndex);
	}
	#endregion
}
