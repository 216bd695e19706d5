/*
 * Switches the lobby buy button between a normal and a sale version as promos change, and
 * sometimes plays an attention animation after a spin that paid nothing. Element 0 of
 * _buyButtonAnimations is the idle one. The rest start hidden, and when any of them finishes, the
 * Complete handler shows element 0 alone again. Awake subscribes to promo checks and, only if
 * animations are assigned, waits for SlotMachine.instance before hooking payouts.
 */
using Spine;
using UnityEngine;
using Spine.Unity;
using System.Collections;
using DG.Tweening;

public class LobbyBuyButtonController : MonoBehaviour
{
    public GameObject _normalBuyButtonParent;
    public BuyCreditsSaleButton _saleBuyButtonParent;

    [HideInInspector]
    public GameObject _currentBuyButton;
    public System.Action<GameObject> _onBuyButtonUpdated;

    public SkeletonAnimation[] _buyButtonAnimations;

    private bool _buyButtonAnimationIsPlaying;
    private float _buyButtonAnimationLastPlayTime;
    public float _animDelay;

    private int _animIndex;

    void Awake()
    {
        _currentBuyButton = _normalBuyButtonParent;
        PromoManager._onCheckedForActivePromos += OnCheckedForActivePromos;

        if (_buyButtonAnimations != null && _buyButtonAnimations.Length > 0)
        {
            InitBuyButtonAnimations();
            StartCoroutine(WaitForSlotMachineCor());
        }
    }

    /// <summary>
    /// Polls once a frame until the machine exists; yielding 1 waits a frame, like yielding null.
    /// </summary>
    IEnumerator WaitForSlotMachineCor()
    {
        while (SlotMachine.instance == null)
        {
            yield return 1;
        }

        SlotMachine.instance.OnPayout += OnMachinePayout;
    }

    /// <summary>
    /// _currentBuyButton is set to whichever parent this activates; the promo handler and the
    /// animation code compare against it.
    /// </summary>
    void ToggleSale(bool sale)
    {
        if (sale)
        {
            _saleBuyButtonParent.gameObject.SetActive(true);
            _normalBuyButtonParent.SetActive(false);

            _currentBuyButton = _saleBuyButtonParent.gameObject;
        }
        else
        {
            _saleBuyButtonParent.gameObject.SetActive(false);
            _normalBuyButtonParent.SetActive(true);

            _currentBuyButton = _normalBuyButtonParent;
        }
    }

    /// <summary>
    /// Listeners hear only of changes. A non-default coin store promo always counts as one and
    /// refreshes the sale info, while clearing the sale counts only if the sale button was showing.
    /// </summary>
    private void OnCheckedForActivePromos(System.Collections.Generic.List<PromoInfo> activePromos)
    {
        PromoInfo coinstorePromo = PromoManager.GetCoinStorePromo();
        bool changed = false;

        if (coinstorePromo != null && coinstorePromo._saleType != PromoInfo.SaleType.Default)
        {
            TurnOnSaleButton(coinstorePromo);
            changed = true;
        }
        else
        {
            // if SaleButton is applied, turn it off
            if (_currentBuyButton == _saleBuyButtonParent.gameObject)
            {
                ToggleSale(false);
                changed = true;
            }
        }

        if (changed && _onBuyButtonUpdated != null)
        {
            _onBuyButtonUpdated(_currentBuyButton);
        }
    }

    void TurnOnSaleButton(PromoInfo promoInfo)
    {
        ToggleSale(true);
        _saleBuyButtonParent.SetSaleInfo(promoInfo);
    }

    void InitBuyButtonAnimations()
    {
        int count = _buyButtonAnimations.Length;
        if (count > 0)
        {
            // Starts at 1 so the idle animation stays visible. Animations not yet rendered get the
            // same setup when OnRendered fires.
            for (int i = 1; i < count; i++)
            {
                SkeletonAnimation anim = _buyButtonAnimations[i];

                if (anim.rendered)
                {
                    anim.gameObject.SetActive(false);
                    anim.state.Complete += StopButtonAnimation;
                }
                else
                {
                    anim.OnRendered += (skeletonRenderer =>
                    {
                        skeletonRenderer.gameObject.SetActive(false);
                        ((SkeletonAnimation)skeletonRenderer).state.Complete += StopButtonAnimation;
                    });
                }
            }
       }
    } // void InitBuyButtonAnimations()

    void OnMachinePayout()
    {
        SlotMachine _SlotMachine = SlotMachine.instance;
        SpinResultSummary summary = _SlotMachine._model._currentSpinResultSummary;
        if (Mathf.Approximately((float)summary._totalPayout, 0f)) // no-pay spin
        {
            // The number of current-size bets the balance covers; fewer bets left means a higher
            // chance. For example, 2000 credits at a 100 bet gives 20 and a 0.25 chance.
            double betCountToMax = (double)CreditBalance.instanceTotalCredits._actualCredits / (double)_SlotMachine._model.GetBetAmount(false);

            float animationChance = 0f;
            if (betCountToMax >= 100)
            {
                animationChance = 0.05f;
            }
            else if (betCountToMax >= 50)
            {
                animationChance = 0.1f;
            }
            else if (betCountToMax >= 10)
            {
                animationChance = 0.25f;
            }
            else
            {
                animationChance = 0.5f;
            }
            
            float randNum = UnityEngine.Random.value;

            // Also needs more than a second since the last played animation.
            if (randNum <= animationChance && Time.time - _buyButtonAnimationLastPlayTime > 1f)
            {
                StartNextAnimation();
            }
        }
    } // void OnMachinePayout()

    void StartNextAnimation()
    {
        StartCoroutine(StartNextAnimationCor());
    }

    /// <summary>
    /// Waits a second, then on the normal button shows a random non-idle animation and hides the
    /// idle one; Range excludes its upper bound. On the sale button it shakes the button
    /// horizontally instead and leaves the playing flag unset.
    /// </summary>
    IEnumerator StartNextAnimationCor()
    {
        if (!_buyButtonAnimationIsPlaying)
        {
            yield return new WaitForSeconds(1f);

            if (_currentBuyButton == _normalBuyButtonParent)
            {
                _animIndex = UnityEngine.Random.Range(1, _buyButtonAnimations.Length);
                _buyButtonAnimations[_animIndex].gameObject.SetActive(true);
                _buyButtonAnimations[0].gameObject.SetActive(false);

                _buyButtonAnimationIsPlaying = true;
                _buyButtonAnimationLastPlayTime = Time.time;
            }
            else
            {
                _currentBuyButton.transform.DOShakePosition(1f, new Vector3(50, 0, 0));
            }
        }
    }

    /// <summary>
    /// Shows only element 0 again and clears the flag so a later losing spin can start another
    /// animation.
    /// </summary>
    void StopButtonAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        for (int i = 0, count = _buyButtonAnimations.Length; i < count; ++i)
        {
            _buyButtonAnimations[i].gameObject.SetActive(i == 0 ? true : false);
        }

        _buyButtonAnimationIsPlaying = false;
    } // void StopButtonAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
}
