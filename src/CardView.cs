/*
 * Shows one collectable card as a flippable UI card with its picture, coin and level texts, and
 * optional flip effects. Init binds the card, requests its picture asynchronously and sets the
 * first face. SetFrontShowing swaps back and front and shows a spinner until the picture exists.
 * Flip runs DOTween rotate and scale sequences keyed by instance id; effects play only if
 * SetFlipVfx ran first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardView : MonoBehaviour
{
	[SerializeField] Image _cardFrontBg;
	[SerializeField] Image _cardPicture;
	[SerializeField] Image _coinImage;
	[SerializeField] GameObject _cardBack;
	[SerializeField] TextBoxProxy _coinText;
	[SerializeField] TextBoxProxy _levelText;
	[SerializeField] RectTransform _spinner;

	[Header("Collection")]
	[SerializeField] GameObject _collectionPanelRoot;
	[SerializeField] TextBoxProxy _titleLevelText;
	[SerializeField] ProgressBarSimple _progress;
	[SerializeField] TextBoxProxy _progressText;

	GameObject _pickFx;
	GameObject _showFx;

	public CollectableCardOLD _card { get; private set; }
	/// <summary>
	/// Tracks which face is up; Flip toggles it and the sprite callback reapplies it.
	/// </summary>
	bool _isShowing = false;

	public void Init(CollectableCardOLD card, bool showFront = false)
	{
		_card = card;
		_cardFrontBg.sprite = _card.GetFrontBackground();
		_card.RequestFrontSprite(gameObject,
			spr =>
			{
				// The callback can arrive after the view is destroyed, and Unity's null check then
				// reports it as null, so nothing is touched.
				if (this == null || gameObject == null)
				{
					return;
				}

				if (_cardPicture != null)
				{
					_cardPicture.sprite = spr;
				}
				// Reapplies the current face so the spinner gives way to the picture once the
				// sprite has loaded.
				SetFrontShowing(_isShowing);
			});
		_levelText.text = _card.GetInfoText();
		_coinText.text = string.Format("{0:N0}", HelperMethods.ConvertToShortNumberNotation3(_card.GetWinnings(), true));
		SetFrontShowing(showFront);

		// Set gray if free or not
		bool isUnlocked = _card.GetLevel() > 0;
		SetFrontColor((isUnlocked) ? Color.white : Color.grey);
		_coinImage.color = (isUnlocked) ? Color.white : Color.grey;

		// Set name
		this.gameObject.name = "CardView - " + _card._resourceName;
	}

	public void SetFrontShowing(bool showFront)
	{
		_isShowing = showFront;
		_cardBack.SetActive(!showFront);

		_cardFrontBg.gameObject.SetActive(showFront);
		if (showFront)
		{
			// A missing sprite means the picture request hasn't finished, so the spinner stands in
			// for it.
			bool showSpinner = (_cardPicture.sprite == null);
			_spinner.gameObject.SetActive(showSpinner);
			_cardPicture.gameObject.SetActive(!showSpinner);
		}
	}

	public void SetFlipVfx(GameObject pickFxPrefab, GameObject showFxPrefab)
	{
		_pickFx = pickFxPrefab == null ? null : CreateFx(pickFxPrefab, _cardBack.transform);
		_showFx = showFxPrefab == null ? null : CreateFx(showFxPrefab, _cardFrontBg.transform);
	}

	/// <summary>
	/// The copy starts inactive and only Flip shows it. SetParent keeps the world position, so the
	/// local position and scale are copied from the prefab afterwards.
	/// </summary>
	GameObject CreateFx(GameObject prefab, Transform parent)
	{
		var go = GameObject.Instantiate(prefab);
		go.SetActive(false);
		var t = go.transform;
		t.SetParent(parent);
		t.localPosition = prefab.transform.localPosition;
		t.localScale = prefab.transform.localScale;
		return go;
	}

	public void Flip(bool animate = false, float delay = 0f, bool grayed = false)
	{
		if (animate)
		{
			// Kill any existing tweens for this card
			DOTween.Kill(GetInstanceID());

			if (_pickFx != null && !grayed && !_isShowing)
			{
				_pickFx.SetActive(true);
			}

			// Rotate edge-on, swap sides, rotate back
			DOTween.Sequence()
				.SetDelay(delay)
				.Append(this.transform
					.DOLocalRotate(new Vector3(0, 90, 0), 0.2f)
					.SetEase(Ease.OutQuad)
					.OnComplete(() =>
					{
						SetFrontShowing(!_isShowing);
					}))
				.AppendCallback(() =>
				{
					// Vfx
					if (_showFx != null && !grayed)
					{
						_showFx.SetActive(true);
					}
				})
				.Append(this.transform
					.DOLocalRotate(new Vector3(0, 0, 0), 0.2f)
					.SetEase(Ease.OutQuad))
				.SetId(GetInstanceID());

			// Shrink/Grow anim
			DOTween.Sequence()
				.SetDelay(delay)
				.Append(this.transform.DOScale(0.9f, 0.2f).SetEase(Ease.InOutQuad))
				.Append(this.transform.DOScale((grayed) ? 0.9f : 1.0f, 0.2f).SetEase(Ease.InOutQuad))
				.SetId(GetInstanceID());
		}
		else
		{
			SetFrontShowing(!_isShowing);
		}

		if (grayed)
		{
			// Dimmer coin image
			_coinImage.color = new Color(0.3f, 0.3f, 0.3f);
		}
	}

	public void SetFrontColor(Color color)
	{
		_cardFrontBg.color = color;
		_cardPicture.color = color;
		_coinText.color = color;
		_levelText.color = color;
	}

	public CollectableCardOLD GetCard()
	{
		return _card;
	}

	public void HideUI()
	{
		_coinText.gameObject.SetActive(false);
		_coinImage.gameObject.SetActive(false);
		_levelText.gameObject.SetActive(false);
	}

	public void FillForCollection()
	{
		if (_card.GetLevel() > 0)
		{
			_collectionPanelRoot.SetActive(true);

			_titleLevelText.text = string.Format("Level {0}", _card.GetLevel());

			var saveData = _card.GetSaveData();
			int progress = saveData._levelProgress;
			int needed = saveData._levelCards;
			// For example, 3 of 10 cards fills the bar to 0.3 and shows "3/10".
			_progress.SetProgress(progress / (float)needed, 0f);
			_progressText.text = string.Format("{0}/{1}", progress, needed);
		}
	}


	void OnEnable()
	{
		// Refreshes the level text on each enable once Init has set a card.
		if (_card != null)
		{
			_levelText.text = _card.GetInfoText();
		}
	}
}
