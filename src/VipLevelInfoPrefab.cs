/*
 * Fills one row of the VIP level table for a level, using values from the VIP model: crown sprite,
 * level name, multipliers and bonus keys. The revamp layout formats the values and wraps them in
 * rich-text color tags, chosen by whether the row is the current level or a later one. The older
 * layout writes plain values, a Yes/No support flag, and a current or next level label with its
 * background. Both layouts then widen an optional layout element in proportion to the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipLevelInfoPrefab:MonoBehaviour
{
	public Image _crownImage;
    public TextBoxProxy _levelNameText;
    public TextBoxProxy _coinPackageMultiplierText;
    public TextBoxProxy _dailyGiftMultiplierText;
    public TextBoxProxy _vipPointMultiplierText;
    public TextBoxProxy _xpPointMultiplierText;
    public TextBoxProxy _bonusKeysUnlockedText;
    public TextBoxProxy _vipSupportText;
    public TextBoxProxy _currentOrNextVipLevelText;
    public GameObject _currentVipLevelBackground;
    public GameObject _nextVipLevelBackground;
    public bool _revampLayout;
    public bool _colorizeVIPLevel = true;
    public Image _bgColor;
    public string _hexValueForCurrentLevelText;
    public string _hexValueForNextLevelsText;

    public LayoutElement _layoutElement;
    public float _widthDiff;

	public void SetVipLevelInfoPrefab(VipManagerModel model, Sprite crownSprite, int level)
	{
		_crownImage.sprite = crownSprite;

        if (_revampLayout)
        {
            // Set values
            _coinPackageMultiplierText.text = "+" + 100f*model.GetCoinPackageMultiplierForVipLevel(level) + "%";
            _vipPointMultiplierText.text = model.GetVipPointMultiplierForVipLevel(level) + "X";
            _dailyGiftMultiplierText.text = model.GetDailyGiftMultiplierForVipLevel(level) + "X";
            // In this layout the XP and bonus-key fields may be left unassigned; the other fields
            // are written unconditionally.
            if (_xpPointMultiplierText != null)
            {
                _xpPointMultiplierText.text = model.GetXpMultiplierForVipLevel(level) + "X";
            }
            if (_bonusKeysUnlockedText != null)
            {
                _bonusKeysUnlockedText.text = model.GetBonusKeysForVipLevel(level).ToString();
            }

            var levelColor = VipManagerView.instance.GetColorForLevel(level);
            var levelHex = VipManagerView.instance.GetTextColorHexForLevel(level);
            // The current row uses the inspector hex by default; the classic branch below replaces
            // it with the level's own text color.
            var levelsTextHex = _hexValueForCurrentLevelText;

            if (level == model.GetCurrentLevel())
            {
                // Lights or non-classic games mark the current row with a background object.
                // Classic games instead tint _bgColor with the level color and append DC as alpha,
                // e.g. "FF8000" becomes "FF8000DC".
                if (GameSettings.instance._isLights || !GameSettings.instance._isClassic)
                {
                    _currentVipLevelBackground.gameObject.SetActive(true);
                }
                else
                {
                    // Changing levelHex here also gives the level name at the bottom the same
                    // alpha suffix.
                    levelHex += "DC";
                    levelsTextHex = levelHex;
                    _bgColor.color = levelColor;
                    _bgColor.enabled = true;
                }
                // Highlight the points
                _coinPackageMultiplierText.text = string.Format("<#{0}>{1}</color>", levelsTextHex, _coinPackageMultiplierText.text);
                _vipPointMultiplierText.text = string.Format("<#{0}>{1}</color>", levelsTextHex, _vipPointMultiplierText.text);
                _dailyGiftMultiplierText.text = string.Format("<#{0}>{1}</color>", levelsTextHex, _dailyGiftMultiplierText.text);
                if (_xpPointMultiplierText != null)
                {
                    _xpPointMultiplierText.text = string.Format("<#{0}>{1}</color>", levelsTextHex, _xpPointMultiplierText.text);    
                }
                if (_bonusKeysUnlockedText != null)
                {
                    _bonusKeysUnlockedText.text = string.Format("<#{0}>{1}</color>", levelsTextHex ,_bonusKeysUnlockedText.text);    
                }
            }
            else if (level > model.GetCurrentLevel() && StringExtensions.IsNotEmpty(_hexValueForNextLevelsText))
            {                
                // Highlight the text for the next levels
                _coinPackageMultiplierText.text = string.Format("<#{0}>{1}</color>", _hexValueForNextLevelsText, _coinPackageMultiplierText.text);
                _vipPointMultiplierText.text = string.Format("<#{0}>{1}</color>", _hexValueForNextLevelsText, _vipPointMultiplierText.text);
                _dailyGiftMultiplierText.text = string.Format("<#{0}>{1}</color>", _hexValueForNextLevelsText, _dailyGiftMultiplierText.text);
                if (_xpPointMultiplierText != null)
                {
                    _xpPointMultiplierText.text = string.Format("<#{0}>{1}</color>", _hexValueForNextLevelsText, _xpPointMultiplierText.text);    
                }
                if (_bonusKeysUnlockedText != null)
                {
                    _bonusKeysUnlockedText.text = string.Format("<#{0}>{1}</color>", _hexValueForNextLevelsText, _bonusKeysUnlockedText.text);    
                }                
            }

            // The name uses levelHex, which carries the DC alpha only when the classic
            // current-level branch ran.
            if (_colorizeVIPLevel)
            {
                _levelNameText.text = string.Format("<#{0}>{1}</color>", levelHex, model.GetNameForVipLevel(level).ToUpper());
            }
            else
            {
                _levelNameText.text = string.Format("{0}", model.GetNameForVipLevel(level).ToUpper());
            }
        }
        else
        {
    		// Set values
    		_levelNameText.text = string.Format("{0}  <sprite=0>", model.GetNameForVipLevel(level));
            // Slots Vacation shows the coin bonus as a total factor, e.g. 0.25 gives "1.25x";
            // other games show a percent, "+25%".
            if (GameSettings.instance._isSlotsVacation)
            {
                _coinPackageMultiplierText.text = string.Format((1f + model.GetCoinPackageMultiplierForVipLevel(level)).ToString() + "x");
            }
            else
            {
                _coinPackageMultiplierText.text = string.Format("+" + (100f*model.GetCoinPackageMultiplierForVipLevel(level)).ToString() + "%");
            }        
    		_vipPointMultiplierText.text = string.Format(model.GetVipPointMultiplierForVipLevel(level).ToString() + "x");
            // In this layout every text field is written without a null check.
            _xpPointMultiplierText.text = string.Format(model.GetXpMultiplierForVipLevel(level).ToString() + "x");
    		_vipSupportText.text = model.GetVipServiceForVipLevel(level) ? "Yes" : "No";
    		_bonusKeysUnlockedText.text = model.GetBonusKeysForVipLevel(level).ToString();
    		_dailyGiftMultiplierText.text = string.Format(model.GetDailyGiftMultiplierForVipLevel(level).ToString() + "x");

    		// Set background if it's current or next level
    		if (level == model.GetCurrentLevel())
    		{
                _currentOrNextVipLevelText.gameObject.SetActive(true);
                _currentOrNextVipLevelText.text = "Current VIP Level";

    			_currentVipLevelBackground.gameObject.SetActive(true);
    		}
    		else if (level == model.GetCurrentLevel() + 1)
    		{
                _currentOrNextVipLevelText.gameObject.SetActive(true);
                _currentOrNextVipLevelText.text = "Next VIP Level";

    			_nextVipLevelBackground.gameObject.SetActive(true);
    		}
        }

        // The width grows linearly with level, e.g. _widthDiff 10 at level 3 adds 30. It is added
        // to the existing minWidth, so a second call on the same instance adds it again.
        if(_layoutElement != null)
        {
            _layoutElement.minWidth += _widthDiff * level;
        }
	}
}
