/*
 * Drives a piggy bank button's animations and its timed info popup. On machine screens it waits
 * for a slot machine model, then on each spin start punches the image and plays VFX when the bank
 * is worth more than its price. In the lobby it reacts to the bottom bar finishing its show by
 * starting or stopping a looping shake coroutine for players who are out of coins. Update polls
 * CheckPopupShowHide, which pops the info box and hides it again after 30 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using ZENLANIX;
using DG.Tweening;

public class PiggyBankView : MonoBehaviour {

    [SerializeField]
    public float piggyImageScaleAmount = 0.5f;
    [SerializeField]
    public float piggyImageAnimTime = 1.0f;
    [SerializeField]
    public RectTransform _piggyImage;
    [SerializeField]
    public ParticleSystem _vfx;
    [SerializeField]
    public bool _lobbyPrefab;
    [SerializeField]
    public bool _genericPrefab;
    [SerializeField]
    public float _waitTimeForIdleAnim;
    [SerializeField]
    public float _piggyAnimTime;
    [SerializeField]
    public float _piggyShakeStrength;
    [SerializeField]
    public float _piggyShakeElasticity;
    [SerializeField]
    public int _piggyShakeVibrato;
    [SerializeField]
    public ParticleSystem _coinParticleSystem;
    [SerializeField]
    public GameObject _downloadSpinner;
    [SerializeField]
    public RectTransform _infoBox;

    private Coroutine _outofCoinsCor;
    private bool _playingAnimation;

    /// <summary>
    /// Countdown to the next popup check: the first check runs 5 seconds after creation, later ones
    /// every 20 seconds.
    /// </summary>
    private float _checkTime = 5f;
    private const float SECONDS_TO_SHOW_BOX = 30f;

    private DateTime _timeBoxWasShown;
    private bool _anyBoxShown;
    private bool _prevValueGreaterThanPrice;

    private void Update() {
        if (_infoBox != null) {
            CheckPopupShowHide();
        }
    }


    private void OnSpinStart() {
        // _playingAnimation blocks a new punch while one is running, so rapid spins don't stack
        // scale punches. The tween's OnComplete clears it.
        if (!_playingAnimation && !SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins && PiggyBankWindow.IsValueGreaterThanPrice(true)) {
            if (_vfx != null) {                
                _vfx.time = 0f;
                _vfx.Play();
            }

            if (_piggyImage != null) {
                _playingAnimation = true;
                _piggyImage.DOPunchScale(new Vector3(piggyImageScaleAmount, piggyImageScaleAmount), piggyImageAnimTime, 0, 0f).OnComplete(() => { _playingAnimation = false; });
            }
        }
    }

    public void OpenPiggyBankWindow() {
        UiManager.instance.ShowPiggyBankWindow(null, DownloadStatusUpdate);
    }

    /// <summary>
    /// A status below 100, for example 40, shows the download spinner; 100 or more hides it.
    /// </summary>
    private void DownloadStatusUpdate(int status) {
        if (status < 100) {
            _downloadSpinner.SetActive(true);
        }
        else {
            _downloadSpinner.SetActive(false);
        }
    }
	
    private void OnShowComplete() {
        if (Brain.instance._slotMachineModel != null) {
            StartOrStopOutOfCoinsAnimation(Brain.instance._slotMachineModel.CheckForOutOfCoins(false));
        }
    }


    private void OnOutOfCoins(bool outOfCoins) {
        StartOrStopOutOfCoinsAnimation(outOfCoins);
    }


    /// <summary>
    /// The start path is guarded so at most one shake coroutine exists, and only on an active
    /// object, since Unity cannot start a coroutine on an inactive one. Any other outcome stops and
    /// clears it.
    /// </summary>
    private void StartOrStopOutOfCoinsAnimation(bool outOfCoins) {
        if (outOfCoins && PiggyBankWindow.ShouldHighlightPiggyBank(true)) {
            if (_outofCoinsCor == null && gameObject.activeInHierarchy) {
                _outofCoinsCor = StartCoroutine(OutOfCoinsAnimation());
            }
        }
        else {
            if (_outofCoinsCor != null) {
                StopCoroutine(_outofCoinsCor);
                _outofCoinsCor = null;
            }
        }
    }

    private void OnEnable() {
        // Machine and generic prefabs hook spin starts. If a model already exists, the handler
        // runs now instead of waiting for the event.
        if (!_lobbyPrefab || _genericPrefab) {
            Brain.instance.OnCreatedSlotMachineModel += OnCreatedSlotMachineModel;
            if (SlotMachine.instance != null && SlotMachine.instance._model != null) {
                OnCreatedSlotMachineModel(SlotMachine.instance._model);
            }
        }

        if (_lobbyPrefab || _genericPrefab) {
            LobbyBottomBar._onShowComplete += OnShowComplete;
        }
    }

    private void OnCreatedSlotMachineModel(SlotMachineModel slotMachineModel) {
        // Unsubscribes itself first so the spin handler is attached only once per enable.
        Brain.instance.OnCreatedSlotMachineModel -= OnCreatedSlotMachineModel;
        SlotMachine.instance.OnSpinStart += OnSpinStart;
    }

    private void OnDisable() {
        if (_outofCoinsCor != null) {
            StopCoroutine(_outofCoinsCor);
            _outofCoinsCor = null;
        }
        if (!_lobbyPrefab || _genericPrefab) {
            if (SlotMachine.instance != null) {
                SlotMachine.instance.OnSpinStart -= OnSpinStart;
            }
        }

        if (_lobbyPrefab || _genericPrefab) {
            LobbyBottomBar._onShowComplete -= OnShowComplete;
        }
    }

    /// <summary>
    /// Loops until stopped or the object is destroyed; the Unity null check after the wait catches
    /// destruction during it. Rotation is reset each cycle so every punch starts from upright.
    /// </summary>
    private IEnumerator OutOfCoinsAnimation() {
        while (true) {
            _piggyImage.DOPunchRotation(new Vector3(0, 0, _piggyShakeStrength), _piggyAnimTime, _piggyShakeVibrato, _piggyShakeElasticity);
            if (_coinParticleSystem != null) {
                _coinParticleSystem.time = 0f;
                _coinParticleSystem.Play();
            }

            yield return new WaitForSeconds(_waitTimeForIdleAnim);

            if (this == null || gameObject == null) {
                break;
            }

            _piggyImage.localRotation = Quaternion.identity;
        }
    }

    private void CheckPopupShowHide() {
        if (!_anyBoxShown) {
            _checkTime -= Time.deltaTime;
            if (_checkTime <= 0) {

                _checkTime = 20f;

                PiggyBankModel model = Brain.instance._piggyBankModel;
                PersistedDataLog log = DataPersister.instance._log;

                if (model != null && model.IsPiggyBankDataReady) {

                    // The box pops only when the value has just crossed above the price and at
                    // least 24 hours have passed since the logged last popup.
                    // _prevValueGreaterThanPrice is only ever set to true, so one component pops
                    // the box at most once.
                    bool valueGreaterThanPrice = PiggyBankWindow.IsValueGreaterThanPrice(true);

                    bool firstInstance = valueGreaterThanPrice && !_prevValueGreaterThanPrice;

                    bool shouldShow = false;

                    if (DateTime.UtcNow.Subtract(log.piggyBankLastPopupTime).TotalHours >= 24) {
                        shouldShow = true;
                    }

                    if (firstInstance && shouldShow) {
                        _prevValueGreaterThanPrice = valueGreaterThanPrice;
                        // Stamps the break count and time in the persisted log, so the next
                        // 24-hour gate is measured from this popup.
                        log.piggyBankBreaksSincePopup = DataPersister.instance._data.piggyBankBreaks;
                        log.piggyBankLastPopupTime = DateTime.UtcNow;
                        PopInfoBox();
                    }
                }
            }
        }
        if (_anyBoxShown && _timeBoxWasShown.AddSeconds(SECONDS_TO_SHOW_BOX) < DateTime.Now) {
            HideInfoBox();
        }
    }

    private void PopInfoBox() {
        if (_infoBox == null) {
            return;
        }
        _infoBox.gameObject.SetActive(true);
        // Killing the shared "pb_box" id first stops a running hide tween from shrinking the box
        // again; From makes it grow from 0.01 to its current scale.
        DOTween.Kill("pb_box");
        _infoBox.DOScale(0.01f, 0.3f).From().SetId("pb_box");
        
        _timeBoxWasShown = DateTime.Now;
        _anyBoxShown = true;
    }

    public void HideInfoBox() {
        // After shrinking, the box is deactivated and its scale restored to one, so the next pop's
        // From tween grows it to full size.
        _infoBox.DOScale(0.01f, 0.3f).OnComplete(() => {
            _infoBox.gameObject.SetActive(false);
            _infoBox.localScale = Vector3.one;
        }).SetId("pb_box");
        _anyBoxShown = false;
    }
}
