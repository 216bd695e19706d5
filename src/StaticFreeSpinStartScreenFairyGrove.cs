/*
 * Shows a free-spin start banner over the reels for the current spin's free-spin count. Show
 * places the screen under the reels holder and starts ShowCor, which first runs
 * PlaySymbolsAnimations: it picks the matching banner entry, attaches its animation to a
 * Hi_Scatter symbol and then waits until that animation root is destroyed. Hide destroys the root,
 * so the coroutine resumes and ShowCor reveals the matching banner. On a retrigger, ShowCor calls
 * Hide itself after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class StaticFreeSpinStartScreenFairyGrove : StaticFeatureStartScreen
{
	[System.Serializable]
	public class Entry
	{
		public int _freeSpins;
		public Transform _root;
		public Transform _animationPrefab;
		public Transform _spinsLabel;
		public Transform _spinsLabelRetrigger;
		public string _retriggerSkin;
		public string _hideAnimName;
		public string _retriggerHideAnimName;
		public float _showAnimTime;
		public float _hideAnimTime;
	}
	public List<Entry> _banners = new List<Entry>();
	public Transform _background;

	public Transform _startVFX;
	public float _startDelay = 0.5f;

	public bool _textIsSpine;

	public CanvasGroup _button;

	public UnityEngine.UI.Button _screenButton;


	SlotMachine _sm;

	public float _retriggerHideDelay = 1;

	Transform _spinsCount;

	Entry _currentBanner;

	Transform _animRoot;
	SkeletonAnimation _anim;

	bool _retrigger;

	public override void Show (bool autoDestroy = false)
	{
		_sm = SlotMachine.instance;
		_shown = true;

		// The retrigger flag selects the label, skin and hide animation, and it also causes the
		// automatic hide in ShowCor.
		_retrigger = _sm.WonMoreFreeSpins(null);

		transform.parent = SlotMachine.instance._reelsHolder;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localRotation = Quaternion.identity;

		_screenButton.interactable = false;
		StartCoroutine(ShowCor());
	}
	public IEnumerator ShowCor()
	{
		var spinResult = _sm._model._currentSpinResultSummary;
		yield return StartCoroutine(PlaySymbolsAnimations(spinResult._freeSpins));
		yield return new WaitForSeconds(_startDelay);

		FCUtils.SafeSetStatus(_background, true);

		foreach(var en in _banners)
		{
			if(en._freeSpins == spinResult._freeSpins)
			{
				FCUtils.SafeSetStatus(en._root, true);
				// _spinsCount is set only when the animation prefab had a "spins-count" child. It
				// moves into the matching banner and tweens to the position of the static label,
				// which is hidden.
				if(_spinsCount != null)
				{
					_spinsCount.parent = en._root;
					en._spinsLabel.gameObject.SetActive(false);
					_spinsCount.DOLocalMove(en._spinsLabel.localPosition, 0.7f);
				}
			}
			else
			{
				FCUtils.SafeSetStatus(en._root, false);
			}
		}
		// On a retrigger the screen hides itself after _retriggerHideDelay. _startVFX is still
		// switched on afterwards.
		if(_retrigger)
		{
			yield return new WaitForSeconds(_retriggerHideDelay);
			Hide();
		}

		FCUtils.SafeSetStatus(_startVFX, true);
	}
	public override void Hide()
	{
		_screenButton.interactable = false;
		if(_animRoot != null)
		{
			GameObject.Destroy(_animRoot.gameObject);
		}
		if(_anim != null)
		{
			// _anim is set only when _textIsSpine is true. In that case _shown stays true until
			// the hide animation time has passed; otherwise it clears at once.
			string endAnim = _retrigger ? _currentBanner._retriggerHideAnimName : _currentBanner._hideAnimName;
			_anim.state.SetAnimation(0, endAnim, false);
			_button.DOFade(0, 0.3f);
			HelperMethods.CallAfterDelay(()=>{
				_shown = false;
			}, _currentBanner._hideAnimTime);
		}
		else
		{
			_shown = false;
		}
	}

	public void Advance()
	{

	}
	IEnumerator PlaySymbolsAnimations(int numFS)
	{
		Transform animPrefab = null;
		// The first entry whose count equals numFS wins, and later entries with the same count are
		// ignored.
		foreach(var en in _banners)
		{
			if(en._freeSpins == numFS)
			{
				animPrefab = en._animationPrefab;
				_currentBanner = en;
				break;
			}
		}
	
		ReelSymbol mainSymbol = null;
		int nR = ReelManagerView.instance._NumReels;
		// Reels are scanned left to right, and each reel's symbols from the last index to the
		// first. The scan stops at the first Hi_Scatter found, which then hosts the animation.
		for(int i = 0; i < nR; ++i)
		{
			bool found = false;
			var symbols = ReelManagerView.instance.GetSymbols(i, false);
			for(int j = symbols.Length - 1; j >= 0; --j)
			{
				var symbol = symbols[j] as ReelSymbol2D;
				if(symbol._SymbolValue == SymbolValue.Hi_Scatter)
				{
					mainSymbol = symbol;
					found = true;
					break;
				}
			}
			if(found)
			{
				break;
			}
		}

		_animRoot = FCUtils.InstantiateAsChild(animPrefab, mainSymbol.transform, true);
		if(_textIsSpine)
		{
			var spinsText = _retrigger ? _currentBanner._spinsLabelRetrigger : _currentBanner._spinsLabel;
			spinsText.gameObject.SetActive(true);
			var spineAnim = _animRoot.GetComponentInChildren<SkeletonAnimation>();
			if(_retrigger)
			{
				spineAnim.skeleton.SetSkin(_currentBanner._retriggerSkin);
			}

			var mask = spineAnim.maskProvider;
			if(mask != null)
			{
				bool overlappingMasks = SlotMachine.instance._themeConfig._overlappingMasks;
				int index = FCSymbolMask.GetMaskIdForReel(mainSymbol._ReelId, overlappingMasks);
				// The second id is the reel's mask index when masks overlap, and 255 otherwise.
				mask.SetUniqueId(index, overlappingMasks ? index : 255);
			}
			spinsText.position = spineAnim.transform.position;
			_anim = spinsText.GetComponentInChildren<SkeletonAnimation>();

			
			yield return new WaitForSeconds(_currentBanner._showAnimTime);
			spinsText.transform.DOLocalMove(Vector3.zero, 0.7f);

			if(!_retrigger)
			{
				_screenButton.interactable = true;
				_button.DOFade(1, 0.3f);
			}
		}

		yield return new WaitForSeconds(2.5f);

		_screenButton.interactable = true;

		// After the fixed 2.5 s wait, the "spins-count" child is moved onto this screen with layer
		// "svUI" and sorting order 4. This lets it outlive the animation root, so ShowCor can
		// reuse it.
		var numberObj = HelperMethods.FindDeepChild(_animRoot, "spins-count");
		if(numberObj != null)
		{
			_spinsCount = numberObj;
			HelperMethods.ChangeLayer(numberObj.gameObject, "svUI");
			numberObj.parent = transform;
			var sprRend = numberObj.GetComponent<SpriteRenderer>();
			sprRend.sortingOrder = 4;
		}

		// The coroutine blocks here until Hide destroys _animRoot.
		while(_animRoot != null)
		{
			yield return null;
		}
	}
}
