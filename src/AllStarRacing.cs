/*
 * Runs a timed bonus round on top of the shared slot machine: on start it locks the lobby bar and
 * slot UI, opens a character select, moves the reels and subscribes to the reel-stop and disable
 * events. Each time the reels stop, it copies the final board into a grid of cells and finds
 * connected clusters of equal symbols by flood fill. Each cluster pays the base value times a
 * multiplier picked by symbol and cluster size from tab-separated payout data. Wins go into a
 * local balance, show effects and floating text, and advance the track. When the track completes,
 * Update moves the local balance into total credits.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllStarRacing : MonoBehaviour
{
    /// <summary>
    /// A board position holding its world symbol position, its up-to-four orthogonal neighbours,
    /// its current symbol and a visited flag used by the flood fill.
    /// </summary>
    public class GridCell
    {
        public int x { get; private set; }
        public int y { get; private set; }
        public Vector3 _symbolPosition { get; private set; }
        private bool _checked;
        private SymbolValue _value;
        private GridCell[] _adjacent;

        public GridCell() { }

        /// <summary>
        /// Every cell in grid must already exist, because neighbours are stored by reference.
        /// SetupGrid creates all cells before calling Init.
        /// </summary>
        public void Init(GridCell[][] grid, int cellX, int cellY, Vector3 symbolPos)
        {
            x = cellX;
            y = cellY;
            _symbolPosition = symbolPos;
            
            Vector2 left = new Vector2(x-1, y);
            Vector2 right = new Vector2(x+1, y);
            Vector2 up = new Vector2(x, y-1);
            Vector2 down = new Vector2(x, y+1);

            List<GridCell> adjacentCells = new List<GridCell>();
            foreach (Vector2 v in new Vector2[]{left, right, up, down})
            {
                // Neighbours outside the grid are dropped, so edge cells keep three and corners
                // two; in a 4x4 grid, cell (0,0) keeps only (1,0) and (0,1). The y bound uses this
                // cell's column length, which works because every column has the same length.
                if (v.x < 0 || v.x >= grid.Length || v.y < 0 || v.y >= grid[x].Length)
                {
                    continue;
                }
                adjacentCells.Add(grid[(int)v.x][(int)v.y]);
            }
            _adjacent = adjacentCells.ToArray();
        }

        /// <summary>
        /// Recursive depth-first flood fill. It returns null for a visited cell or a different
        /// symbol, otherwise this cell plus every unvisited matching cell reachable from it. Cells
        /// stay marked until Reset, so with (0,0) and (1,0) both matching, calling on (0,0) returns
        /// both and calling on (1,0) then returns null.
        /// </summary>
        public List<GridCell> GetGroup(SymbolValue sv)
        {
            if (_checked)
            {
                return null;
            }
            else if (sv != _value)
            {
                return null;
            }
            // Marking before recursing keeps neighbours from walking back into this cell
            // endlessly.
            _checked = true;
            List<GridCell> result = new List<GridCell>();
            result.Add(this);
            for (int i = 0; i < _adjacent.Length; i++)
            {
                List<GridCell> subGroup = _adjacent[i].GetGroup(sv);
                if (subGroup != null)
                {
                    result.AddRange(subGroup);
                }
            }
            return result;
        }

        /// <summary>
        /// Every cell must be reset before any GetGroup call, or stale visited flags hide cells
        /// from the new board.
        /// </summary>
        public void Reset(SymbolValue value)
        {
            _value = value;
            _checked = false;
        }
    }
    
    public AllStarRacingCharacterSelect _characterSelect;
    public AllStarRacingTrack _track;
    public TextAsset _payoutData;
    public Vector2 _reelsOffset;
    /// <summary>
    /// Smallest cluster that pays; also the offset subtracted from cluster size to index the payout
    /// arrays.
    /// </summary>
    public int _minGroupSizeForPayout;
    public GameObject _tempEffect;
    public float _timeLimit;
    public TextBoxProxy _timerText;
    public Button _spinButton;
    public CreditBalance _totalBalance;
    public float _totalBalanceCountup;
    public TextBoxProxy _floatingText;
    public Vector2 _floatingTextOffset;
    /// <summary>
    /// The fade-out starts 0.15 s before this time ends.
    /// </summary>
    public float _floatingTextDuration;

    /// <summary>
    /// A negative value means the timer is not running; it starts at the first reel stop.
    /// </summary>
    private float _startTime;
    private SlotMachine slotMachine;
    private GridCell[][] _grid;
    /// <summary>
    /// For each symbol, index 0 holds the multiplier for a cluster of exactly
    /// _minGroupSizeForPayout cells.
    /// </summary>
    private Dictionary<SymbolValue, float[]> _payoutModifiers;
    double _baseValue;

    /// <summary>
    /// Blocks input on the lobby bar and the slot UI so that only this screen's controls respond;
    /// OnDestroy undoes every change made here.
    /// </summary>
    void Start()
    {
        LobbyTopBar lobbyTopBar = LobbyTopBar.instance;
        lobbyTopBar._rootCanvasGroup.blocksRaycasts = false;
        lobbyTopBar._rootCanvasGroup.interactable = false;

        slotMachine = SlotMachine.instance;
        slotMachine._uiManagerSlotMachine._rootCanvasGroup.blocksRaycasts = false;
        slotMachine._uiManagerSlotMachine._rootCanvasGroup.interactable = false;

        slotMachine._model._useBonusSpins = true;

        Instantiate(_characterSelect);
        slotMachine.MoveReels(_reelsOffset, 0f, Ease.Linear, false);
        slotMachine.OnReelsStopped += OnReelsStopped;
        slotMachine.OnBeforeDisable += SlotMachineDisable;

        _floatingText.gameObject.SetActive(false);
        _startTime = -1;
        _spinButton.interactable = true;
        _totalBalance.Reset();
        UpdateTimerText(0f);
        _baseValue = 100;
        SetupPayouts(_payoutData.text);
    }

    /// <summary>
    /// When the slot machine is about to be disabled, the round destroys itself, which runs
    /// OnDestroy.
    /// </summary>
    void SlotMachineDisable()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Unsubscribing stops the slot machine from calling handlers on a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        LobbyTopBar lobbyTopBar = LobbyTopBar.instance;
        lobbyTopBar.SetUIAlpha(1f, 0.5f);
        lobbyTopBar._rootCanvasGroup.blocksRaycasts = true;
        lobbyTopBar._rootCanvasGroup.interactable = true;

        slotMachine._uiManagerSlotMachine.SetUIAlpha(1f, 0.5f);
        slotMachine._uiManagerSlotMachine._rootCanvasGroup.blocksRaycasts = true;
        slotMachine._uiManagerSlotMachine._rootCanvasGroup.interactable = true;

        slotMachine._model._useBonusSpins = false;

        slotMachine.OnReelsStopped -= OnReelsStopped;
        slotMachine.OnBeforeDisable -= SlotMachineDisable;
    }

    /// <summary>
    /// Each non-empty line holds an enum name followed by tab-separated multipliers in invariant
    /// culture; a symbol followed by 1 and 2.5 maps to [1, 2.5]. A line with an unknown name, a bad
    /// number or a repeated symbol throws, is logged and skipped, and the other lines still load.
    /// </summary>
    void SetupPayouts(string payoutData)
    {
        _payoutModifiers = new Dictionary<SymbolValue, float[]>();
        string[] lines = payoutData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            string[] fields = line.Split('\t');

            try
            {
                SymbolValue sv = (SymbolValue)Enum.Parse(typeof(SymbolValue), fields[0]);
                List<float> payoutMods = new List<float>();
                for (int i = 1; i < fields.Length; i++)
                {
                    payoutMods.Add(float.Parse(fields[i], System.Globalization.CultureInfo.InvariantCulture));
                }
                _payoutModifiers.Add(sv, payoutMods.ToArray());
            }
            catch (Exception e)
            {
                Debug.LogError("AllStarRacing: Error parsing payout data: " + e.Message);
            }
        }
    }

    void OnReelsStopped()
    {
        // The grid is built on the first stop because it reads symbol positions from the reel
        // view.
        if (_grid == null)
        {
            SetupGrid(4, 4);
        }
        
        // Mark all grid cells as unchecked, and set their panel symbol value
        SymbolSpriteData[][] board = SlotMachine.instance._model._symbolCollectionManagerModel._finalBoard;
        // This reset pass must finish before the group search below starts.
        for (int x = 0; x < board.Length; x++)
        {
            for (int y = 0; y < board[x].Length; y++)
            {
                _grid[x][y].Reset(board[x][y]._symbolValue);
            }
        }

        // Get all connected groups
        Dictionary<SymbolValue, List<GridCell[]>> groups = new Dictionary<SymbolValue, List<GridCell[]>>();
        // Cells already taken by an earlier cluster return null, so each cluster is seen once.
        // Clusters below the minimum are dropped, but their cells stay marked.
        for (int x = 0; x < board.Length; x++)
        {
            for (int y = 0; y < board[x].Length; y++)
            {
                SymbolValue sv = board[x][y]._symbolValue;
                List<GridCell> group = _grid[x][y].GetGroup(sv);
                if (group != null && group.Count >= _minGroupSizeForPayout)
                {
                    if (!groups.ContainsKey(sv))
                    {
                        groups.Add(sv, new List<GridCell[]>());
                    }
                    groups[sv].Add(group.ToArray());
                }
            }
        }

        // Calculate payout and add to total
        double totalPayoutAmount = 0;
        foreach (KeyValuePair<SymbolValue, List<GridCell[]>> symbolGroups in groups)
        {
            SymbolValue sv = symbolGroups.Key;
            foreach (GridCell[] collection in symbolGroups.Value)
            {
                foreach (GridCell gc in collection)
                {
                    GameObject go = Instantiate(_tempEffect, gc._symbolPosition, Quaternion.identity);
                    go.SetActive(true);
                }
                int count = collection.Length;
                // With a minimum of 3, a cluster of 5 reads index 2 and pays 100 times that
                // multiplier.
                float multiplier = _payoutModifiers[sv][count - _minGroupSizeForPayout];
                totalPayoutAmount += _baseValue * multiplier;
            }
        }
        // Credits go into the round's own balance, counting up over _totalBalanceCountup.
        _totalBalance.AddCredits(totalPayoutAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, _totalBalanceCountup, false, false);

        // N0 gives no decimals with group separators, so 1250 shows as "+1,250".
        ShowFloatingText(string.Format("+{0:N0}", totalPayoutAmount));
        // The track advances on every stop, including stops with no payout.
        _track.AddPlayerProgress();
        if (_startTime < 0)
        {
            _startTime = Time.time;
        }
    }

    void SetupGrid(int sizeX, int sizeY)
    {
        _grid = new GridCell[sizeX][];

        // Create all cells
        for (int x = 0; x < sizeX; x++)
        {
            _grid[x] = new GridCell[sizeY];
            for (int y = 0; y < sizeY; y++)
            {
                _grid[x][y] = new GridCell();
            }
        }

        // Initialize with adjacent cells
        for (int x = 0; x < sizeX; x++)
        {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(x, false);
            for (int y = 0; y < sizeY; y++)
            {
                _grid[x][y].Init(_grid, x, y, symbols[y].transform.position);
            }
        }
    }

    public void SpinButtonClicked()
    {
        UiManager.instance.SpinReels();
    }

    public void BackToLobby()
    {
        UiManager.instance.ShowLobby();
    }

    /// <summary>
    /// Runs only while the timer is running.
    /// </summary>
    void Update()
    {
        if (_startTime > 0f)
        {
            float elapsed = Time.time - _startTime;
            if (_track.IsTrackComplete())
            {
                // Clearing the start time stops the timer, so the transfer below happens once.
                _startTime = -1f;
                _spinButton.interactable = false;
                CreditBalance.instanceTotalCredits.AddCredits((double)_totalBalance._actualCredits, true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, 0f, false, false);
            }
            else
            {
                UpdateTimerText(elapsed);
            }
        }
    }

    /// <summary>
    /// TimeSpan.Minutes drops whole hours, so 75.4 seconds shows as "Time 01:15".
    /// </summary>
    void UpdateTimerText(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        _timerText.text = string.Format("Time {0:D2}:{1:D2}", t.Minutes, t.Seconds);
    }

    /// <summary>
    /// The hidden template is cloned into the same parent. The clone fades in over 0.15 s while
    /// moving by the offset, then fades out over 0.3 s, ending 0.15 s after the move. The clone is
    /// then destroyed.
    /// </summary>
    void ShowFloatingText(string text)
    {
        TextBoxProxy textClone = Instantiate(_floatingText);
        textClone.transform.SetParent(_floatingText.transform.parent);
        textClone.transform.position = _floatingText.transform.position;
        textClone.text = text;
        DOTween.ToAlpha(() => Color.white, c => textClone.color = c, 0f, 0.15f).From();
        textClone.transform.DOMove(_floatingText.transform.position + (Vector3)_floatingTextOffset, _floatingTextDuration).SetEase(Ease.Linear);
        DOTween.ToAlpha(() => Color.white, c => textClone.color = c, 0f, 0.3f).SetDelay(_floatingTextDuration - 0.15f).OnComplete(() => Destroy(textClone.gameObject));
        textClone.gameObject.SetActive(true);
    }
}
