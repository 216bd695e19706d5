/*
 * Holds the settings for one big-win skin and picks which ranged label applies to a win amount.
 * The label lookup first tries three fixed tiers built from the reel spin list's thresholds. If
 * that gives nothing, it scans begin/end ranges. ShowBonusGems swaps the normal panel for the gem
 * panel.
 */
using System;
using UnityEngine;

public class BigWinTextSkin : MonoBehaviour
{
	[Serializable]
	public class RangedLabel
	{
		/// <summary>
		/// -1 leaves the lower bound open; otherwise the range starts at this value, inclusive.
		/// </summary>
		public int _begin = -1;

		/// <summary>
		/// -1 leaves the upper bound open; otherwise the range stops just before this value.
		/// </summary>
		public int _end = -1;

		public bool _useCollectButton = true;

		public Vector3 _collectButtonPosition = Vector3.zero;

		public bool _centerOnReels = true;

		public Transform _instantiatedObjectPrefab;

		public bool _useCollectButtonPosition;

		public float overrideCameraDepth;

		public string _coinFountainOverrideLayer;
	}

	[Serializable]
	public class CoinFountainSettings
	{
		public IntOvr _orderInLayer = new IntOvr();
	}

	[Header("Generic Settings")]
	public bool _generic;

	public bool _containsFiveOfAKind;

	[Header("Ranged Labels")]
	public RangedLabel[] _labels;

	public RangedLabel[] _freeSpinsLabels;

	public RangedLabel _specificLabel;

	[Header("UI")]
	public GameObject _normalPanel;

	public GameObject _gemPanel;

	public TextBoxProxy _creditText;

	public TextBoxProxy _gemCreditText;

	public TextBoxProxy _messageBox;

	public TextBoxProxy _gemText;

	public bool _noCountUp;

	public bool _noChangingText;

	[Header("Animation Settings")]
	public Vector3 _hidePos;

	public bool _showCoinFountain = true;

	public CoinFountainSettings _coinFountainSettings = new CoinFountainSettings();

	public float _faderPower = 0.4f;

	[Header("Fade Settings")]
	public bool _useFader;

	public bool _useCustomFader;

	public Sprite _customFaderSprite;

	public bool _customFaderDoSetup;

	public float _customFaderZPos;

	public string _customFaderSortingLayer;

	public int _customFaderOrderInLayer;

	public RangedLabel GetRangedLabel(double winWager)
	{
		return GetRangedLabelFromLabels(winWager, _labels);
	}

	public RangedLabel GetRangedFreeSpinsLabel(double winWager)
	{
		return GetRangedLabelFromLabels(winWager, _freeSpinsLabels);
	}

	private RangedLabel GetRangedLabelFromLabels(double winWager, RangedLabel[] labels)
	{
		// The tier shortcut runs only with exactly three labels: index 2 at or above epic, 1 from
		// mega up to epic, and 0 above the random-exclamation amount; smaller wins fall through to
		// the range scan.
		if (ReelSpinManager.instance.Enabled() && ReelSpinManager.instance._reelSpinList != null && labels.Length == 3)
		{
			ReelSpinList reelSpinList = ReelSpinManager.instance._reelSpinList;
			if (winWager >= reelSpinList._epicWinAmount)
			{
				return labels[2];
			}
			if (winWager >= reelSpinList._megaWinAmount && winWager < reelSpinList._epicWinAmount)
			{
				return labels[1];
			}
			if (winWager > reelSpinList._randomExclamationAmount)
			{
				return labels[0];
			}
		}
		// The first label whose half-open range [begin, end) holds the win is returned, e.g. begin
		// 10 and end 25 match 10 and 24.9 but not 25; null when none match.
		foreach (RangedLabel rangedLabel in labels)
		{
			bool aboveBegin = false;
			if (rangedLabel._begin == -1)
			{
				aboveBegin = true;
			}
			else if (winWager >= rangedLabel._begin)
			{
				aboveBegin = true;
			}
			bool belowEnd = false;
			if (aboveBegin)
			{
				if (rangedLabel._end == -1)
				{
					belowEnd = true;
				}
				else if (winWager < rangedLabel._end)
				{
					belowEnd = true;
				}
			}
			if (aboveBegin && belowEnd)
			{
				return rangedLabel;
			}
		}
		return null;
	}

	public void ShowBonusGems(string text)
	{
		// Without a gem text box, both panels are left as they are.
		if (_gemText != null)
		{
			_gemText.text = text;
			_normalPanel.SetActive(false);
			_gemPanel.SetActive(true);
		}
	}
}
