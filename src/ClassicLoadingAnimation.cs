/*
 * Runs the loading transition for a lobby card once a slot machine is chosen. PlayAnimation moves
 * the card onto a target point, fills the panel images and texts from the card's extra data, and
 * starts a bar that creeps toward 80% over the time GetLoadingTime gives. OnMachineLoad then stops
 * that coroutine, finishes the bar in half a second, and slides the two side panels out. It calls
 * the unload callback when the left panel arrives. StopAnimation puts the card back at its stored
 * scale and position and destroys this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class ClassicLoadingAnimation : ThemeSelectorAnimation {

	public Transform _root;
    public Canvas   _canvas;

    public ProgressBarControlBase _leftProgressBar;
    public ProgressBarControlBase _rightProgressBar;
    
	public Image _titleImage;
	public Image _iconImage;
	public TextBoxProxy _descriptionText;
	public Image _iconImage2;
	public TextBoxProxy _descriptionText2;
    public Transform _cardTargetPosition;
    public Transform _leftSide;
	public Transform _rightSide;
    public Image _colorBorder;
    
    public Image[] _corners;
    public Image[] _bgsideFade;
    public Image _bg;

    public int _lobbyCardSortingOrderInLayer = 5;

    private Vector3 _cardOriginalPosition;
    private Vector3 _cardOriginalScale;

	private bool _isSetup = false;

    private GameObject _newRoot;

    private SlotMachineLobbyConfig _config;

    private Coroutine   _loadingCor;

    private float _percentLoaded;
    private float _currentLoadingTime;

    private Transform _cardTransform = null;

    void Awake()
    {
        // With one bar, SyncView passes 0–1 straight through; with two, it scales progress to
        // 0–100 and each bar covers a 50-point half.
        if (_rightProgressBar == null)
        {
            _leftProgressBar.SetValueRange(0f, 1f);
        }
        else
        {
            _leftProgressBar.SetValueRange(0f, 50f);
            _rightProgressBar.SetValueRange(0f, 50f);
        }
        
    }

    /// <summary>
    /// The bar is capped at 0.8 so it cannot look finished before the machine loads. With
    /// loadingTime 4, two seconds in gives 0.5, and from 3.2 seconds on it holds at 0.8.
    /// _percentLoaded keeps the last value for ProgressBarFinishCor.
    /// </summary>
    IEnumerator ProgressBarUpdateCor(float loadingTime)
    {
        _currentLoadingTime = 0f;
        while (_currentLoadingTime <= loadingTime)
        {
            _percentLoaded = Mathf.Min(0.8f, _currentLoadingTime / loadingTime);
            SyncView(_percentLoaded);
            _currentLoadingTime += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Lerps from where the creeping bar stopped to full: starting at 0.6, halfway through gives
    /// 0.8. The closing SyncView(1f) fills the bar even though the loop can exit on a frame whose
    /// ratio is below 1.
    /// </summary>
    IEnumerator ProgressBarFinishCor(float loadingTime)
    {
        StoreLoadingTime(_config._DlSlot, loadingTime);
        float currentLoadingTime = 0f;
        while (currentLoadingTime <= loadingTime)
        {
            float percentLoaded = Mathf.Min(1f, currentLoadingTime / loadingTime);
            percentLoaded = Mathf.Lerp(_percentLoaded, 1f, percentLoaded);
            SyncView(percentLoaded);
            currentLoadingTime += Time.deltaTime;
            yield return null;
        }
        SyncView(1f);
    }

    void SyncView(float progress)
    {
        if (_rightProgressBar == null)
        {
            _leftProgressBar.SetValue(progress, false, 0f);
        }
        else
        {
            // E.g. 0.7 becomes 70, so the left bar gets 50 and the right bar 20.
            progress *= 100;
            _leftProgressBar.SetValue(Mathf.Min(50f, progress), false, 0f);
            _rightProgressBar.SetValue(Mathf.Max(0f, progress - 50f), false, 0f);
        }
    }

    public override void PlayAnimation(Transform card, SlotMachineLobbyConfig config)
    {
        Setup(card);
        
        _config         = config;

        SyncView(0f);

        _loadingCor     = StartCoroutine(ProgressBarUpdateCor(GetLoadingTime(config)));
        
        UILobby.instance.ClearTiles(config._id);
    }
    
    public override void StopAnimation()
    {
        _cardTransform.localScale       = _cardOriginalScale;
        _cardTransform.localPosition    = new Vector3(_cardOriginalPosition.x, _cardOriginalPosition.y, 0f);
        
        Destroy(gameObject);
    }

    public override void OnMachineLoad(System.Action unloadLobbyCb)
    {
		StartCoroutine(OnMachineLoadCor(unloadLobbyCb));
    }

	IEnumerator OnMachineLoadCor(System.Action unloadLobbyCb)
    {
        Setup(_cardTransform);
        
        // Stops the creeping coroutine so only the finishing one writes the bar.
        StopCoroutine(_loadingCor);
        yield return StartCoroutine(ProgressBarFinishCor(0.5f));

        yield return new WaitForSeconds(0.25f);

        float hideTime = 0.75f;

		// Slide targets lie 50 units past the parent rect's left and right edges, so each panel
		// ends fully outside it.
		Rect parentRect = _leftSide.transform.parent.GetComponent<RectTransform> ().rect;

        if (_leftSide != null) {
			// The unload callback hangs on the left slide's completion only, and OnUpdate pins the
			// card to the target point on every frame of that slide.
			DOTween.To (() => _leftSide.localPosition, x => _leftSide.localPosition = x, new Vector3 (parentRect.xMin - 50f, 0f, 0f), hideTime)
                .SetEase(Ease.InOutQuad)
                .OnComplete(() => { if (unloadLobbyCb != null) unloadLobbyCb(); })
                .OnUpdate(() => {
                    if (_cardTransform != null)
                        _cardTransform.position = _cardTargetPosition.position;
                });
        }

		if (_rightSide != null)
		{
			DOTween.To(() => _rightSide.localPosition, x => _rightSide.localPosition = x, new Vector3(parentRect.xMax + 50f, 0f, 0f), hideTime)
				.SetEase(Ease.InOutQuad);
		}
    }

    /// <summary>
    /// Runs only once, and a null card returns before the flag is set, so a later call can still do
    /// the setup. The original local position and scale are saved for StopAnimation before the card
    /// is moved. The card's renderers are then raised to _lobbyCardSortingOrderInLayer and the
    /// canvas is set to override sorting.
    /// </summary>
    private void Setup(Transform card)
    {
        if (card == null)
        {
            return;
        }
        if (_isSetup)
            return;

        _isSetup = true;        

        _cardTransform              = card;
        _cardOriginalPosition       = _cardTransform.localPosition;
        _cardOriginalScale          = _cardTransform.localScale;
        _cardTransform.position = _cardTargetPosition.position;

        SetSortingLayer(card.gameObject);
        _canvas.overrideSorting = true;
        
        ThemeSelectorCardExtraData data = card.GetComponentInChildren<ThemeSelectorCardExtraData>();
        SetView(card, data);
    }

	private void SetView(Transform card, ThemeSelectorCardExtraData data)
	{
        // Without extra data, the title and icon are made fully transparent rather than disabled.
        // The card's scale is then left as it is.
        if (data == null)
        {
            if (_descriptionText != null)
            {
                _descriptionText.text = string.Empty;
            }

            if (_titleImage != null)
            {
                _titleImage.color = new Color(1f, 1f, 1f, 0f);
            }
            if (_iconImage != null)
            {
                _iconImage.color = new Color(1f, 1f, 1f, 0f);
            }
            return;
        }
        
        // Saved again here, before the custom scale replaces it, so StopAnimation restores the
        // pre-custom scale. The custom scale is skipped when _isLights is set.
        _cardOriginalScale = card.localScale;
        if (!GameSettings.instance._isLights)
        {
            card.localScale = data._customScale;
        }

        if (_descriptionText != null)
        {
            _descriptionText.text = data._description;
        }

        if (_descriptionText2 != null)
        {
            _descriptionText2.text = data._description2;
        }

        ApplySprite (_titleImage, data._title, data._titleRotatedInAtlas);       
        ApplySprite (_iconImage, data._icon, data._iconRotatedInAtlas);     
        ApplySprite (_iconImage2, data._icon2, data._icon2RotatedInAtlas);     

		ApplySprite (_bg, data._bg);
        
        foreach (var iconBG in _corners)
        {
            ApplySprite(iconBG, data._bgCorner);
        }
        foreach (var iconBG in _bgsideFade)
        {
            ApplySprite(iconBG, data._bgFade);
        }
        
        _colorBorder.color = data._borderColor;
    }

    private void SetSortingLayer(GameObject root)
    {
        // Passing true includes inactive children, so renderers enabled later also get the order.
        Renderer[] renderers = root.GetComponentsInChildren<Renderer>(true);
        foreach (var renderer in renderers)
        {
            renderer.sortingOrder = _lobbyCardSortingOrderInLayer;
        }
    }

    /// <summary>
    /// A missing sprite hides the image with zero alpha instead of disabling it. A sprite rotated
    /// in the atlas is turned −90° about z and its size is swapped, so a 200×100 rect becomes
    /// 100×200 and covers the same screen area.
    /// </summary>
    private void ApplySprite (Image img, Sprite sprite, bool rotatedInAtlas = false) {

        if (img != null) {
            if (sprite != null) {
                img.sprite = sprite;
                img.color  = Color.white;

                if (rotatedInAtlas)
                {
                    img.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);

                    float width = img.rectTransform.sizeDelta.x;
                    float height = img.rectTransform.sizeDelta.y;

                    img.rectTransform.sizeDelta = new Vector2(height, width);
                }
                else
                {
                    img.transform.localRotation = Quaternion.identity;
                }
            }
            else
                img.color  = new Color(1f, 1f, 1f, 0f);
        }
    }
}
