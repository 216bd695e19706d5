/*
 * Finds rectangular blocks of one repeated symbol on the spin-result board and publishes them as
 * custom-sized symbols. After each spin's results are post-processed, it runs every configured
 * pattern in list order over a shared grid of claimed cells. It keeps only blocks that touch a
 * winning payline and stores them in _detected and _triggered. Any match at least 3 wide and 3
 * tall sets the big-expansion flag, which feeds the Bonus forced-win check and the bonus-played
 * report. The same flags serve as conditions for the debug force buttons.
 */
using System;
using FC;

using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class CustomSizedSymbols : MonoBehaviour {

	[Serializable]
	public class Pattern {
		public string _name;
		public SymbolValue _symbol;
		public int _width;
		public int _height;
    }

	/// <summary>
	/// _x and _y are the column and row of the block's lowest-index cell, the anchor it extends
	/// from.
	/// </summary>
	public class DetectionResult {
		public int _x;
		public int _y;
		public Pattern _pattern;
    }

	/// <summary>
	/// Order matters: earlier patterns claim cells first, so a later pattern can't reuse them.
	/// </summary>
	[SerializeField]
	private List<Pattern> _patterns = new List<Pattern>();

	public bool _triggered {
		get;
		private set;
	}

	private SlotMachineModel _model;
	/// <summary>
	/// Set by the lock button; while true, every end of spin re-applies the forced expansion.
	/// </summary>
	private bool _forceExpansion;

	private DebugButtonsHandler _debugButtonsHandler;

	public List<DetectionResult> _detected {
		get;
		private set;
	}

	/// <summary>
	/// Distinct symbols of every pattern that matched in the last processed spin.
	/// </summary>
	List<SymbolValue> _triggeredSymbolValues;

	private void Awake() {
		_model = SlotMachine.instance._model;
		_triggeredSymbolValues = new List<SymbolValue>();
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		_model.OnEndOfSpin += OnEndOfSpin;
		_model.OnSpinReels += OnSpinReels;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
		// The lambda reads _bigExpansionTriggered each time it is evaluated, so it follows the
		// latest processed spin.
		Brain.instance._slotMachineModel._symbolCollectionManagerModel._forcedWinMechanic.Add(ForcedWinType.Bonus, () => _bigExpansionTriggered);
	}

	private void OnDestroy() {
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model.OnEndOfSpin -= OnEndOfSpin;
		_model.OnSpinReels -= OnSpinReels;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
		Brain.instance._slotMachineModel._symbolCollectionManagerModel._forcedWinMechanic.Remove(ForcedWinType.Bonus);
    }

	public List<Pattern> GetPatterns() {
		return _patterns;
    }
	
    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		_debugButtonsHandler = h;
		buttons.Add(debug.AddButton("Force Expansion (1)", ForceExpansion));
		// Toggles the lock and forces once right away; OnEndOfSpin keeps forcing while the lock is
		// on.
		buttons.Add(debug.AddButton("Force Expansion (Lock)", () => { _forceExpansion = !_forceExpansion; ForceExpansion(); }));

		var symbolManager = _model._symbolCollectionManagerModel;
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Mid7) + " Expansion", () => ForceBigExpansion(SymbolValue.Mid7)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Mid6) + " Expansion", () => ForceBigExpansion(SymbolValue.Mid6)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Mid5) + " Expansion", () => ForceBigExpansion(SymbolValue.Mid5)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Mid4) + " Expansion", () => ForceBigExpansion(SymbolValue.Mid4)));

		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Low7) + " Expansion", () => ForceBigExpansion(SymbolValue.Low7)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Low6) + " Expansion", () => ForceBigExpansion(SymbolValue.Low6)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Low5) + " Expansion", () => ForceBigExpansion(SymbolValue.Low5)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Low4) + " Expansion", () => ForceBigExpansion(SymbolValue.Low4)));
		buttons.Add(debug.AddButton("Force Big " + symbolManager.GetNameForSymbolId(SymbolValue.Low3) + " Expansion", () => ForceBigExpansion(SymbolValue.Low3)));

		buttons.Add(debug.AddButton("Free Spins", h.ForceScatters));
		buttons.Add(debug.AddButton("Force Bonus", h.ForceBonusGame));
    }

	private void ForceExpansion() {
		_debugButtonsHandler.ForceCustom(() => _triggered, false);
    }

	/// <summary>
	/// None asks for any 3×3-or-larger match; any other symbol must also be in
	/// _triggeredSymbolValues, which lists the symbols of every match, not only the big one.
	/// </summary>
	private void ForceBigExpansion(SymbolValue value) {
		if(value == SymbolValue.None) {
			_debugButtonsHandler.ForceCustom(() => _bigExpansionTriggered, false);
		} else { 
			_debugButtonsHandler.ForceCustom(() => _bigExpansionTriggered && _triggeredSymbolValues.Contains(value), false);
		}
    }

	/// <summary>
	/// Reads the flag left by the last post-processed results and reports a bonus game played when
	/// it is set.
	/// </summary>
	private void OnSpinReels() {
		if (_bigExpansionTriggered) {
			_model.OnBonusGamePlayed(true);
		}
    }

	private void OnEndOfSpin() {
        if (_forceExpansion) {
            ForceExpansion();
        }
    }

	/// <summary>
	/// True when some detection in the latest processed spin is at least 3×3; cleared at the start
	/// of each post-process.
	/// </summary>
	bool _bigExpansionTriggered = false;

	private void OnPostProcessSpinResults(List<PaylineResult> paylines, SpinResultSummary spinResultSummary, SymbolSpriteData[][] board) {
		// Reset first because Detect only ever sets the flag and adds symbols, never clears them.
		_bigExpansionTriggered = false;
		_triggeredSymbolValues.Clear();
		_detected = Detect(_patterns, paylines, board);
		_triggered = _detected.Count > 0;
	}

    /// <summary>
    /// Builds a claimed-cell grid shaped like the board and runs each pattern over it in turn, so
    /// cells taken by one match are off limits to every later match.
    /// </summary>
    private List<DetectionResult> Detect(List<Pattern> patterns, List<PaylineResult> paylines, SymbolSpriteData[][] board) {
		bool[][] busyPositions = new bool[board.GetLength(0)][];
		for (int i = 0, c = board.GetLength(0); i < c; ++i) {
			busyPositions[i] = new bool[board[i].GetLength(0)];
		}

		List<DetectionResult> ret = new List<DetectionResult>();
		for(int i = 0, c = patterns.Count; i < c; ++i) {
			var pattern = patterns[i];
			var detected = Detect(pattern, paylines, board, ref busyPositions);
			if (detected.Count > 0 && !_triggeredSymbolValues.Contains(pattern._symbol)) {
				_triggeredSymbolValues.Add(pattern._symbol);
			}
			ret.AddRange(detected);
		}

		return ret;
    }

    /// <summary>
    /// Tries each cell as an anchor, column by column, and accepts the block there when all its
    /// cells are inside the board, hold the symbol and are unclaimed, and at least one lies on a
    /// payline. Accepted blocks claim their cells. The row count is read from column 0 for every
    /// column. Example: on a 5×3 board a 3×3 pattern can anchor only in row 0, columns 0–2; at
    /// (3,0) column 5 is out of range.
    /// </summary>
    private List<DetectionResult> Detect(Pattern pattern, List<PaylineResult> paylines, SymbolSpriteData[][] board, ref bool[][] busyPositions) {
		List<DetectionResult> ret = new List<DetectionResult>();
		int width = board.GetLength(0);
		int height = board[0].GetLength(0);
		for(int i=0;i<width; ++i) {
			for(int j = 0; j < height; ++j) {
				if (busyPositions[i][j]) {
					continue;
				}
				bool isPatternValid = true;
				for(int w = 0; w < pattern._width; ++w) {
					for(int h = 0; h < pattern._height; ++h) {
						int xx = i + w;
						int yy = j + h;
						if(xx < width && yy < height) {
							if(board[xx][yy]._symbolValue != pattern._symbol || busyPositions[xx][yy]) {
								isPatternValid = false;
								break;
                            }
                        } else {
							isPatternValid = false;
							break;
                        }
                    }
					if (!isPatternValid) {
						break;
                    }
                }
				if (isPatternValid) {
					// A complete block is rejected unless at least one of its cells is on a
					// payline result.
					bool inWin = false;
					for(int w = 0; w < pattern._width; ++w) {
						for(int h = 0; h < pattern._height; ++h) {
							int xx = i + w;
							int yy = j + h;
							for(int k = 0, c = paylines.Count; k < c; ++k) {
								var payline = paylines[k];
								if (payline.ContainsPosition(new SymbolPosition(xx, yy), true)) {
									inWin = true;
									break;
                                }
                            }
							if (inWin) {
								break;
                            }
                        }
						if (inWin) {
							break;
                        }
                    }
					if (inWin) {
						var detectionResult = new DetectionResult();
						detectionResult._pattern = pattern;
						detectionResult._x = i;
						detectionResult._y = j;
						ret.Add(detectionResult);
                        for (int w = 0; w < pattern._width; ++w) {
                            for (int h = 0; h < pattern._height; ++h) {
                                int xx = i + w;
                                int yy = j + h;
                                busyPositions[xx][yy] = true;
                            }
                        }
                        // Only blocks at least 3×3 count as a big expansion; smaller ones only set
                        // _triggered.
                        if (detectionResult._pattern._height >= 3 && detectionResult._pattern._width >= 3) {
							_bigExpansionTriggered = true;
                        }
					}
                }
            }
        }
		return ret;
    }
}
