/*
 * Keeps a mystery-gift button in step with the next gift level. When enabled it listens for
 * full-screen windows opening and closing. Once the game and its XP data are loaded, it also
 * listens for gift changes, and Update polls each frame until that load finishes. A level above
 * zero shows the root with the level text, and zero hides it. The listed objects are hidden while
 * another full-screen window is open.
 */
using UnityEngine;
using TMPro;

public class MysteryGiftButton : MonoBehaviour {

	public TextMeshProUGUI _lvlText;
	public GameObject _root;
	public GameObject[] _disableOnFswOpen;

	private bool _startWaitForLoad;

	private void OnEnable()
	{
		// Reset the value
		_startWaitForLoad = false;

		FullScreenWindow._onOtherWindowOpening += OnFswOpening;
		FullScreenWindow._onOtherWindowClosing += OnFswClosing;

		// Gift changes are driven by level-up events on the XP data, so subscribing is deferred to
		// Update until that data exists.
		if(!Brain._loaded || Brain.instance._xp == null)
		{
			_startWaitForLoad = true;
		}
		else
		{
			MysteryGiftModel._onMysteryGiftChanged += OnMysteryGiftChanged;
			OnMysteryGiftChanged(MysteryGiftModel._nextGift);
		}
	}

	private void Update()
	{
		if(_startWaitForLoad && Brain._loaded && Brain.instance._xp != null)
		{
			MysteryGiftModel._onMysteryGiftChanged += OnMysteryGiftChanged;
			OnMysteryGiftChanged(MysteryGiftModel._nextGift);
			_startWaitForLoad = false;
		}
	}

	private void OnMysteryGiftChanged(MysteryGiftModel.MysteryGiftLevel mysteryGiftLevel)
	{
		if((int)mysteryGiftLevel.lvl > 0)
		{
			_root.SetActive(true);
			_lvlText.text = mysteryGiftLevel.lvl.ToString();
		}
		else
		{
			_root.SetActive(false);
		}
	}

	private void OnDisable()
	{
		FullScreenWindow._onOtherWindowOpening -= OnFswOpening;
		FullScreenWindow._onOtherWindowClosing -= OnFswClosing;	
		MysteryGiftModel._onMysteryGiftChanged -= OnMysteryGiftChanged;
	}

	void OnFswClosing()
	{
		for(int i = 0, j = _disableOnFswOpen.Length; i < j; i++)
		{
			_disableOnFswOpen[i].SetActive(true);
		}		
	}

	void OnFswOpening(iWindow window)
	{
		for (int i = 0, j = _disableOnFswOpen.Length; i < j; i++) 
		{
			_disableOnFswOpen[i].SetActive(false);
		}
	}

	public void OnClick()
	{
		UiManager.instance.MysteryGiftButtonPressed();
	}
}
