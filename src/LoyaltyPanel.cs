/*
 * Shows progress toward a loyalty reward as a row of star slots, flies newly earned stars into
 * them and lets the player collect once enough are stored. HasLoyaltyReward compares the persisted
 * star count with tuning value _ls, and that result decides both the fill state and whether the
 * collect button shows. Collecting grants credits, deducts one _ls worth of stars, saves, reports
 * a tracking event and shows a dialog before Setup redraws the panel.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LoyaltyStar
{
    public int _count;
    public GameObject _root;
    public Transform[] _stars;
}

public class LoyaltyPanel : MonoBehaviour
{
    [SerializeField] private TextBoxProxy _loyalRewardAmountText;
    [SerializeField] private Button _collectButton;
    [SerializeField] private System.Collections.Generic.List<Star> _stars = new System.Collections.Generic.List<Star>();

    // Properties

    public bool _animating { get; private set; }

    [System.Serializable]
    public class Star
    {
        public Image _empty;
        public Image _fill;
    }
    // Awake
    private void Awake()
    {
        _collectButton.onClick.AddListener(CollectButtonOnClick);
        Setup();
    }

    public void Setup()
    {
        ObscuredInt curLoyaltyAmount = DataPersister.instance._data.loyaltyStars;
        for (int i = 0; i < _stars.Count; i++)
        {
            // While a reward is waiting every slot is filled, so a count above the slot total
            // still reads as full; otherwise the first curLoyaltyAmount slots fill, e.g. 3 stars
            // lights slots 0 to 2.
            if (HasLoyaltyReward())
            {
                _stars[i]._fill.gameObject.SetActive(true);
            }
            else
            {
                if (i < curLoyaltyAmount)
                {
                    _stars[i]._fill.gameObject.SetActive(true);
                }
                else
                {
                    _stars[i]._fill.gameObject.SetActive(false);
                }
            }
        }

        if (HasLoyaltyReward())
        {
            ShowCollectButton();
        }
        else
        {
            HideCollectButton();
        }

        var count = TuningDataManager._data.GetLoyaltyStarsAmount();
        _loyalRewardAmountText.text = "<sprite=0>" + count.ToString("N0") + " Reward!";
    }

    public void Animate(LoyaltyStar stars)
    {
        StartCoroutine(AnimateCor(stars));
    }

    private IEnumerator AnimateCor(LoyaltyStar stars)
    {
        _animating = true;

        PersistedData pd = DataPersister.instance._data;
        TuningData tuning = TuningDataManager._data;

        if (stars != null)
        {
            // The flying stars are a clone with its own Canvas on the Popup sorting layer so they
            // draw above the panel; the original group stays hidden until the clone is destroyed.
            GameObject starsClone = GameObject.Instantiate(stars._root);
            starsClone.transform.SetParent(stars._root.transform.parent, false);
            Canvas cnv = starsClone.AddComponent<Canvas>();
            cnv.overrideSorting = true;
            cnv.sortingLayerName = "Popup";
            starsClone.transform.localPosition = stars._root.transform.localPosition;
            stars._root.SetActive(false);

            for (int i = 0; i < stars._count; i++)
            {
                Transform child = starsClone.transform.GetChild(i);
                // Assumes the persisted count already includes these stars and wraps at _ls: with
                // _ls 5, a total of 7 and _count 3 the targets are slots 4, 0 and 1.
                int index = ((int)pd.loyaltyStars - stars._count + i) % tuning._ls;
                Star targetStar = _stars[index];

                // Each tween is awaited, so stars land one at a time; each landing reveals the
                // slot's fill and hides the flying copy.
                yield return child.DOMove(targetStar._fill.transform.position, .4f)
                    .OnComplete(() =>
                    {
                        targetStar._fill.gameObject.SetActive(true);
                        child.gameObject.SetActive(false);
                        targetStar._fill.transform.DOScale(1, .3f).From().SetEase(Ease.OutBack);
                    })
                    .WaitForCompletion();
            }
            GameObject.Destroy(starsClone);
            stars._root.SetActive(true);
        }

        
        if (HasLoyaltyReward())
        {
            ShowCollectButton();
        }
        else
        {
            HideCollectButton();
        }
        _animating = false;
    }

    private void CollectButtonOnClick()
    {
        if(!HasLoyaltyReward()) 
        {
            HideCollectButton();
            return;
        }

        StartCoroutine(CollectRewardCor());
    }

    private IEnumerator CollectRewardCor()
    {
        TuningData tuning = TuningDataManager._data;
        double loyaltyStarsAward = tuning.GetLoyaltyStarsAmount();
        Brain.instance._credits.AddCredits(loyaltyStarsAward);
        // The stars are deducted before SaveData so the saved count reflects this collection;
        // Setup runs only after the reward dialog finishes.
        LoyaltyRewardCollected();
        DataPersister.instance.SaveData();

        TrackingEvent e = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.coin_store);
        e.sub1 = TrackingEventSub1.loyalty_stamps;
        e.coin_source = (ulong)loyaltyStarsAward;
        e.cnt = 1;
        e.success = true;
        TrackingEngine.UploadEvent(e, true);

        yield return UiManager.instance.ShowRewardDialog("Loyalty Reward", loyaltyStarsAward, true);
        Setup();
	}

    public bool HasLoyaltyReward()
    {
        PersistedData pd = DataPersister.instance._data;
        TuningData tuning = TuningDataManager._data;
        return pd.loyaltyStars >= tuning._ls;
    }

    public bool LoyaltyRewardCollected()
    {
        if (!HasLoyaltyReward()) { return false; }

        PersistedData pd = DataPersister.instance._data;
        TuningData tuning = TuningDataManager._data;
        // Only one threshold is removed, so surplus stars carry over: 7 stars with _ls 5 leaves 2.
        pd.loyaltyStars -= tuning._ls;
        return true;
    }

    private void ShowCollectButton()
    {
        FCUtils.SafeSetStatus(_collectButton, true);
        // Scale is reset first so repeated calls don't compound; the two yoyo loops grow the
        // button to 1.1 and bring it back.
        _collectButton.transform.localScale = Vector3.one;
        _collectButton.transform.DOScale(1.1f, .2f).SetLoops(2, LoopType.Yoyo);
    }

    private void HideCollectButton()
    {
        FCUtils.SafeSetStatus(_collectButton, false);
    }
}
