/*
 * Full-screen popup that shows whether a theme can be opened and sells the in-app purchase that
 * unlocks it. SetLocked picks a SKU from the key count, caches its USD price and VIP points and
 * labels the button. UnlockButtonPressed starts the DoPurchase coroutine, which sets
 * _doingPurchase and hands a PurchaseRequest to IAPManager. The IAPManager callbacks registered in
 * BeforeShow and removed in BeforeClose route the result to PurchaseComplete or PurchaseError. On
 * success the theme is unlocked and entered, or keys are granted for a recovered SKU, and the
 * window hides. _themeId must be set before SetFromPrefab or SetLocked because SetIcon builds its
 * resource path from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using FC;

public class KeyManagerWindow : FullScreenWindow {

	public const string UNLOCK_SKU_199 = "unlock1_99"; 
	public const string UNLOCK_SKU_299 = "unlock2_99"; 
	public const string UNLOCK_SKU_499 = "unlock4_99"; 

	public Action<KeyManagerWindow> OnBuy;
	public Action<KeyManagerWindow> OnUnlock;
	public Action<KeyManagerWindow> OnBeforeDestroy;

	/// <summary>
	/// True from the first frame of DoPurchase until a purchase callback clears it.
	/// PurchaseComplete ignores results while it is false, and Advance reports true while it is
	/// set.
	/// </summary>
	bool _doingPurchase;

	public GameObject _unlockButton;
	public Canvas _canvas;
	public RectTransform _panelMain;
	public Transform _themeIconRoot;
	public Transform _unlockedPanel;
	public TextBoxProxy _keyCountText;
	public Transform _smallKeyT;
	public Transform _lockedPanel;
	public TextBoxProxy _lockedTitle;
	public GameObject _spinner;

	public GameObject[] _debugObjects;

	public string _themeId;
	public UnityEngine.Object _sender;
	bool _active = false;
	public static KeyManagerWindow instance;
	bool _animating = false;
	private Transform _iconInstance;

	private AudioSource _unlockMusic;
	public TextBoxProxy _unlockButtonText;
	public TextBoxProxy _descriptionText;

	string _currentSku;
	float _currentSkuPrice;
	float _currentSkuVipPoints;
	/// <summary>
	/// Set only by RefreshPurchaseDataCallback and never cleared here. While it holds a value, a
	/// matching completion grants keys instead of unlocking the theme.
	/// </summary>
	string _pendingSku;

	public override void Awake() {
		transform.localScale = Vector3.zero; // set the scale do this is no flashing even at the very beginning of the first frame
		// Assigned on every Awake, so the most recently created window is the one the static
		// refers to.
		instance = this;
		base.Awake();
		if (_canvas != null) {
			_canvas.worldCamera = CameraLocator.instance._ui;
		}
	}

	public override void Start() {
		base.Start();

		DoneLoading();
		// _active gates BuyOnClick and DebugUnlockOnClick. Clicks that arrive before Start are
		// ignored, and BuyOnClick turns it off again.
		_active = true;

		foreach (GameObject go in _debugObjects) {
			go.SetActive(false);
		}
	}

	public override void OnDestroy() {
		base.OnDestroy();
		// _unlockMusic is only set by the callback passed in BeforeShow, so it stays null if the
		// music never started.
		if (_unlockMusic != null) {
			AudioPlayer.instance.FadeAudioSource(_unlockMusic, 1f, 0f, 0f, false, true);
			_unlockMusic = null;
		}
		if (OnBeforeDestroy != null) {
			OnBeforeDestroy(this);
		}
	}
	
	protected override bool Advance() {
		return base.Advance() || _doingPurchase;
	}

	protected override void BeforeShow() {
		base.BeforeShow();

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockPopUp);
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockMusic, 0f, 1f, (aSrc) => {
			_unlockMusic = aSrc;
		});

		// These three method groups must match the ones passed to RemoveCallbacks in BeforeClose.
		IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);

			// sku is whatever SetLocked last cached, so it is empty if SetLocked has not run
			// before the window is shown.
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.unlock_machine) {
				interaction = "view",
				tournament = (TournamentDataManager.instance.IsTournamentLiveOnTheme (_themeId)) ? "tournament" : string.Empty,
				sku = _currentSku,
				machine = _themeId,
				val = 1
			}); 

		LobbyTopBar.instance.MoveKeyManagerToTop();
	}

	public override void CloseButtonOnClick() {
		// Once BuyOnClick has set _animating, the close button does nothing, and the window closes
		// through AnimationIsCompleted instead.
		if (!_animating) {
			LobbyTopBar.instance.RestoreKeyManager();
			Hide();
		}
	}

	public void BuyOnClick() {
		if(!_active) {
			return;
		}

		if( OnBuy != null){
			OnBuy(this);
		}

		_active = false;
		_animating = true;
	}

	/// <summary>
	/// Used to unlock without spending. Only used as a debug tool.
	/// </summary>
	public void DebugUnlockOnClick() {
		if(!_active) {
			return;
		}

		if( OnUnlock != null){
			OnUnlock(this);
		}

		Hide();
	}

	public void AnimationIsCompleted() {
		LobbyTopBar.instance.RestoreKeyManager();
		Hide ();
	}

	public void SetFromPrefab( int keyCount, ThemeSelectorCard lobbyCard){

		if( _unlockedPanel != null){
			_unlockedPanel.gameObject.SetActive(true);
		}

		if( _lockedPanel != null){
			_lockedPanel.gameObject.SetActive(false);
		}

		SetIcon(lobbyCard);

		if( _keyCountText != null){
			_keyCountText.text = keyCount.ToString();
		}
	}

	public void SetLocked( int keyCount, ThemeSelectorCard lobbyCard, string title, string description = ""){
		if( _lockedPanel != null){
			_lockedPanel.gameObject.SetActive(true);
		}

		if( _unlockedPanel != null){
			_unlockedPanel.gameObject.SetActive(false);
		}

		SetIcon(lobbyCard);

		if( _lockedTitle != null){
			_lockedTitle.text = title;
		}

		// For example, keyCount 3 maps to "unlock2_99". The price and VIP points are looked up
		// once here and reused by the tracking events and PurchaseComplete.
		_currentSku = GetSkuForKeys(keyCount);
		_currentSkuPrice = IAPManager.instance.GetUsdPriceForSku (_currentSku);
		_currentSkuVipPoints = IAPManager.instance.GetVipPointsForSku(Brain.instance, _currentSku);

		// The store's formatted price string is used when IAPManager has one for this SKU.
		// Otherwise the cached USD float is shown, so 2.99 gives "Unlock for $2.99".
		if (IAPManager.instance != null && IAPManager.instance._skuPrices != null && IAPManager.instance._skuPrices.ContainsKey (_currentSku)) {
			_unlockButtonText.text = "Unlock for " + IAPManager.instance._skuPrices [_currentSku];
		} else {
			_unlockButtonText.text = "Unlock for $" + _currentSkuPrice;
		}

		// An empty description leaves whatever text the prefab already shows.
		if( _descriptionText != null && description != string.Empty){
			_descriptionText.text = description;
		}
	}

	public void HideKeys() {
	}

	string GetSkuForKeys( int keyCount )
	{
		// Exactly 2 keys maps to the 1.99 SKU and exactly 3 to the 2.99 SKU. Any other count,
		// including 0 or 5, maps to the 4.99 SKU.
		return (keyCount == 2) ? UNLOCK_SKU_199 : (keyCount == 3) ? UNLOCK_SKU_299 : UNLOCK_SKU_499;
	}

	int GetKeysForSku( string sku )
	{
		// This is the inverse of GetSkuForKeys, but the 4.99 SKU and any unknown SKU both yield 5
		// keys.
		return (sku == UNLOCK_SKU_199) ? 2 : (sku == UNLOCK_SKU_299) ? 3 : 5;
	}

	// Sets the icon for the current theme. First it tries to see if there's a prefab override specified in the lobby card. Then it loads it from a Resources path.
	private void SetIcon( ThemeSelectorCard lobbyCard ) 
	{
		// Destroying the previous icon keeps repeated SetLocked or SetFromPrefab calls from
		// stacking several icons under _themeIconRoot.
		if( _iconInstance != null) {
			Destroy( _iconInstance.gameObject );
		}

		GameObject unlockPrefab = null;
		if( lobbyCard._unlockPrefab != null ) {
			unlockPrefab = lobbyCard._unlockPrefab;
		}
		else {
			unlockPrefab = Resources.Load( "lobbycard-" + _themeId + "-unlock" ) as GameObject;
		}

		if( unlockPrefab != null) {
			_iconInstance = unlockPrefab.transform.InstantiateAsChild( _themeIconRoot, true );
			FCSymbolMask fcsm = _iconInstance.GetComponentInChildren<FCSymbolMask>();
			if( fcsm != null) {
				fcsm.SetUniqueId( 127, 127 );
			}

			// Change their sorting layers
			Renderer[] rendererList = _iconInstance.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in rendererList) {
				// Moving the icon's renderers onto the canvas's sorting layer makes them draw in
				// the same layer as the window's UI.
				renderer.sortingLayerName = _canvas.sortingLayerName;
			}
		}
	}

	public void UnlockButtonPressed( Button button ) {
		if( button != null ) {
			// RefreshPurchaseDataCallback passes null here because no button was pressed.
			button.interactable = false;
		}
		StartCoroutine(DoPurchase ());
	}

	protected override void BeforeClose() {
		LobbyTopBar.instance.RestoreKeyManager();

		// Without this removal, the IAPManager callbacks would still reach this window after it
		// closes.
		IAPManager.instance.RemoveCallbacks (PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
	}

	private void ShowSpinner(bool status) {
		if (_spinner != null) {
			_spinner.gameObject.SetActive (status);
		}
	}

	private IEnumerator DoPurchase() {
		if (_doingPurchase) {
			yield break; // Probably unnecessary since the purchase button is disabled when processing but just in case we'll return early.
		}

		ShowSpinner (true);
		_doingPurchase = true;

		// wait a frame for our window to close
		yield return 1;

		// secs measures how long the window had been open when the unlock was clicked.
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.unlock_machine) { 
			interaction="click",
			machine = _themeId,
			val = 1,
			tournament = (TournamentDataManager.instance.IsTournamentLiveOnTheme (_themeId)) ? "tournament" : string.Empty,
			sku = _currentSku,
			secs = Time.time - _windowOpenTime
		}); 

		// The result arrives later through PurchaseComplete or PurchaseError, and _doingPurchase
		// stays true until one of them runs.
		IAPManager.instance.Purchase(new PurchaseRequest (_currentSku, TreasurePrizeType.None, 0), GetTrackingEvent());
	}

	private TrackingEvent GetTrackingEvent()
	{
		TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.unlock_machine);
		trackingEvent.store = "key_manager";
		trackingEvent.sku = _currentSku;
		trackingEvent.usd = _currentSkuPrice;
		trackingEvent.interaction = "purchase";
		trackingEvent.tournament = (TournamentDataManager.instance.IsTournamentLiveOnTheme (_themeId)) ? "tournament"  : string.Empty;
		// VIP experience is the cached points times the current multiplier, truncated to a whole
		// number: 100 points at a multiplier of 1.5 gives 150.
		trackingEvent.vip_exp_source = (ulong) (_currentSkuVipPoints * Brain.instance._vipManagerModel.GetCurrentVipPointMultiplier());
		trackingEvent.secs = Time.time - _windowOpenTime;
		trackingEvent.refer = "key_manager";
		trackingEvent.mmpName = "IAP";
		return trackingEvent;
	}

	private void RefreshPurchaseDataCallback()
	{
		string[] skus = { UNLOCK_SKU_199, UNLOCK_SKU_299, UNLOCK_SKU_499 };
		foreach(string sku in skus) {
			// SKUs are checked in price order, and only the first one found owed or unconsumed is
			// retried.
			if( IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku) ) {
				FC.Debug.Log("KeyManagerWindow: found owed or unconsumed sku: " + sku );
				_pendingSku = sku;
				UnlockButtonPressed(null);
				break;
			}
		}
	}

	// called when the purchase failed
	private void PurchaseError(string msg)
	{
		// Unity's overloaded equality makes a destroyed window compare equal to null, so a
		// callback arriving after destruction exits here.
		if( this == null ) {
			return;
		}

		// The flag is cleared before the visibility check, so a later purchase can start even when
		// the error arrives while the window is hidden.
		_doingPurchase = false;

		// it's OK to get a purchase error in a lot of cases, a lot of different states
		if( this.gameObject == null || !this._shown || _inStateTransition ) { 
			return;
		}

		if (ConsoleLog.instance != null) {
			FC.Debug.Log("PurchaseError");
			FC.Debug.Log(msg);
		}

		ShowSpinner (false);
		// This also ends DoPurchase if it is still suspended on its one-frame wait.
		StopAllCoroutines();
	}

	// Called when purchase was success
	private void PurchaseComplete(IAPManager.GenericStoreProduct product)
	{
		string productId = product.productId;

		// if we're not purchasing then ignore
		if( _doingPurchase == false ) {
			return;
		}

		// Results for any other SKU are dropped while a recovery is pending. Otherwise the product
		// must equal the SKU that SetLocked chose.
		if( _pendingSku.IsNotEmpty() && productId != _pendingSku ) {
			//not the sku we're waiting for but cleaning up anyway
			_doingPurchase = false;
			return;
		}

		if( _currentSku.IsEmpty() || productId != _currentSku ) {
			_doingPurchase = false;
			return;
		}

		// we purchased but our window got closed, this could be because we updated the
		// inbox and session data during a session start, skip all the updates and just reset
		// our window state and inform the user to reset their purchase session to resend the
		// purchase complete notification for our window
		if( _shown == false || _inStateTransition ) {
			string skipMessage = "KeyManagerWindow: purchase success but our window is closed.";
			RemoteSaves.instance.UploadUserError("IAP", skipMessage, true);
			_doingPurchase = false;
			IAPManager.instance.ShowPendingSkuDialog( productId );
			return;
		}
		ShowSpinner (false);
		StopAllCoroutines();

		// The window is shown and not in transition at this point, so the purchase is recorded
		// before keys or the unlock are granted.
		IAPManager.instance.AddPurchasedSkuUnverified(product);

		if( _pendingSku.IsNotEmpty() && productId == _pendingSku ) {
			// we just fixed a bad purchase, give the user keys until they can unlock the same machine again
			FC.Debug.Log("KeyManagerWindow.PurchaseComplete: pending sku so granting keys");
			Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've gifted you keys to unlock a machine of your choice.", null, "OK", "DORBETOR Slots");
			// For example, a recovered "unlock2_99" grants 3 keys.
			Brain.instance._keyManager.AddKeys(GetKeysForSku( productId ), true);
		}
		else {
			// now we can actually buy the machine, update our key manager and vip points and
			// send the user straight to the machine
			FC.Debug.Log("KeyManagerWindow.PurchaseComplete: unlocking machine");
			Brain.instance._keyManager.UnlockTheme(_themeId);
			Brain.instance._vipManagerModel.AddPointsAndApplyMult(_currentSkuVipPoints, TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(false), true);
			// _sender is passed on only if it is a UITileNew, and as null otherwise.
			UiManager.instance.EnterThemeDelayed(_sender as UITileNew);
		}

		_doingPurchase = false;
		// Since the window was displayed on the lobby card the purchase will be complete and the window can close.
		Hide();
	}

	public override bool HasCustomPendingSkuMessage()
	{
		// Always true for this window.
		return true;
	}

}
