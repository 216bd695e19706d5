/*
 * Reskins the top bar from a TopBarSprites set and can put the original look back. Awake copies
 * the current sprites and quest-text material into _defaultSprites; SwapSprites writes every
 * non-null entry; RestoreDefault replays the defaults and resets the quest slider's layout. Input
 * areas switch between a normal layout and a spine layout (100× size, 0.01 scale), and
 * _usingSpineScale remembers which one is active so the next swap can undo it. While _isActive is
 * false, swaps and restores are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwappableTopBarSprites : MonoBehaviour
{
    public Image _menuButton;
    public Image _paytableButton;
    public Image _questButton;
    public Image _questSlider;
    public TextBoxProxy _questSliderTextFront;
    /// <summary>
    /// A sprite, not an image: a swap only stores it, and other code fetches it through
    /// GetCloseButton.
    /// </summary>
    public Sprite _closeButton;
    public Image[] _inputAreas;
    public Image[] _stretchInputAreas;
    
    public Image _bg;
    
    public bool _isActive = true;
    
    private TopBarSprites _defaultSprites;
    private Sprite _currentMenuSprite;
    /// <summary>
    /// True after a swap whose set used a spine atlas; tells the next non-spine swap to shrink the
    /// input areas back.
    /// </summary>
    private bool _usingSpineScale;

    private void Awake()
    {
        StoreDefaultSprites();
        _currentMenuSprite = _menuButton.sprite;
    }
    
    /// <summary>
    /// Needs every referenced image and at least one input area assigned; the input sprite is taken
    /// from the first area.
    /// </summary>
    private void StoreDefaultSprites()
    {
        _defaultSprites = new TopBarSprites
        {
            _menuButton = _menuButton.sprite,
            _paytableButton = _paytableButton.sprite,
            _questSlider = _questSlider.sprite,
            _questSliderTextMat = _questSliderTextFront._tmProUGUI.fontSharedMaterial,
            _closeButton = _closeButton,
            _input = _inputAreas[0].sprite,
            _bg = _bg.sprite
        };
    }
    
    public void SwapSprites(TopBarSprites _newSprites)
    {
        if (!_isActive)
        {
            return;
        }
        
        if (_newSprites._menuButton != null)
        {
            _menuButton.sprite =_currentMenuSprite = _newSprites._menuButton;
        }

        if (_newSprites._paytableButton != null)
        {
            _paytableButton.sprite = _newSprites._paytableButton;
        }

        if (_newSprites._questSlider != null)
        {
            _questSlider.sprite = _newSprites._questSlider;
        }

        if (_newSprites._closeButton != null)
        {
            _closeButton = _newSprites._closeButton;
        }

        if (_newSprites._bg != null)
        {
            _bg.sprite = _newSprites._bg;
        }

        // A mod of 0 means no change and also avoids dividing by zero. The slider is centered on
        // its anchor, enlarged by mod and scaled down by mod, so its visible size stays the same:
        // mod 2 on a 100×40 rect gives sizeDelta 200×80 and scale 0.5.
        var mod = _newSprites._questSliderScaleMod;
        if (mod != 0)
        {
            var rectTransform = _questSlider.GetComponent<RectTransform>();
            var currentRect = rectTransform.rect;

            rectTransform.localScale = new Vector3(1f/mod, 1f/mod, 1);
            var anchorPoint = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMin = anchorPoint;
            rectTransform.anchorMax = anchorPoint;
            rectTransform.sizeDelta = new Vector2(currentRect.width * mod, currentRect.height * mod);
        }

        if (_newSprites._questSliderTextMat != null)
        {
            _questSliderTextFront._tmProUGUI.fontSharedMaterial = _newSprites._questSliderTextMat;
        }

        if (_newSprites._input != null)
        {
            for (int i = 0, cnt = _inputAreas.Length; i < cnt; i++)
            {
                _inputAreas[i].sprite = _newSprites._input;

                if (_newSprites._usesSpineAtlas)
                {
                    _inputAreas[i].rectTransform.sizeDelta = new Vector2(_inputAreas[i].rectTransform.rect.width * 100, _inputAreas[i].rectTransform.rect.height * 100);
                    _inputAreas[i].rectTransform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                }
                else if (_usingSpineScale)
                {
                    // Undoes the spine layout from the previous swap, e.g. sizeDelta 12000×4000
                    // becomes 120×40 at scale 1.
                    _inputAreas[i].rectTransform.sizeDelta = _inputAreas[i].rectTransform.sizeDelta / 100;
                    _inputAreas[i].rectTransform.localScale = Vector3.one;
                }
            }

            // Forces a layout pass so the rect values of the stretch areas read below are current.
            Canvas.ForceUpdateCanvases();
            
            for (int i = 0, cnt = _stretchInputAreas.Length; i < cnt; i++)
            {
                var area = _stretchInputAreas[i];
                
                if (area == null)
                {
                    continue;
                }
                
                area.sprite = _newSprites._input;
                var rt = area.rectTransform;
                
                // With stretched anchors sizeDelta is relative to the parent, so the anchors are
                // first collapsed to the center before the 100× size is written.
                if (_newSprites._usesSpineAtlas)
                {
                    var rect = rt.rect;
                    var anchorPoint = new Vector2(0.5f, 0.5f);
                    rt.anchorMin = anchorPoint;
                    rt.anchorMax = anchorPoint;
                    rt.sizeDelta = new Vector2(rect.width * 100, rect.height * 100);
                    rt.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                }
                else if (_usingSpineScale)
                {
                    // Returns the area to filling its parent exactly.
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.sizeDelta = Vector2.zero;
                    rt.localScale = Vector3.one;
                }
            }
        }
        
        _usingSpineScale = _newSprites._usesSpineAtlas;
    }
    
    public void RestoreDefault()
    {
        if (!_isActive)
        {
            return;
        }
        
        // SwapSprites does not undo the quest slider's scale mod, so the slider is set back here
        // to fill its parent at unit scale.
        SwapSprites(_defaultSprites);
        
        var rectTransform = _questSlider.GetComponent<RectTransform>();

        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.localScale = Vector3.one;
    }

    public Sprite GetCloseButton()
    {
        return _closeButton;
    }

    /// <summary>
    /// Returns the latest menu sprite applied, or the one present at Awake.
    /// </summary>
    public Sprite GetMenuButton()
    {
        return _currentMenuSprite;
    }
}
