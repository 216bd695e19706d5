/*
 * Sets up a banner for a map step's prize. Wheel prizes get the normal background with a respins
 * or wheel caption, and big bonuses get the big bonus background with one multiplier caption. Hide
 * fires the animator's Close trigger, and OnAnimComplete destroys the whole banner object.
 */
using DG.Tweening;
using UnityEngine;

public class MapProgressBonusBanner : MonoBehaviour
{
    public GameObject _normalBg;
    public GameObject _bigBonusBg;
    /// <summary>
    /// Respins or wheel. Assume the details are visible @ 16 : 9.
    /// </summary>
    public GameObject _respinsText;
    public GameObject _wheelText;
    public GameObject _bigBonusTextsRoot;
    /// <summary>
    /// Big bonuses are assumed to be in order 
    /// 0 through 3, simple enough setup.
    /// </summary>
    public GameObject[] _bigBonusMultiplierTexts;
    public Animator _animator;

    public void Init(MapProgressBonus.MapProgressBonusType type, BonusWheelPrizeType prizeType)
    {
        // 0 = Wheel, 1+ = Big Bonuses
        if(type == MapProgressBonus.MapProgressBonusType.Wheel)
        {
            _normalBg.SetActive(true);
            _bigBonusBg.SetActive(false);
            _bigBonusTextsRoot.SetActive(false);
            // END_ENUM picks the wheel caption. Prize types other than END_ENUM and Respin leave
            // both captions as they were.
            if(prizeType == BonusWheelPrizeType.END_ENUM)
            {
                _respinsText.SetActive(false);
                _wheelText.SetActive(true);
            }
            else if(prizeType == BonusWheelPrizeType.Respin)
            {
                _respinsText.SetActive(true);
                _wheelText.SetActive(false);
            }
        }
        else
        {
            _normalBg.SetActive(false);
            _bigBonusBg.SetActive(true);
            _bigBonusTextsRoot.SetActive(true);
            _respinsText.SetActive(false);
            _wheelText.SetActive(false);
            
            // BigBonus0 to BigBonus3 follow Wheel in the enum, so BigBonus2 (value 3) gives index
            // 2. An index with no matching entry turns every caption off.
            int bigBonusIndex = (int)type - 1;
            for(int i = 0, iend = _bigBonusMultiplierTexts.Length; i < iend; i++)
            {
                _bigBonusMultiplierTexts[i].SetActive(i == bigBonusIndex);
            }
        }
    }

    public void Hide()
    {
        _animator.SetTrigger("Close");
    }
    public void OnAnimComplete() => Destroy(this.gameObject);
}
