/*
 * Moves the shared top-bar widgets (credit balance, experience bar and options button) between
 * lobby and slot machine layouts. Awake gathers the lobby bars' placeholder transforms, and each
 * slot machine UI adds its own while loaded; each Slot pairs one widget's lobby and slot machine
 * placeholders. Entering either place reparents the widgets into the matching placeholder, toggles
 * the options button's -lobby and -slotmachine children, and switches every registered
 * CustomGameStateObjects. Entering a machine also applies the theme's part colours. Update treats
 * the first frame on which Brain._fullyLoaded turns true as entering the lobby.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

using FC;

public class CustomUILayout : MonoBehaviour
{
	[System.Serializable]
	public class Slot
	{
		public RectTransform _slotMachine;
		public RectTransform _lobby;
		/// <summary>
		/// Cleared by a failed placeholder lookup or a null widget or placeholder. Once false,
		/// PlaceInSlot never moves that widget in either location, and nothing here sets it back.
		/// </summary>
		public bool isValid = true;
	};

	/// <summary>
	/// Static set: every member is switched to the target state on each lobby or machine entry.
	/// </summary>
	public static HashSet<CustomGameStateObjects> _customGameStateObjects = new HashSet<CustomGameStateObjects>();
	private Transform _vipButton;
	private RectTransform _optionsButton;
	private tk2dFcButtonWrapper _backButton;
	private RectTransform _expManager;
	private CreditBalance _balance;
	private bool _prevFullLoaded;
	
	private Slot _slotCreditBalance = new Slot();
	private Slot _slotExpManager = new Slot();
	private Slot _slotOptions = new Slot();
	private Slot _slotJackpot = new Slot();
	private List<Transform> _slots = new List<Transform>();

	private void Awake()
	{
		SlotMachine.instance.OnLoad += OnEnterSlotMachine;
		UiManager.instance._onLobbyShow += OnEnterLobby;
		SlotMachine.instance.AddOnUiLoadCallback(OnLoadUi);
		SlotMachine.instance.OnUnloadUi += OnUnloadUi;

		// Lobby bar placeholders stay for the component's lifetime, while slot machine
		// placeholders are added in OnLoadUi and removed in OnUnloadUi.
		_slots.AddRange(LobbyTopBar.instance._uiSlots);
		_slots.AddRange(LobbyBottomBar.instance._uiSlots);
		if (_slots.Count > 0) {
			LinkLobbySlot(_slotCreditBalance, "credit_balance");
			LinkLobbySlot(_slotExpManager, "exp_manager");
			LinkLobbySlot(_slotJackpot, "jackpot");
			LinkLobbySlot(_slotOptions, "options");
		}
		
		_vipButton = LobbyTopBar.instance._vipButton;
		_optionsButton = LobbyTopBar.instance._optionsButton.transform as RectTransform;
		_backButton = LobbyTopBar.instance._backButton;
		_expManager = ExpManager.instance.transform as RectTransform;
		_balance = LobbyTopBar.instance._creditBalance;
	}

	private void OnDestroy()
	{
		SlotMachine.instance.OnLoad -= OnEnterSlotMachine;
		UiManager.instance._onLobbyShow -= OnEnterLobby;
		SlotMachine.instance.OnLoadUi -= OnLoadUi;
		SlotMachine.instance.OnUnloadUi -= OnUnloadUi;
	}

	private void OnUnloadUi(UiManagerSlotMachine uiManagerSlotMachine)
	{
		for (int i = 0; i < uiManagerSlotMachine._uiSlots.Length; i++) {
			_slots.Remove(uiManagerSlotMachine._uiSlots[i]);
		}
	}

	private void OnLoadUi(UiManagerSlotMachine uiManagerSlotMachine)
	{
		_slots.AddRange(uiManagerSlotMachine._uiSlots);
		if (_slots.Count > 0) {
			LinkSlotMachineSlot(_slotCreditBalance, "credit_balance");
			LinkSlotMachineSlot(_slotExpManager, "exp_manager");
			LinkSlotMachineSlot(_slotJackpot, "jackpot");
			LinkSlotMachineSlot(_slotOptions, "options");
		}
	}

	private void Update()
	{
		// Edge detection, so the lobby entry runs once per false-to-true change.
		if (!_prevFullLoaded && Brain._fullyLoaded) {
			OnEnterLobby();
		}
		_prevFullLoaded = Brain._fullyLoaded;
	}

	private void OnEnterLobby()
	{
		if (_vipButton != null) {
			_vipButton.gameObject.SetActive(true);
		}
		_balance.OnReParent();
		// Balance and experience bar are stretched to fill their placeholder, while the options
		// button keeps its own anchors and only has its position zeroed.
		PlaceInSlot(_slotCreditBalance, _balance, false, true);
		PlaceInSlot(_slotExpManager, _expManager, false, true);
		PlaceInSlot(_slotOptions, _optionsButton, false, false);
		ExpManager.instance.OnReParent();
		StyleObject(_optionsButton, false);

		foreach (CustomGameStateObjects objGo in _customGameStateObjects) {
			objGo.SetState(CustomGameStateObjects.TargetState.Lobby);
		}
	}

	private void OnEnterSlotMachine(SlotMachineThemeConfig themeConfig)
	{
		if (_vipButton != null) {
			_vipButton.gameObject.SetActive(false);
		}
		_balance.OnReParent();
		PlaceInSlot(_slotCreditBalance, _balance, true, true);
		PlaceInSlot(_slotExpManager, _expManager, true, true);
		PlaceInSlot(_slotOptions, _optionsButton, true, false);
		ExpManager.instance.OnReParent();
		StyleObject(_optionsButton, true);

		foreach (CustomGameStateObjects objGo in _customGameStateObjects) {
			objGo.SetState(CustomGameStateObjects.TargetState.SlotMachine);
		}

		CustomSlotMachineParts parts = UiManagerLights.instance == null ? null : UiManagerLights.instance._customSlotMachineParts;
		// The theme's listed groups are applied first and their names collected, so the defaults
		// then colour only the groups the theme left out.
		if (parts != null && SlotMachine.instance._themeConfig != null && themeConfig._partsSettings != null) {
			List<string> names = new List<string>();
			foreach (CustomSlotMachineParts.GroupSettings setting in themeConfig._partsSettings) {
				parts.ApplySettings(setting);
				names.Add(setting._name);
			}
			parts.ApplyDefaults(names);
		}
	}

	private void LinkLobbySlot(Slot slot, string comp)
	{
		// Example: comp "jackpot" looks for "slot-jackpot-lobby". The cast gives null for a plain
		// Transform, which is treated as missing.
		slot._lobby = _slots.Find(a => a.name == "slot-" + comp + "-lobby") as RectTransform;
		if (slot._lobby == null) {
			FC.Debug.LogError("Bad slot:lobby: " + comp);
			slot.isValid = false;
		}
	}

	private void LinkSlotMachineSlot(Slot slot, string comp)
	{
		slot._slotMachine = _slots.Find(a => a.name == "slot-" + comp + "-slotmachine") as RectTransform;
		if (slot._slotMachine == null) {
			FC.Debug.LogError("Bad slot:slotmachine: " + comp);
			slot.isValid = false;
		}
	}

	private void PlaceInSlot(Slot slot, MonoBehaviour component, bool inSlotMachine, bool updateAnchors)
	{
		PlaceInSlot(slot, component.transform as RectTransform, inSlotMachine, updateAnchors);
	}
	
	private void PlaceInSlot(Slot slot, RectTransform src, bool inSlotMachine, bool updateAnchors)
	{
		RectTransform dest = inSlotMachine ? slot._slotMachine : slot._lobby;
		// A null widget or placeholder marks the slot invalid for good, not just for this move.
		if (src == null || dest == null) {
			slot.isValid = false;
			return;
		}
		if (!slot.isValid) {
			return;
		}
		src.gameObject.SetActive(true);
		src.SetParent(dest);
		src.anchoredPosition = Vector2.zero;
		// The widget and all its children take the destination placeholder's layer.
		HelperMethods.ChangeLayersRecursively(src, LayerMask.LayerToName(dest.gameObject.layer));
		if (updateAnchors) {
			// Stretches the widget to fill its placeholder with zero margins.
			src.anchorMin = Vector2.zero;
			src.anchorMax = Vector2.one;
			src.offsetMin = Vector2.zero;
			src.offsetMax = Vector2.zero;
		}
	}
	
	private void StyleObject(MonoBehaviour component, bool inSlotMachine)
	{
		StyleObject(component.transform, inSlotMachine);
	}
	
	/// <summary>
	/// Only direct children are inspected; children whose names end in neither suffix are left as
	/// they are.
	/// </summary>
	private void StyleObject(Transform tr, bool inSlotMachine)
	{
		if (tr == null) {
			return;
		}
		for (int i = 0; i < tr.childCount; i++) {
			Transform child = tr.GetChild(i);
			if (child.name.EndsWith("-lobby")) {
				child.gameObject.SetActive(inSlotMachine ? false : true);
			}
			if (child.name.EndsWith("-slotmachine")) {
				child.gameObject.SetActive(inSlotMachine ? true : false);
			}
		}
	}
}
