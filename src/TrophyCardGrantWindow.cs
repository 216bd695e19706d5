/*
 * Plays a reward popup that reveals the cards from the last card grant one at a time, then walks
 * through any completed trophies, then an optional season-complete showcase, before the window may
 * close. OnBeforeShow builds hidden card instances from CardManagerModel.LastCardGrant, and
 * OnAfterShow starts ShowCardAnimation, which plays a card-pack, star-chest or plain intro and
 * then lays the cards out in a row. Taps arrive through ScreenClicked: while _animating is true
 * they only set _gotClick, which the coroutines read to end waits or skip tweens, and once it is
 * false they call ContinueButton. ContinueButton steps through LastTrophiesCompleted, then the
 * season panel, then hides. CanHide refuses to close until _animating, _hasTrophiesToShow and
 * CardManagerModel._justCompletedSeason are all false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TrophyCardGrantWindow : WindowV2
{
    /// <summary>
    /// Id put on the card move and root shift tweens, so that DOTween.Kill(CARD_SHOW_ID, true) can
    /// jump them all to their end values at once when the player taps.
    /// </summary>
    private const string CARD_SHOW_ID = "cards";
    
    [Header("Prefabs")]
    public Transform _bgVfx;
    public CollectableCardPrefab _cardPrefab;
    public ParticleSystem _explodeVfx;

    [Header("UI")]
    public Transform _bgVfxRoot;

    public Transform _congratsRoot;
    public GameObject _congratsText;
    public CanvasGroup _congratsCanvasGroup;

    [Header("Card Panel")]
    public GameObject _cardPanel;

    public RectTransform _cardsRoot;
    public TextBoxProxy _cardGetText;
    public CanvasGroup _buttonsCanvasGroup;
    public GameObject _cardShowCaseButton;
    public Image _cardPack;
    public GameObject _tapText;
    public TextBoxProxy _howToWinText;
    public Transform _starChestRoot;
    public GameObject _screenButton;
    public GameObject _continueText;
    public CanvasGroup _progressBarCanvasGroup;
    public ProgressBarControl _progressBar;
    public TextBoxProxy _progressBarText;
    public CreditBalance _starChestCoins;
    public CanvasGroup _starChestCoinsCanvasGroup;

    [Header("Card Animation Config")]
    public float _congratsTextAnim;
    public float _congratsTextHold;
    public float _cardSpacingX;
    public float _cardWidth;
    public float _cardShowTime;
    public float _vfxDelay;
    public float _cardHoldTime;
    public float _cardShiftTime;
    public float _chestCardYOffset;
    
    [Header("Trophy Panel")]
    public GameObject _trophyPanel;
    public Transform _trophyRoot;
    public TextBoxProxy _trophyName;
    public CreditBalance _prizeAmount;
    public GameObject _trophyShowCaseButton;
    public Animator _trophyAnimator;
    public float _creditsAnimTime;
    public FollowPosition _follower;
    public Image _completeBackground;
    
    [Header("Season Complete Panel")]
    public GameObject _seasonPanel;
    public Transform _trophiesRoot;
    public CreditBalance _megaPrizeAmount;
    public GameObject _completeText;
    public Image _logoImage;
    public Image _checkmarkImage;
    public CanvasGroup _prizeRoot;
    public CanvasGroup _buttons;
    public GameObject _confettiVfx;
    public Image _lowerBackground;
    
    [Header("Season Complete Animation Config")]
    public float _logoShowTime;
    public float _logoHoldTime;
    public float _checkMarkShowTime;
    public float _checkMarkHoldTime;
    public float _trophySpacing;
    public float _firstTrophyShowTime;
    public float _trophyShiftTime;
    public float _trophyHoldTime;
    public float _lastTrophyHideTime;
    public float _prizeShowTime;
    public float _countUpTime;
    
    [Header("Text Strings")]
    public string[] _cardGetTexts;
    public string _spinCardText;
    public string _levelUpCardGet;
    public string _specialCardGet;
    public string _starChestGet;

    [Header("Sounds")]
    public FCSoundClip _cardRevealSound;
    public FCSoundClip _trophyGetSound;
    public FCSoundClip _countUpSound;
    
    /// <summary>
    /// When true, ShowCardAnimation first shows a card pack that waits for a tap, and OnAfterShow
    /// loads the extra sprites for it.
    /// </summary>
    [HideInInspector] public bool _useCardPackButton;
    /// <summary>
    /// Chooses the intro branch in ShowCardAnimation, whether cards fly out from the chest, and
    /// which how-to-win text is shown at the end.
    /// </summary>
    [HideInInspector] public TrophyCardGrantWindow.GrantType _type = TrophyCardGrantWindow.GrantType.SpinCards;
    /// <summary>
    /// Counted up in the star chest branch only when the season is complete and the amount is above
    /// zero.
    /// </summary>
    [HideInInspector] public double _coinAmount;
    /// <summary>
    /// Passed to ShowCollectableCardWindow; ForceShow opens that window before this one hides
    /// instead of after.
    /// </summary>
    [HideInInspector] public BusyBehaviour _busyBehaviour;

    /// <summary>
    /// Index into CardManagerModel.LastTrophiesCompleted of the next trophy ContinueButton will
    /// show.
    /// </summary>
    private int _rewardedTrophyIndex;
    /// <summary>
    /// Set in OnBeforeShow when trophies were completed and cleared once the last one is shown;
    /// while set, CanHide returns false.
    /// </summary>
    private bool _hasTrophiesToShow;
    /// <summary>
    /// Trophy prefab loaded from Resources on first use and reused by both the trophy panel and the
    /// season panel.
    /// </summary>
    private Transform _loadedTrophyPrefab;
    private TrophyCardsExtraSprites _extraSprites;
    /// <summary>
    /// One trophy instance, reused and re-set by ShowTrophyGet for every completed trophy.
    /// </summary>
    private TrophyPrefab _instantiatedTrophy;
    /// <summary>
    /// Reward of the trophy currently shown, which DoPrizeAmountCountUp counts up on _prizeAmount.
    /// </summary>
    private double _currentTrophyReward;
    
    private List<CollectableCardPrefab> _cardsToShow;
    /// <summary>
    /// Number of season trophies; ShowSeasonCompleteCor shifts the row once for each trophy after
    /// the first.
    /// </summary>
    private int _totalTrophies;
    /// <summary>
    /// World x of the first card's centre when it sits against the left edge of _cardsRoot.
    /// </summary>
    private float _cardAreaLeftSide;
    /// <summary>
    /// True while a sequence plays; ScreenClicked forwards taps to ContinueButton only when it is
    /// false.
    /// </summary>
    private bool _animating;
    /// <summary>
    /// Set by ScreenClicked and reset by the coroutine, so one tap ends one wait or skips one card.
    /// </summary>
    private bool _gotClick;
    
    public enum GrantType
    {
        SpinCards,
        LevelUp,
        Event,
        StarChest,
        DailyCardQuest,
    }
    
    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        // Set before anything else so the window cannot hide until ShowCardAnimation finishes.
        _animating = true;

        Transform bgVfx = FCUtils.InstantiateAsChild(_bgVfx, _bgVfxRoot, false);
        // Order 101 keeps this background effect below the explode effects, which use 102.
        UITools.SetOrderInLayer(101, bgVfx.gameObject);
        
        _cardPanel.gameObject.SetActive(true);
        List<CollectableCard> lastCardGrant = CardManagerModel.LastCardGrant;

        if (lastCardGrant != null && lastCardGrant.Count > 0)
        {
            _cardsToShow = new List<CollectableCardPrefab>();
            
            for (int i = 0; i < lastCardGrant.Count; i++)
            {
                // Each card starts at alpha 0 and is revealed by ShowCardAnimation; it is marked
                // new when CardManagerModel.NewCards holds its _number parsed as an int, and
                // int.Parse throws if _number is not numeric.
                Transform cardTransform = FCUtils.InstantiateAsChild(_cardPrefab.transform, _cardsRoot, true);
                CollectableCardPrefab card = cardTransform.GetComponent<CollectableCardPrefab>();
                card.Set(lastCardGrant[i],0,true,CardManagerModel.NewCards.Contains(int.Parse(lastCardGrant[i]._number)));
                card._canvasGroup.alpha = 0;
                _cardsToShow.Add(card);
            }

            // The window keeps its own instances in _cardsToShow, so the model's last grant can be
            // cleared here.
            CardManagerModel.ClearLastCardGrant();
        }

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1 gives
        // the left edge; with a left edge at -400 and _cardWidth 200, _cardAreaLeftSide is -300.
        Vector3[] rectCorners = new Vector3[4];
        _cardsRoot.GetWorldCorners(rectCorners);
        _cardAreaLeftSide = rectCorners[1].x + _cardWidth/2;
        // Hidden at once (duration 0) so ShowCardAnimation can fade it in later.
        _cardGetText.FadeColor(0,0);

        _buttonsCanvasGroup.alpha = 0;
        _buttonsCanvasGroup.gameObject.SetActive(false);
        _congratsRoot.localScale = Vector3.zero;

        if (CardManagerModel.LastTrophiesCompleted != null && CardManagerModel.LastTrophiesCompleted.Count > 0)
        {
            _hasTrophiesToShow = true;
            // The showcase button is hidden here because ContinueButton will move on to the trophy
            // panel.
            _cardShowCaseButton.SetActive(false);
        }
    }

    protected override void OnAfterShow()
    {
        if (_useCardPackButton)
        {
            // ShowTrophyGet and ShowSeasonComplete reuse _extraSprites when it is already loaded
            // here.
            GameObject sprites = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = sprites.GetComponent<TrophyCardsExtraSprites>();
            _cardPack.sprite = _extraSprites._cardPackSprite;
            
        }
        StartCoroutine(ShowCardAnimation());
    }

    private IEnumerator ShowCardAnimation()
    {
        // Grows the congrats root from the zero scale set in OnBeforeShow.
        yield return _congratsRoot.DOScale(1, _congratsTextAnim).SetEase(Ease.InCirc).WaitForCompletion();

        if (_useCardPackButton)
        {
            // The full-screen button feeds taps to ScreenClicked; _animating is still true, so
            // they only set _gotClick.
            _screenButton.SetActive(true);
            _cardGetText.text = "You received a card pack!";
            _cardGetText.FadeColor(1,0.2f);
            _cardPack.gameObject.SetActive(true);
            
            Transform vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _cardsRoot, true);
            UITools.SetOrderInLayer(102,vfx.gameObject);
            // From() makes the pack grow from scale 0 to its current scale.
            yield return _cardPack.transform.DOScale(0, _congratsTextAnim).SetEase(Ease.InCirc).From().WaitForCompletion();
            _tapText.SetActive(true);
            // Cleared before the wait so a tap made during the pop-in does not count as opening
            // the pack.
            _gotClick = false;

            while (!_gotClick)
            {
                yield return null;
            }
            
            _cardPack.DOFade(0, 0.2f).OnComplete(() => {_cardPack.gameObject.SetActive(false);});
            _cardGetText.FadeColor(0,0.2f);
            _tapText.SetActive(false);
            // Cleared again so the tap that opened the pack does not also skip the first card.
            _gotClick = false;
        }
        else if (_type == TrophyCardGrantWindow.GrantType.StarChest)
        {
            _screenButton.SetActive(true);
            _progressBar.SetValue(1, true);
            // The bar is full and the label reads the needed star count over itself, for example
            // 20/20.
            _progressBarText.text = "<sprite=0>" + CardManagerModel.LastStarChestStarsNeeded + "/" + CardManagerModel.LastStarChestStarsNeeded;
            _cardGetText.text = "You have enough stars\nto open the chest!";
            _cardGetText.FadeColor(1,0.2f);

            _starChestRoot.gameObject.SetActive(true);
            GameObject chestPrefab = Resources.Load(GameSettings.instance._footprint.starChestPrefab) as GameObject;
            Transform chestT = FCUtils.InstantiateAsChild(chestPrefab.transform, _starChestRoot,false); 
            Transform vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _starChestRoot, true);
            UITools.SetOrderInLayer(102,vfx.gameObject);

            StarChestPrefab chest = chestT.GetComponent<StarChestPrefab>();
            // Waits for the chest's own show animation before accepting a tap.
            yield return new WaitForSeconds(chest._showAnimTime);
            
            _tapText.SetActive(true);
            _gotClick = false;
            while (!_gotClick)
            {
                yield return null;
            }
            chest.OpenChest();
            _cardGetText.FadeColor(0,chest._openDelay);
            _tapText.SetActive(false);
            _progressBarCanvasGroup.DOFade(0, chest._openDelay);

            // With season complete and coins to give, the chest pays out coins and the coroutine
            // ends here without laying out cards; clearing _animating makes the next tap go to
            // ContinueButton.
            if (CardManagerModel.IsSeasonComplete && _coinAmount > 0)
            {
                _starChestCoinsCanvasGroup.gameObject.SetActive(true);
                _congratsCanvasGroup.DOFade(0, chest._openDelay);
                yield return _starChestCoinsCanvasGroup.DOFade(0, chest._openDelay).From().WaitForCompletion();
                
                _starChestCoins.AddCredits(_coinAmount,false,false,CreditBalanceModel.Giver.SlotMachineWin,String.Empty,0,_countUpTime);
                AudioPlayer.instance.PlaySoundEffect(_countUpSound);
                yield return new WaitForSeconds(_countUpTime);
                _continueText.SetActive(true);
                _animating = false;
                yield break;
            }
            
            // Otherwise the congrats fades out as the chest opens and the cards follow.
            yield return _congratsCanvasGroup.DOFade(0, chest._openDelay).WaitForCompletion();
            _gotClick = false;
        }
        else
        {
            // Holds the congrats text for up to _congratsTextHold, and a tap cuts it short;
            // _gotClick is left set, so the first card is then revealed in skip mode.
            float endTime = Time.time + _congratsTextHold;
            while (Time.time < endTime)
            {
                if(_gotClick) break;
                yield return null;
            }
        }
        
        // Show card flying off the chest or in from right side, to the left if it goes over the lmit, everyone else shifts
        // Repeat as more cards come in, as the last card it pushes right edge + width of first cardss
        float newCardX = _cardsRoot.position.x;
        float currentSpacing = _cardSpacingX;
        Transform firstCard = _cardsToShow[0]._t;
        for (int i = 0; i < _cardsToShow.Count; i++)
        {
            // Star chest cards sit lower by _chestCardYOffset and start at the chest, then move to
            // their slot; other cards are placed straight in their slot.
            float offset = _type == TrophyCardGrantWindow.GrantType.StarChest ? _chestCardYOffset : 0;
            Vector3 finalPosition = new Vector3(newCardX, _cardsToShow[i]._t.position.y + offset);
            _cardsToShow[i]._t.position = _type == TrophyCardGrantWindow.GrantType.StarChest
                ? _starChestRoot.position
                : finalPosition;
            _cardsToShow[i]._animator.enabled = true;
            _cardsToShow[i]._canvasGroup.alpha = 1;
            
            if (_type == TrophyCardGrantWindow.GrantType.StarChest)
            {
                // When a tap is already pending, the card snaps to its slot instead of flying.
                if (!_gotClick)
                {
                    _cardsToShow[i]._t.DOMove(finalPosition, _cardShowTime).SetId(CARD_SHOW_ID);   
                }
                else
                {
                    _cardsToShow[i]._t.position = finalPosition;   
                }
            }

            // Each card gets _cardShowTime plus _cardHoldTime. After _vfxDelay the explode effect
            // (not for the chest) and the reveal sound play once, and a tap ends the wait early.
            float startTime = Time.time;
            Transform vfx = null;
            bool playedVfxAndSound = false;
            
            while (Time.time < startTime + _cardShowTime + _cardHoldTime)
            {
                if (_gotClick)
                {
                    // Passing true completes the killed tweens, so cards land in their final
                    // positions.
                    DOTween.Kill(CARD_SHOW_ID,true);
                    _cardsToShow[i]._animator.SetTrigger("Skip");

                    if (vfx != null)
                    {
                        Destroy(vfx.gameObject);
                    }

                    // The reveal sound plays on skip only if it has not played yet, so each card
                    // makes it exactly once.
                    if (!playedVfxAndSound)
                    {
                        AudioPlayer.instance.PlaySoundEffect(_cardRevealSound);
                    }
                    break;
                }
                
                if (Time.time > startTime + _vfxDelay && !playedVfxAndSound)
                {
                    if (_type != TrophyCardGrantWindow.GrantType.StarChest)
                    {
                        vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _cardsRoot, true);
                        vfx.localPosition = _cardsToShow[i]._t.localPosition;
                        UITools.SetOrderInLayer(102,vfx.gameObject);   
                    }
                    AudioPlayer.instance.PlaySoundEffect(_cardRevealSound);
                    playedVfxAndSound = true;
                }

                yield return null;
            }
            
            // After every card except the last, the row makes room for the next card.
            if (i != _cardsToShow.Count - 1)
            {
                // While the first card is at least half a spacing from the left edge, the whole
                // root slides left by half a spacing; with spacing 200, each new card adds 200 on
                // the right, and sliding 100 left keeps the row centred.
                float leftSideDiff = Mathf.Abs(_cardAreaLeftSide - firstCard.position.x);
                if (leftSideDiff >= _cardSpacingX / 2)
                {
                    if (_gotClick)
                    {
                        _cardsRoot.position = new Vector3(_cardsRoot.position.x - _cardSpacingX / 2, _cardsRoot.position.y, _cardsRoot.position.z);
                    }
                    else
                    {
                        _cardsRoot.DOMoveX(_cardsRoot.position.x - _cardSpacingX / 2, _cardShiftTime).SetId(CARD_SHOW_ID);   
                    }
                }
                else
                {
                    // Once the row reaches the left edge, the first card is pinned there and the
                    // others are squeezed to the narrower spacing from CalculateCardSpacing.
                    if (leftSideDiff != 0)
                    {
                        firstCard.DOMoveX(_cardAreaLeftSide,_cardShiftTime);
                    }

                    currentSpacing = CalculateCardSpacing(i);
                    for (int j = 1; j<=i; j++)
                    {
                        // First card already stayed to the left
                        if (_cardsToShow[j]._t.position.x < _cardAreaLeftSide) continue;
                        if (_gotClick)
                        {
                            _cardsToShow[j]._t.position = new Vector3(_cardAreaLeftSide + currentSpacing * j, _cardsToShow[j]._t.position.y, _cardsToShow[j]._t.position.z);
                        }
                        else
                        {
                            _cardsToShow[j]._t.DOMoveX(_cardAreaLeftSide + currentSpacing * j, _cardShiftTime).SetId(CARD_SHOW_ID);   
                        }
                    }
                }

                // Waits for the shift to finish; a tap completes all the tagged tweens at once.
                float endTime = Time.time + _cardShiftTime;
                while (Time.time < endTime)
                {
                    if (_gotClick)
                    {
                        DG.Tweening.DOTween.Kill(CARD_SHOW_ID,true);
                        break;
                    }
                    
                    yield return null;
                }
                
                // The next card goes one spacing to the right of the card just shown, read after
                // its move has ended.
                newCardX = _cardsToShow[i]._t.position.x + currentSpacing;
                // Cleared for each card so a single tap skips only the current card.
                _gotClick = false;
            }
        }

        if (_type == TrophyCardGrantWindow.GrantType.StarChest)
        {
            // The star chest flow ends with the continue text; the next tap reaches ContinueButton
            // through ScreenClicked.
            _continueText.SetActive(true);   
            _animating = false;
        }
        else
        {
            _buttonsCanvasGroup.gameObject.SetActive(true);
            // Picks a random template and replaces %NUM% with the card count; when there is
            // exactly one card, every "cards" in the text becomes "card".
            _cardGetText.text = _cardGetTexts[UnityEngine.Random.Range(0, _cardGetTexts.Length)].Replace("%NUM%",_cardsToShow.Count.ToString());
            if (_cardsToShow.Count == 1)
            {
                _cardGetText.text = _cardGetText.text.Replace("cards","card");
            }
            
            // Doing this at the very end, to prevent blocking any input & seeing everyone shift left
            yield return _cardGetText.DOFade(1,0.2f).WaitForCompletion();

            // StarChest never reaches this switch, so the four cases cover every type that does.
            switch (_type)
            {
                case GrantType.SpinCards:
                    _howToWinText.text = _spinCardText;
                    break;
                case GrantType.LevelUp:
                    _howToWinText.text = _levelUpCardGet;
                    break;
                case GrantType.Event:
                    _howToWinText.text = _specialCardGet;
                    break;
                case GrantType.DailyCardQuest:
                    _howToWinText.text = DailyChallengeManager._dailyCardEventRewardText;
                    break;
            }
        
            // _animating is cleared only once the buttons are fully visible.
            _buttonsCanvasGroup.DOFade(1, 0.2f).OnComplete(() => { _animating = false; });   
        }
    }

    public void ScreenClicked()
    {
        // The flag is set even when not animating; ContinueButton ignores it.
        _gotClick = true;
        if (!_animating)
        {
            ContinueButton();   
        }
    }
    
    /// <summary>
    /// Spreads the free width over cardIndex+1 gaps, so that the card added next, at index
    /// cardIndex+1, ends flush with the right edge; with a width of 1000, _cardWidth 200 and index
    /// 3, the spacing is 200 and the next card's centre is 800 past _cardAreaLeftSide.
    /// </summary>
    private float CalculateCardSpacing(int cardIndex)
    {
        return (_cardsRoot.sizeDelta.x - _cardWidth) / (cardIndex + 1);
    }

    public void ShowCardWindow()
    {
        if (_busyBehaviour == BusyBehaviour.ForceShow)
        {
            UiManager.instance.ShowCollectableCardWindow(_busyBehaviour);
        }

        // With ForceShow the card window opens at once. Otherwise it opens after this
        // window has hidden. Any open GiftBoxWindow is hidden as well.
        AddOnHideCallback(v2 =>
        {
            if (_busyBehaviour != BusyBehaviour.ForceShow)
            {
                UiManager.instance.ShowCollectableCardWindow(_busyBehaviour);
            }

            if (GiftBoxWindow.instance != null)
            {
                GiftBoxWindow.instance.TryHide(false);
            }
        });
        
        TryHide(false);
    }

    protected override bool CanHide()
    {
        // All three must be clear: no sequence playing, no trophies left and no pending season
        // panel.
        return !_animating && !_hasTrophiesToShow && !CardManagerModel._justCompletedSeason;
    }

    public void ContinueButton()
    {
        // Fades the congrats back in, since the star chest branch may have faded it out.
        _congratsCanvasGroup.DOFade(1, 0.2f);
        ZENLANIX.Debug.Log("TrophyCardGrantWindow.ContinueButton: _hasTrophiesToShow=" + _hasTrophiesToShow);
        
        if (_hasTrophiesToShow)
        {
            _cardPanel.gameObject.SetActive(false);
            _trophyPanel.gameObject.SetActive(true);

            // Takes the next completed trophy; after the last one the flag clears, so the next
            // call goes on to the season panel or hides.
            Trophy nextReward = CardManagerModel.LastTrophiesCompleted[_rewardedTrophyIndex];
            _rewardedTrophyIndex++;
            if (_rewardedTrophyIndex >= CardManagerModel.LastTrophiesCompleted.Count)
            {
                _hasTrophiesToShow = false;
            }

            ShowTrophyGet(nextReward);
            // The trophy instance is reused, so from the second trophy on its animator is reset
            // before playing again.
            if (_rewardedTrophyIndex > 1)
            {
                _trophyAnimator.SetTrigger("Reset");
            }
            // Stays true until TrophyAnimationOver is called.
            _animating = true;
        }
        else if (CardManagerModel._justCompletedSeason)
        {
            _trophyPanel.SetActive(false);
            _follower.gameObject.SetActive(false);
            _seasonPanel.SetActive(true);
            ShowSeasonComplete();
        }
        else
        {
            TryHide(false);
        }
    }

    private void ShowTrophyGet(Trophy trophy)
    {
        AudioPlayer.instance.PlaySoundEffect(_trophyGetSound);
        // The trophy is created once and re-set for each later trophy.
        if (_instantiatedTrophy == null)
        {
            if (_loadedTrophyPrefab == null)
            {
                GameObject trophyPrefab = Resources.Load(GameSettings.instance._footprint.trophyCardTrophyPrefab) as GameObject;
                _loadedTrophyPrefab = trophyPrefab.transform;
            }
            
            Transform trophyT = FCUtils.InstantiateAsChild(_loadedTrophyPrefab, _trophyRoot, true);
            _instantiatedTrophy = trophyT.GetComponent<TrophyPrefab>();
        }
        
        _instantiatedTrophy.SetTrophy(trophy,true,CardManagerModel.GetTrophyProgress(trophy), 0,false,false);
        _instantiatedTrophy.PrepareCountRootAnimation(_follower);
        Transform vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _instantiatedTrophy.transform, true);
        UITools.SetOrderInLayer(102,vfx.gameObject);

        if (_extraSprites == null)
        {
            GameObject sprites = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = sprites.GetComponent<TrophyCardsExtraSprites>();
        }
        
        _completeBackground.sprite = _extraSprites._completeSpriteBackground;
        _trophyName.text = trophy._trophyName;
        _prizeAmount.Reset();

        _currentTrophyReward = trophy._completionReward;
        // The showcase button appears only on the last trophy, and only when no season panel
        // follows it.
        _trophyShowCaseButton.SetActive(!_hasTrophiesToShow && !CardManagerModel._justCompletedSeason);
        
        // The reward goes into the main balance at once with zero animation time; _prizeAmount,
        // reset above, counts up separately for display.
        Brain.instance._credits._view.AddCredits(trophy._completionReward,false,false,CreditBalanceModel.Giver.SlotMachineWin,String.Empty,0,0);
    }

    public void DoPrizeAmountCountUp()
    {
        AudioPlayer.instance.PlaySoundEffect(_countUpSound);
        // Counts the display up from its reset value by the current trophy's reward over
        // _creditsAnimTime.
        _prizeAmount.AddCredits(_currentTrophyReward,false,false,CreditBalanceModel.Giver.SlotMachineWin,String.Empty,0,_creditsAnimTime);
    }

    public void ShowTrophyAnimations()
    {
        _instantiatedTrophy.ShowCountRootAnimation();
    }

    public void TrophyAnimationOver()
    {
        // Clearing the flag lets the next tap reach ContinueButton and lets CanHide allow hiding.
        _animating = false;
    }

    private void ShowSeasonComplete()
    {
        var allTrophies = CardManagerModel.AllTrophies;
        List<int> trophiesInSeason = CardManagerModel.GetTrophiesForSeason();

        _totalTrophies = trophiesInSeason.Count;
        // One trophy per season id, each set with its full required card count so it shows as
        // complete.
        for (int i = 0; i < _totalTrophies; i++)
        {
            if (_loadedTrophyPrefab == null)
            {
                GameObject trophyPrefab = Resources.Load(GameSettings.instance._footprint.trophyCardTrophyPrefab) as GameObject;
                _loadedTrophyPrefab = trophyPrefab.transform;
            }
            
            Transform trophyT = FCUtils.InstantiateAsChild(_loadedTrophyPrefab, _trophiesRoot, true);
            TrophyPrefab trophy = trophyT.GetComponent<TrophyPrefab>();
            
            Trophy tr = allTrophies[trophiesInSeason[i]];
            trophy.SetTrophy(tr,true,tr._requiredCards.Count, 0,false,true);
        }

        if (_extraSprites == null)
        {
            GameObject sprites = Resources.Load(GameSettings.instance._footprint.trophyCardExtraSprites) as GameObject;
            _extraSprites = sprites.GetComponent<TrophyCardsExtraSprites>();
        }
        
        _logoImage.sprite = _extraSprites._trophyCardLogo;
        _lowerBackground.sprite = _extraSprites._lowerBackgroundLayer;
        
        // Start adding credits early so they come in sequentially
        Brain.instance._credits._view.AddCredits(CardManagerModel.GetSeasonPrizeAmount(),false,false,CreditBalanceModel.Giver.SlotMachineWin,String.Empty,0,0);

        _congratsText.SetActive(false);
        _completeText.SetActive(true);
        _congratsRoot.localScale = Vector3.zero;
        // Cleared here so CanHide and ContinueButton no longer route to the season panel.
        CardManagerModel._justCompletedSeason = false;
        _buttons.gameObject.SetActive(false);
        
        _animating = true;
        StartCoroutine(ShowSeasonCompleteCor());
    }

    private IEnumerator ShowSeasonCompleteCor()
    {
        yield return _congratsRoot.DOScale(1, _congratsTextAnim).SetEase(Ease.InCirc).WaitForCompletion();
        yield return new WaitForSeconds(_congratsTextHold);
        
        // This one explode effect is created now, and its particle system is replayed at each
        // trophy stop below.
        Transform vfx = FCUtils.InstantiateAsChild(_explodeVfx.transform, _seasonPanel.transform, true);
        UITools.SetOrderInLayer(102,vfx.gameObject);
        yield return _logoImage.DOFade(1, _logoShowTime).WaitForCompletion();
        yield return new WaitForSeconds(_logoHoldTime);

        _checkmarkImage.transform.DOScale(2, _checkMarkShowTime).From().SetEase(Ease.OutBack);
        yield return _checkmarkImage.DOFade(1, _checkMarkShowTime).WaitForCompletion();
        yield return new WaitForSeconds(_checkMarkHoldTime);
        _logoImage.DOFade(0, _logoShowTime);
        _checkmarkImage.DOFade(0, _logoShowTime);
        
        // The first trophy slides to local x 0, then the loop makes one shift per remaining
        // trophy; with 4 trophies that is 3 shifts of _trophySpacing each.
        yield return _trophiesRoot.DOLocalMoveX(0, _firstTrophyShowTime).WaitForCompletion();
        ParticleSystem particles = vfx.GetComponent<ParticleSystem>();
        particles.Play();
        yield return new WaitForSeconds(_trophyHoldTime);
        for (int i = 1; i < _totalTrophies; i++)
        {
            yield return _trophiesRoot.DOLocalMoveX(_trophiesRoot.localPosition.x + _trophySpacing, _trophyShiftTime).WaitForCompletion();
            particles.Play();
            yield return new WaitForSeconds(_trophyHoldTime);
        }

        // A final move of three spacings slides the row out before the prize appears.
        yield return _trophiesRoot.DOLocalMoveX(_trophiesRoot.localPosition.x + _trophySpacing * 3, _lastTrophyHideTime).WaitForCompletion();

        _confettiVfx.SetActive(true);
        yield return _prizeRoot.DOFade(1, _prizeShowTime).WaitForCompletion();
        
        AudioPlayer.instance.PlaySoundEffect(_countUpSound);
        _megaPrizeAmount.AddCredits(CardManagerModel.GetSeasonPrizeAmount(),false,false,CreditBalanceModel.Giver.SlotMachineWin,String.Empty,0,_countUpTime);
        
        yield return new WaitForSeconds(_countUpTime);
        _buttons.gameObject.SetActive(true);
        // _animating clears once the buttons are visible, so taps and hiding work again.
        _buttons.DOFade(1, 0.2f).OnComplete(() => { _animating = false; });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UiManager.instance.UnloadAssets(0.5f, true);
    }
}
