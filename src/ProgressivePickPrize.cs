/*
 * Shows one picked prize by activating the matching entry among several serialized prize views and
 * setting its art, amount text and multiplier. Show runs only once per component, and the later
 * animation calls act on the entry it chose, so Show must run first. AnimateAmount flies the
 * amount text to a bank position and AnimateSkull flies the prize to a life position. Spine-based
 * entries wait for a MoveToTheFinalPlace animation event before moving.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Holoville.HOTween;
using Spine.Unity;
using UnityEngine;

public class ProgressivePickPrize : MonoBehaviour
{
    [Serializable]
    public class PrizeEntry
    {
        public ProgressivePick.PrizeType _type;
        public string _tag;
        public Transform _prizeT;
        public SpriteRenderer _prizeSprite;
        public SkeletonAnimation _spineAnim;
        public SpriteRenderer[] _randomViews;
        public TextBoxProxy _amount;
        public TextBoxProxy _multiplier;
        public bool _useAnimateT;
        public Transform _animateT;
        public MultiplierArtEntry[] _multipliers;
        public bool _hideAfterDelay;
        public bool _showGreyedAfterDelay;
        public bool _playShowAnimation = true;
        public Transform _pickFxPrefab;
        public Transform _pickLandVfx;
        public FCSoundClip _pickLandSound;
        public SpriteRenderer _extraTournamentSwap;
    }

    [Serializable]
    public class MultiplierArtEntry
    {
        public GameObject _art;
        public int _value = 1;
    }

    /// <summary>
    /// When set, this handler replaces the default scale-in animation and receives the grayed flag.
    /// </summary>
    public Action<ProgressivePickPrize, Transform, bool> OnStartAnimate;

    public TextBoxProxy _amount;
    public TextBoxProxy _multiplier;
    public bool _animateAmount;
    public bool _animateSkullToPosition = true;
    public List<PrizeEntry> _prizes = new List<PrizeEntry>();

    /// <summary>
    /// The last entry that matched in Show; null until then, or if nothing matched.
    /// </summary>
    public PrizeEntry _visiblePrize { get; private set; }

    private readonly Color GRAYED_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);

    /// <summary>
    /// Amount text kept so UpdateText can write it again later.
    /// </summary>
    private string _winAmount;
    private bool _shown;

    public void Show(ProgressivePick.PickChestPrize prize, bool grayed = false)
    {
        // Matches entries by prize type and shows the pre-formatted amount text.
        Show(prize._formattedText, prize._multiplier, grayed, p => p._type == prize._type);
    }

    public void Show(string winAmount, int multiplier, bool grayed, Predicate<PrizeEntry> showCondition)
    {
        if (_shown)
            return;

        _shown = true;
        // Every entry is toggled: matches are activated and set up, and others are hidden. With
        // several matches, the last one becomes _visiblePrize.
        foreach (PrizeEntry entry in _prizes)
        {
            if (showCondition(entry))
            {
                _visiblePrize = entry;
                entry._prizeT.gameObject.SetActive(true);
                SetPrizeView(entry, winAmount, multiplier, grayed);
            }
            else
            {
                entry._prizeT.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateText()
    {
        UpdateText(_winAmount);
    }

    /// <summary>
    /// Writes to whichever text box SetPrizeView bound, and does nothing when the entry had none.
    /// </summary>
    public void UpdateText(string amount)
    {
        if (_amount != null)
            _amount.text = amount;
    }

    public void AnimateAmount(Vector3 bankPosition)
    {
        if (!_shown)
            return;

        if (!_animateAmount)
            return;

        if (_visiblePrize == null || _visiblePrize._amount == null)
            return;

        // The text ends 50 units right of the bank position, moving over 1.1 s after a 1 s delay,
        // and is then hidden.
        Vector3 endPosOffset = new Vector3(50, 0, 0);

        HOTween.To(_visiblePrize._amount.transform, 1.1f, new TweenParms().Prop("position", bankPosition + endPosOffset)
            .Ease(EaseType.EaseOutBack).Delay(1f).OnComplete(() => _visiblePrize._amount.gameObject.SetActive(false)));
    }

    public void AnimateSkull(Vector3 livePosition)
    {
        if (!_shown)
            return;

        if (!_animateSkullToPosition)
            return;

        if (_visiblePrize == null || _visiblePrize._prizeT == null)
            return;

        // Each call adds another event handler. The move happens when the Spine animation fires
        // MoveToTheFinalPlace.
        if (_visiblePrize._spineAnim != null)
        {
            _visiblePrize._spineAnim.state.Event += (animationState, index, e) =>
            {
                if (e.Data.name == "MoveToTheFinalPlace")
                {
                    _visiblePrize._spineAnim.transform.DOMove(livePosition, 0.25f);
                }
            };
        }
        else
        {
            Transform animT = _visiblePrize._prizeT;
            // Non-Spine entries tween _animateT when it is enabled and assigned, otherwise the
            // prize transform, and hide it on arrival.
            if (_visiblePrize._useAnimateT && _visiblePrize._animateT != null)
            {
                animT = _visiblePrize._animateT;
            }

            HOTween.To(animT, 0.5f, new TweenParms().Prop("position", livePosition)
                .Ease(EaseType.EaseOutCubic).Delay(1f).OnComplete(() => animT.gameObject.SetActive(false)));
        }
    }

    /// <summary>
    /// Unlike the other animations there is no shown check, so Show must set _visiblePrize first.
    /// Only Spine entries animate. On the event they move to the step, then switch on that step's
    /// effect, spawn the landing effect and play the landing sound if it is valid. They also fade
    /// out when the jackpot starts.
    /// </summary>
    public void AnimateStep(Vector3 stepPos, ProgressivePickGame game, int stepIndex)
    {
        if (_visiblePrize._spineAnim != null)
        {
            _visiblePrize._spineAnim.state.Event += (animationState, index, e) =>
            {
                if (e.Data.name == "MoveToTheFinalPlace")
                {
                    _visiblePrize._spineAnim.transform.DOMove(stepPos, 0.25f)
                        .OnComplete(() =>
                        {
                            game._stepVfx._stepVfx[stepIndex].SetActive(true);
                            FCUtils.InstantiateAsChild(_visiblePrize._pickLandVfx, _visiblePrize._spineAnim.transform);
                            if (FCSoundClip.IsValid(_visiblePrize._pickLandSound))
                            {
                                AudioPlayer.instance.PlaySoundEffect(_visiblePrize._pickLandSound);
                            }
                        });
                }
            };

            game.OnJackpotStart += () => HideSpineAnimation(_visiblePrize);
        }
    }

    void PlayStartShowAnimation(Transform prizeT)
    {
        // From tweens from zero to the current scale, so the prize grows in.
        HOTween.From(prizeT, 0.5f, new TweenParms().Prop("localScale", Vector3.zero));
    }

    void PlayHideAnimation(Transform prizeT, float delay)
    {
        HOTween.To(prizeT, 0.5f, new TweenParms().Prop("localScale", Vector3.zero)
            .Delay(delay).OnComplete(() => prizeT.gameObject.SetActive(false)));
    }

    void PlayPickFx(PrizeEntry p)
    {
        if (p._pickFxPrefab != null)
        {
            FCUtils.InstantiateAsChild(p._pickFxPrefab, transform);
        }
    }

    private void HideSpineAnimation(PrizeEntry p)
    {
        // Fades the skeleton's alpha to 0 over one second.
        if (p._spineAnim != null)
            DOTween.To(() => p._spineAnim.skeleton.A,
                x => p._spineAnim.skeleton.A = x, 0, 1);
    }

    void SetPrizeView(PrizeEntry p, string winAmount, int multiplier, bool grayed)
    {
        p._prizeT.gameObject.SetActive(true);

        SpriteRenderer activePrizeSprite = p._prizeSprite;
        // One random view is picked with an int Range whose upper bound is excluded, so 3 views
        // give an index from 0 to 2. It becomes the sprite that graying acts on.
        if (p._randomViews.Length > 0)
        {
            int randomView = UnityEngine.Random.Range(0, p._randomViews.Length);
            for (int i = 0; i < p._randomViews.Length; i++)
            {
                SpriteRenderer tempViewSprite = p._randomViews[i];
                if (randomView == i)
                {
                    tempViewSprite.gameObject.SetActive(true);
                    activePrizeSprite = tempViewSprite;
                }
                else
                {
                    tempViewSprite.gameObject.SetActive(false);
                }
            }
        }
        if (OnStartAnimate != null)
            OnStartAnimate(this, p._prizeT, grayed);
        else if (p._playShowAnimation)
            PlayStartShowAnimation(p._prizeT);

        // Grayed prizes get the half-gray tint on their sprite and multiplier text, lose their
        // Spine animation and get no pick effect.
        if (grayed)
        {
            if (activePrizeSprite != null)
            {
                activePrizeSprite.gameObject.SetActive(true);
                activePrizeSprite.color = GRAYED_COLOR;
            }

            if (p._multiplier != null)
                p._multiplier.color = GRAYED_COLOR;

            if (p._spineAnim != null)
                p._spineAnim.gameObject.SetActive(false);
        }
        else
        {
            if (p._hideAfterDelay)
            {
                PlayHideAnimation(p._prizeT, 1);
            }

            // Turns the sprite gray half a second after it is shown.
            if (p._showGreyedAfterDelay)
            {
                HelperMethods.CallAfterDelay(() =>
                {
                    activePrizeSprite.color = GRAYED_COLOR;
                    activePrizeSprite.gameObject.SetActive(true);
                }, 0.5f);
            }

            PlayPickFx(p);
        }

        _winAmount = winAmount;
        // _amount is rebound to this entry's text box, or cleared, so UpdateText writes to the
        // right place.
        if (p._amount != null)
        {
            _amount = p._amount;
            UpdateText();
        }
        else
        {
            _amount = null;
        }

        SetMultiplier(p, multiplier);
    }

    /// <summary>
    /// The multiplier text is written only when the entry has one and the multiplier is not 1, so 3
    /// gives x3. Otherwise _multiplier is set to null.
    /// </summary>
    void SetMultiplier(PrizeEntry p, int multiplier)
    {
        if (p._multiplier != null && multiplier != 1)
        {
            p._multiplier.text = "x" + multiplier.ToString("N0");
            _multiplier = p._multiplier;
        }
        else
        {
            _multiplier = null;
        }

        // Handle multiplier art
        for (int i = 0; i < p._multipliers.Length; i++)
        {
            // Only the first art whose value equals the multiplier is activated. Its sprite is
            // passed to the game when a game instance exists. The default value of 1 lets art
            // match unmultiplied prizes.
            if (p._multipliers[i]._value == multiplier)
            {
                p._multipliers[i]._art.SetActive(true);
                SpriteRenderer sr = p._multipliers[i]._art.GetComponent<SpriteRenderer>();
                if (sr != null && ProgressivePickGame.instance != null)
                {
                    ProgressivePickGame.instance.SetCurrentMultiplierView(sr.sprite);
                }
                break;
            }
        }
    }
}
