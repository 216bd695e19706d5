/*
 * Wraps a PachinkoGame in intro and outro animations. On OnStart it blocks drops, hides the board
 * and fades out the lobby and slot UI, slides the reels up and hides them, then plays the
 * background's bonus-in transition. Drops are allowed again one second after the board appears. On
 * OnTallyComplete it reverses these steps and finally calls EndGameManually.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

// modifies pachinko game to play intro and outro animations
public class PachinkoGameIntroOutro : MonoBehaviour
{
    [Header("Intro/Outro objects")]
    [SerializeField] GameObject _root;
    [SerializeField] GameObject _introBg;
    [SerializeField] GameObject _outroBg;

    [SerializeField] float _introAnimTime;
    [SerializeField] float _outroAnimTime;
    [SerializeField] float _reelsAnimTime;
    [SerializeField] float _uiFadeTime;
    [SerializeField] float _jackpotOutroDelay;
    [SerializeField] float _chestsDelay;

    PachinkoGame _game;
    SlotMachine _slotMachine;
    LobbyTopBar _topBar;
    /// <summary>
    /// Captured in IntroCor and used in OutroCor, so the outro needs the intro to have run first.
    /// </summary>
    CustomSpineBackground _mainGameBg;

    void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _topBar = LobbyTopBar.instance;
        _game = GetComponent<PachinkoGame>();
        _game.OnStart += OnStart;
        _game.OnTallyComplete += OnTallyComplete;
    }

    void OnStart(PachinkoGame game)
    {
        StartCoroutine(IntroCor());
    }

    void OnTallyComplete(PachinkoGame game)
    {
        StartCoroutine(OutroCor());
    }

    IEnumerator IntroCor()
    {
        // Drops stay blocked from here until one second after the board is shown.
        _game._allowDrop = false;
        _root.SafeSetStatus(false);
        _topBar.SetUIAlpha(0f, _uiFadeTime);
        _slotMachine._uiManagerSlotMachine.SetUIAlpha(0f, _uiFadeTime);

        // The reels are hidden only once the slide-out finishes, and the coroutine waits for that.
        Tweener tween = _slotMachine._reelsHolder.DOLocalMoveY(710f, _reelsAnimTime).SetEase(Ease.InBack).OnComplete(delegate()
        {
            _slotMachine._reelsHolder.SafeSetStatus(false);
        });
        yield return tween.WaitForCompletion();

        _introBg.SafeSetStatus(true);

        _mainGameBg = _slotMachine.GetMechanicsView<CustomSpineBackgroundWrapper>()._bg;
        _mainGameBg.ChangeAnimationLayers("Minigame", 300, Layers.ui);
        _mainGameBg.PlayBonusInTransition(1);

        yield return new WaitForSeconds(_introAnimTime);

        _root.SafeSetStatus(true);
        yield return new WaitForSeconds(1f);
        _game._allowDrop = true;
    }

    IEnumerator OutroCor()
    {
        yield return new WaitForSeconds(0.5f);

        _outroBg.SafeSetStatus(true);

        _root.SafeSetStatus(false);
        _introBg.SafeSetStatus(false);

        _mainGameBg.PlayBonusOutTransition(1);

        yield return new WaitForSeconds(_outroAnimTime);

        _mainGameBg.RestoreSortingLayer();
        _mainGameBg.PlayIdle();

        _outroBg.SafeSetStatus(false);

        _slotMachine._reelsHolder.SafeSetStatus(true);

        _topBar.SetUIAlpha(1f, _uiFadeTime);
        _slotMachine._uiManagerSlotMachine.SetUIAlpha(1f, _uiFadeTime);
        // The reels slide back while the UI fades in. The game ends only after _reelsAnimTime
        // more.
        _slotMachine._reelsHolder.DOLocalMoveY(0f, _reelsAnimTime).SetEase(Ease.OutBack);
        CustomFreeSpinsTransitionAnimation fsTransition = _slotMachine.GetMechanicsView<CustomFreeSpinsTransitionAnimation>();
        if (fsTransition != null)
        {
            fsTransition.AnimateReelSymbols(_reelsAnimTime, true);
        }

        yield return new WaitForSeconds(_reelsAnimTime);

        _game.EndGameManually();
    }
}
