/*
 * Fills one shop package's widgets from an IAPPackageData and passes its buy click on to the
 * screen. Init stores the screen and promo. SetPackageData writes the symbol, bonus percent, base
 * amount, VIP points, coin and gem totals and price; RefreshData also reaches it by replaying the
 * stored _data. Where a widget has both a TextBoxProxy and a TextMeshProUGUI field, SetPackageData
 * uses the proxy when it is set. Init has to run before a buy click, because BuyButtonClicked
 * forwards this package to the stored screen. The toggle, SetImage and ShowStars methods switch
 * decorations, and tags can pop in through DOTween tweens.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;

public class IAPPackage : MonoBehaviour
{
	/// <summary>
	/// Placeholder tokens that SetPackageData replaces with the formatted coin or gem total. The
	/// serialized format strings below default to the bare token, so unless they are edited the
	/// label shows only the number.
	/// </summary>
	private const string			COIN_TOTAL_REPLACE			= "COIN_TOTAL";
	private const string			GEM_TOTAL_REPLACE			= "GEM_TOTAL";

	[SerializeField] 
	private string					_totalCreditsFormatString	= COIN_TOTAL_REPLACE;
	[SerializeField] 
	private string					_totalGemsFormatString		= GEM_TOTAL_REPLACE;

	[SerializeField]
	private Transform				_animationRoot;
	
	[SerializeField]
	private Transform				_buyButton;
	[SerializeField]
	private TextMeshProUGUI			_baseCreditAmount;
	[SerializeField]
	private TextBoxProxy			_baseCreditAmountText;
	[SerializeField]
	private TextMeshProUGUI			_symbol;
	[SerializeField]
	private TMPro.TextMeshProUGUI	_percentBonus;
	[SerializeField]
	private TextBoxProxy			_percentBonusText;
	[SerializeField]
	private GameObject				_percentBonusBanner;
	[SerializeField]
	private TextMeshProUGUI			_totalCredits;
	[SerializeField]
	private TextBoxProxy			_totalCreditsText;
	[SerializeField]
	private TextMeshProUGUI			_beforeDollarPrice;
	[SerializeField]
	private TextBoxProxy			_beforeDollarPriceText;
	[SerializeField]
	private TMPro.TextMeshProUGUI	_dollarPrice;
	[SerializeField]
	private TextBoxProxy			_dollarPriceText;
	[SerializeField]
	private TMPro.TextMeshProUGUI	_vipPoints;
	[SerializeField]
	private TextBoxProxy			_vipPointsText;
	[SerializeField]
	private TextMeshProUGUI			_gemAmount;
	[SerializeField]
	private TextBoxProxy			_gemAmountText;
	public Transform				_t;
	public UnityEngine.UI.LayoutElement	_layoutElement;
	public float					_widthDiff;
	public float					_saleMinWidth;
	public UnityEngine.UI.ContentSizeFitter	_percentBoxContentSizeFitter;
	public float					_percentTextMaxSizeSale;
	public float					_totalCreditsBoxSaleWidth;
	public RectTransform			_totalCreditsBox;
	public bool						_colorizeVIPLevel		= true;
	public bool						_animateTagsOnShow		= false;

	[SerializeField]
	private List<LoyaltyStar>		_loyaltyStars			= new List<LoyaltyStar>();

	[SerializeField]
	private GameObject[]			_packImage;
	
	public RectTransform			_hotTag;
	public RectTransform			_bestBuyTag;
	
	public HighlightImage[]			_highlightImages;

	public string					_bonusPercentPreText;
	/// <summary>
	/// Last data given to SetPackageData. RefreshData redraws from it, so it must be set before
	/// RefreshData runs.
	/// </summary>
	public IAPPackageData			_data				{ get; set; }

	public RectTransform			_spinnerPosition;

	IAPScreenV2						_iapScreen			= null;
	public PromoInfo				_promoInfo			{ get; private set; }

	/// <summary>
	/// Pairs an Image with two sprites. Highlight and UnHighlight swap the sprite on that Image, so
	/// calling them on a copy of the struct still changes the shared Image.
	/// </summary>
	[System.Serializable]
	public struct HighlightImage
	{
		public UnityEngine.UI.Image	_elementImage;
		public Sprite				_normal;
		public Sprite				_highlight;
		
		public void Highlight()
		{
			_elementImage.sprite = _highlight;
		}
		
		public void UnHighlight()
		{
			_elementImage.sprite = _normal;
		}
	}

	void Awake()
	{
		_t = this.transform;
	}

	// Use this for initialization
	public void Init (IAPScreenV2 iapScreen, PromoInfo promoInfo = null)
	{
		// Needed before BuyButtonClicked, which calls into _iapScreen. promoInfo defaults to null.
		_iapScreen = iapScreen;
		_promoInfo = promoInfo;
	}
	
	public void BuyButtonClicked()
	{
		_iapScreen.SelectPackageAndPurchase(this);

		AnimateBuyButton();
	}

	public void RefreshData()
	{
		SetPackageData(_data);
	}

	public void SetPackageData(IAPPackageData data, int index = 0)
	{
		VipManagerModel	vipModel	= Brain.instance._vipManagerModel;

		_data = data;

		if (_symbol != null)
		{
			if (GameSettings.instance._isSlotsVacation)
			{
				_symbol.text = "X";
			}
			else
			{
				_symbol.text = "+";
			}
		}

		// Stays 0 when neither percent widget exists, and the base-amount check below then treats
		// the package as having no bonus.
		double bonusPercent	= 0;

		if (_percentBonus != null || _percentBonusText != null)
		{
			if (GameSettings.instance._isSlotsVacation)
			{
				// Slots Vacation scales the stored bonus by one plus the current VIP coin package
				// multiplier. Sega or Atlanta shows the stored value unchanged.
				bonusPercent = data.percentBonus * (1f + vipModel.GetCurrentCoinPackageMultiplier());
			}
			else if (GameSettings.instance._isSegaOrAtlanta)
			{
				bonusPercent = data.percentBonus;
			}
			else
			{
				// A coin package's percentBonus already has the VIP multiplier added and the base of
				// 100% removed (IAPPackageData), e.g. 0.65 is shown as 65%; a gem package's is the percent.
				bonusPercent = data.gemAmount > 0 ? data.percentBonus : data.percentBonus * 100f;
			}
			
			string				percBonusTextColor = "FFFFFF";
			
			if (VipManagerView.instance != null)
			{
				percBonusTextColor = VipManagerView.instance.GetTextColorHexForLevel(vipModel.GetCurrentLevel());
			}
			
			// N0 rounds to a whole number with group separators, so 65.4 shows as +65%.
			string				percTxt = "+" + bonusPercent.ToString("N0") + "%";

			if (_percentBonusText != null)
			{
				_percentBonusText.text = percTxt;
			}
			else
			if (_percentBonus.text != null)
			{
				_percentBonus.text = percTxt;
			}

			// A zero bonus hides the banner.
			if (bonusPercent == 0 && _percentBonusBanner != null)
			{
				_percentBonusBanner.SetActive(false);
			}
		}

		if (_baseCreditAmountText != null)
		{
			// The ##,# pattern prints nothing for 0, so a zero base amount gives an empty string,
			// and the check below hides it.
			_baseCreditAmountText.text = data.baseCreditAmount.ToString("##,#"); 

			// && binds before ||. The base is hidden when its text is empty, or when base equals
			// final and there is no bonus, since it would then repeat the total.
			if (_baseCreditAmountText.text == string.Empty || data.baseCreditAmount == data.finalCreditAmount && bonusPercent == 0)
			{
				_baseCreditAmountText.gameObject.SetActive(false);
			}
		}
		else if (_baseCreditAmount != null)
		{
			_baseCreditAmount.text = data.baseCreditAmount.ToString("##,#"); 
		}

		if (_vipPoints != null || _vipPointsText != null)
		{
			// GetFinalVIPPointsAmount applies the current VIP point multiplier. Slots Vacation and
			// Sega or Atlanta show only the number, without the label.
			string vipPts = "+{0} VIP POINTS";
			
			if (GameSettings.instance._isSlotsVacation || GameSettings.instance._isSegaOrAtlanta)
			{
				vipPts = "{0}";
			}

			string str = string.Format(vipPts, data.GetFinalVIPPointsAmount().ToString("N0"));

			if (_vipPointsText != null)
			{
				_vipPointsText.text = str;
			}
			else
			{
				_vipPoints.text = str;
			}
		}

		double finalAmount = data.FinalCoinAmount();
		
		if (_totalCreditsText != null)
		{
			// Each call formats from the serialized format string, so repeated calls stay current.
			_totalCreditsText.text = _totalCreditsFormatString.Replace(COIN_TOTAL_REPLACE, finalAmount.ToString("##,#")); 
		}
		else
		if (_totalCredits != null)
		{
			// Replaces the token in the label's current text. After the first substitution no
			// token is left, so later calls leave the text as it is.
			_totalCredits.text = _totalCredits.text.Replace(COIN_TOTAL_REPLACE, finalAmount.ToString("##,#")); 
		}

		if (_gemAmountText != null)
		{
			_gemAmountText.text = _totalGemsFormatString.Replace(GEM_TOTAL_REPLACE, data.gemAmount.ToString("N0")); 
		}
		else
		if (_gemAmount != null)
		{
			_gemAmount.text = _gemAmount.text.Replace(GEM_TOTAL_REPLACE, data.gemAmount.ToString("N0")); 
		}

		// Price source in order: "??" without a sku, then a cached store price string, then the
		// data's own dollarPrice.
		if (data == null || string.IsNullOrEmpty(data.sku))
		{
			if (_dollarPriceText != null)
			{
				_dollarPriceText.text = "??"; 
			}
			else
			{
				_dollarPrice.text = "??"; 
			}
		}
		else
		if (IAPManager.instance != null && IAPManager.instance._skuPrices != null && IAPManager.instance._skuPrices.ContainsKey(data.sku))
		{
			if (_dollarPriceText != null)
			{
				_dollarPriceText.text = IAPManager.instance._skuPrices[data.sku]; 
			}
			else
			{
				_dollarPrice.text = IAPManager.instance._skuPrices[data.sku]; 
			}
		}
		else
		{
			if (_dollarPriceText != null)
			{
				// {0:C} formats the float in the current culture's currency format.
				_dollarPriceText.text = string.Format("{0:C}", data.dollarPrice); 
			}
			else
			if (_dollarPrice != null)
			{
				_dollarPrice.text = string.Format("{0:C}", data.dollarPrice); 
			}
		}
	}

	public void ToggleHotTag(bool highlight)
	{
		if (_hotTag != null)
		{
			// When animating, the tag is activated at tween start rather than here. Hiding is
			// always immediate.
			if (_animateTagsOnShow && highlight)
			{
				AnimateTag(_hotTag);
			}
			else
			{
				_hotTag.gameObject.SetActive(highlight);
			}
		}

		// Both tag methods drive the same highlight images, so whichever call comes last decides
		// their sprite.
		foreach (HighlightImage s in _highlightImages)
		{
			if (highlight)
			{
				s.Highlight();
			}
			else
			{
				s.UnHighlight();
			}
		}
	}
	
	public void ToggleBestBuyTag(bool highlight)
	{
		if (_bestBuyTag != null)
		{
			if (_animateTagsOnShow && highlight)
			{
				AnimateTag(_bestBuyTag);
			}
			else
			{
				_bestBuyTag.gameObject.SetActive(highlight);
			}
		}
		
		foreach (HighlightImage img in _highlightImages)
		{
			if (highlight)
			{
				img.Highlight();
			}
			else
			{
				img.UnHighlight();
			}
		}
	}

	public void SetImage(int index)
	{
		// Indexes past the end fall back to the last image, e.g. index 5 with three images shows
		// image 2. Images that are already active stay active.
		_packImage[index < _packImage.Length ? index : _packImage.Length - 1].SetActive(true);
	}

	public void ShowStars(int count)
	{
		// A count of 0 hides every star. Otherwise only stars whose _count matches are shown, all
		// of them if several match.
		if (count == 0)
		{
			foreach (LoyaltyStar star in _loyaltyStars)
			{
				star._root.SetActive(false);
			}
		}
		else
		{
			foreach (LoyaltyStar star in _loyaltyStars)
			{
				if (star._count == count)
				{
					star._root.SetActive(true);
				}
				else
				{
					star._root.SetActive(false);
				}
			}	
		}
	}

	private void AnimateTag(Transform tagT)
	{
		// From() runs the scale from 2 back to the tag's current scale over 0.2 s after a 1.2 s
		// delay, with OutBack overshoot.
		DOTween.To(delegate { return tagT.localScale; }, delegate(Vector3 x) { tagT.localScale = x; }, new Vector3(2f, 2f, 2f), 0.2f)
			.From().SetDelay(1.2f).SetEase(Ease.OutBack).OnStart(delegate {tagT.gameObject.SetActive(true);});
		
		// The 1.4 s delay starts the -15° z tilt as the scale pop ends (1.2 + 0.2), and it settles
		// back in 0.1 s.
		DOTween.To(delegate { return tagT.eulerAngles; }, delegate(Vector3 x) { tagT.eulerAngles = x; }, new Vector3(0f, 0f, -15f), 0.1f)
			.From().SetDelay(1.4000001f).SetEase(Ease.OutBack);
	}

	void AnimateBuyButton()
	{
		if (!GameSettings.instance._isLights)
		{
			return;
		}
		
		if (_buyButton == null)
		{
			return;
		}
	}

	public LoyaltyStar GetStar(int count)
	{
		// Returns the first star with a matching _count, or the type's default when none matches.
		return _loyaltyStars.Find(s => s._count == count);
	}
}
