/*
 * After a board is generated, can overwrite groups of positions with one replacement symbol,
 * forming clusters. With server spins it copies the clusters and symbol from the current server
 * spin, and only falls through to local generation when forced. Locally, unless an overriding
 * mechanic fired, it checks a pre-condition block and a percent chance. It then repeatedly draws a
 * symbol, cluster sizes and placements on a copied board until the post-condition block passes or
 * _maxTries is exceeded. _positionsPerCluster records the accepted positions for the view, and the
 * debug button sets _forceTrigger to skip both checks once.
 */
using System.Collections.Generic;
using UnityEngine;
using NPack;

public class CustomRandomSymbolClusters : CustomMechanics {
    [HideInInspector]
    public List<List<SymbolPosition>> _positionsPerCluster { get; private set; }

    public CustomMechanics[] _overridingMechanics;

    public ReelSpinConditionBlock _preMechanicCheck;
    public ReelSpinConditionBlock _postConditionBlock;

    public float _percentChance;
    /// <summary>
    /// The index is a total number of cells to replace and the value is its weight; zero weights
    /// are left out. Example: {0,0,0,5,2} gives a total of 3 with weight 5 or 4 with weight 2.
    /// </summary>
    public int[] _weightPerTotalSymbols;
    public SymbolValueWeightPair[] _weightPerReplacementSymbolValue;

    /// <summary>
    /// Both ends are inclusive, since GetClusterSizes passes _clusterMax + 1 to the exclusive
    /// integer Random.Range.
    /// </summary>
    public int _clusterMax;
    public int _clusterMin;

    public int _maxTries;

    private SymbolValue _triggeredSymbol;
    private URandom.ShuffleBagCollection<int> _totalReplacementCount;
    private URandom.ShuffleBagCollection<SymbolValue> _replacementSymbols;

    /// <summary>
    /// The four orthogonal neighbour offsets used for line-shaped clusters; the diagonal offsets
    /// are used only to build 2x2 squares.
    /// </summary>
    private SymbolPosition[] _directionalSteps;
    private SymbolPosition[] _diagonalSteps;

    private bool _forceTrigger;

    protected override void Init() {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        // Weights
        var rand = _model._brain._rnd._rand;
        _totalReplacementCount = new URandom.ShuffleBagCollection<int>(rand);
        for (int i = 0, end = _weightPerTotalSymbols.Length; i < end; i++) {
            if (_weightPerTotalSymbols[i] > 0) {
                _totalReplacementCount.Add(i, _weightPerTotalSymbols[i]);
            }
        }

        _replacementSymbols = new URandom.ShuffleBagCollection<SymbolValue>(rand);
        for (int i = 0, end = _weightPerReplacementSymbolValue.Length; i < end; i++) {
            _replacementSymbols.Add(_weightPerReplacementSymbolValue[i]._symbolValue, _weightPerReplacementSymbolValue[i]._weight);
        }

        _directionalSteps = new SymbolPosition[] {
            new SymbolPosition(0, 1),
            new SymbolPosition(0, -1),
            new SymbolPosition(1, 0),
            new SymbolPosition(-1, 0),
        };

        _diagonalSteps = new SymbolPosition[] {
            new SymbolPosition(1, 1),
            new SymbolPosition(1, -1),
            new SymbolPosition(-1, 1),
            new SymbolPosition(-1, -1)
        };

        _positionsPerCluster = new List<List<SymbolPosition>>();
    }

    public override void Unload() {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {
        // The flag stays set until a forced placement is accepted.
        buttons.Add(debug.AddButton("SymbolClusters", () => { _forceTrigger = true; }));
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
        _triggered = false;
        // Cleared every board so an untriggered spin leaves no old positions for the view.
        _positionsPerCluster.Clear();

        if (ServerSpinsManager.UseServerSpins) {
            ServerSpin serverDataState = ServerSpinsManager.GetCurrentSpin();
            if (serverDataState._clusters != null && serverDataState._clusters.Count > 0) {
                for (int i = 0, end = serverDataState._clusters.Count; i < end; i++) {
                    _positionsPerCluster.Add(new List<SymbolPosition>());
                    for (int j = 0, end2 = serverDataState._clusters[i].Length; j < end2; j++) {
                        SymbolPosition pos = serverDataState._clusters[i][j];
                        // Every listed position gets the single server cluster symbol.
                        board[pos._reel][pos._position] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(serverDataState._clusterSymbol));
                        _positionsPerCluster[i].Add(pos);
                    }
                }

                _triggered = true;
                return;
            } else if (!_forceTrigger) {
                return;
            }
        }

        // If any listed mechanic already fired this spin, no clusters are added.
        for (int i = 0, end = _overridingMechanics.Length; i < end; i++) {
            if (_overridingMechanics[i]._triggered) {
                return;
            }
        }

        var results1 = _model.GetSpinResults(board);
        var summary1 = _model.GenerateSpinResultsSummary(spinType, results1, board);
        var spinData1 = new FullSpinData(summary1, results1, board);

        // && binds tighter than ||, so _forceTrigger alone is enough; otherwise both the pre-check
        // and the chance must pass. Random.value lies in [0,1], so a _percentChance of 0.25 passes
        // about one qualifying board in four.
        if (ReelSpinManager.instance.CheckSingleConditionBlock(_preMechanicCheck, spinData1) && Random.value < _percentChance || _forceTrigger) { 
            int currTries = 0;
            while (true) {
                SymbolValue replacementSymbol = _replacementSymbols.Next();
                List<int> clusterSizes = GetClusterSizes();
                SymbolSpriteData[][] newBoard = GetClusterPlacements(replacementSymbol, clusterSizes, board);

                var results2 = _model.GetSpinResults(newBoard);
                var summary2 = _model.GenerateSpinResultsSummary(spinType, results2, newBoard);
                var spinData2 = new FullSpinData(summary2, results2, newBoard);
                if (ReelSpinManager.instance.CheckSingleConditionBlock(_postConditionBlock, spinData2) || _forceTrigger) {
                    _triggered = true;
                    // Each reel reference is copied into the caller's array, so the caller sees
                    // the new board without the array itself being replaced.
                    for (int i = 0, end = board.Length; i < end; i++) {
                        board[i] = newBoard[i];
                    }
                    _triggered = true;
                    _triggeredSymbol = replacementSymbol;
                    _forceTrigger = false;
                    break;
                }
                currTries++;
                // The check runs after the increment, so _maxTries 3 allows four attempts.
                if (currTries > _maxTries) {
                    break;
                }
                // Each attempt appends to _positionsPerCluster, so it is cleared before retrying
                // to keep only the accepted attempt's positions.
                _positionsPerCluster.Clear();
            }
        }
    }

    /// <summary>
    /// Splits a total drawn from the bag into sizes in [_clusterMin, _clusterMax] without leaving a
    /// remainder between 1 and _clusterMin - 1. Example: min 3, max 4, total 7: drawing 4 leaves 3,
    /// then drawing 3 leaves 0, giving [4,3]. Total 5 can't be split, since 3 leaves 2 and 4 leaves
    /// 1. After 50 rejections a round restarts from the full total, and after 50 rounds it recurses
    /// to draw a new total.
    /// </summary>
    private List<int> GetClusterSizes() {
        int totalTries = 0;
        int startingClusterQty = _totalReplacementCount.Next();
        while (true) {
            int clusterQuantity = startingClusterQty;
            int tries = 0;
            List<int> res = new List<int>();
            while (true) {
                int value = Random.Range(_clusterMin, _clusterMax + 1);
                if (clusterQuantity - value == 0 || clusterQuantity - value >= _clusterMin) {
                    res.Add(value);
                    clusterQuantity -= value;
                    if (clusterQuantity == 0) {
                        return res;
                    }
                } else {
                    tries++;
                    if (tries > 50) {
                        break;
                    }
                    continue;
                }
            }
            totalTries++;
            if (totalTries > 50) {
                return GetClusterSizes();
            }
        }
    }

    private SymbolSpriteData[][] GetClusterPlacements(SymbolValue replacementSymbol, List<int> clusterSizes, SymbolSpriteData[][] oldBoard) {
        // The reel arrays are copied, so a placement that fails the post condition leaves
        // oldBoard as it was.
        SymbolSpriteData[][] newBoard = new SymbolSpriteData[oldBoard.Length][];
        for (int i = 0, end = oldBoard.Length; i < end; i++) {
            newBoard[i] = (SymbolSpriteData[])oldBoard[i].Clone();
        }

        // First we gotta find the correct positions (sorted by cluster) if we do this simultaneously with placing symbols, the found positions won't be as varied
        for (int i = 0, end = clusterSizes.Count; i < end; i++) {
            // Each cluster starts at one free cell and grows from it.
            List<SymbolPosition> clusterPositions = new List<SymbolPosition>();
            SymbolPosition currPos;
            int brokeCheck = 0;
            while (true) {
                // The position index is bounded by the first reel's length.
                currPos = new SymbolPosition(Random.Range(0, newBoard.Length), Random.Range(0, newBoard[0].Length));
                // Ensure the position doesn't already have a cluster.
                bool available = true;
                // Only the start cell is compared, with Equals, against cells recorded for earlier
                // clusters.
                if (_positionsPerCluster.Count > 0) {
                    for (int j = 0, end2 = _positionsPerCluster.Count; j < end2; j++) {
                        for (int k = 0, end3 = _positionsPerCluster[j].Count; k < end3; k++) {
                            if (_positionsPerCluster[j][k].Equals(currPos)) {
                                available = false;
                                break;
                            }
                        }
                        if (!available) { break; }
                    }
                }
                if (available) {
                    break;
                }
                brokeCheck++;
                // After 50 misses it logs on each further miss but keeps searching.
                if (brokeCheck > 50) {
                    ZENLANIX.Debug.LogError("CustomRandomSymbolClusters.OnAfterBoardGeneration: Cannot find a place to put the next cluster?? Something is probably broken.");
                }
            }
            clusterPositions.Add(currPos);

            // Counts the cells in this cluster, starting with the start cell.
            int numClusters = 1;
            List<SymbolPosition> nextUp = new List<SymbolPosition>(_directionalSteps);
            bool useDiagonal = false;
            while (numClusters < clusterSizes[i]) {
                // A size of 4 first tries a 2x2 square. Example: start (2,1) with step (1,-1)
                // needs (3,0), (3,1) and (2,0). The two side cells share one coordinate with each
                // of two on-board cells, so they are on the board too. After all four diagonals
                // fail, useDiagonal switches to the line branch.
                if (clusterSizes[i] == 4 && !useDiagonal) { // 2x2 Square
                    List<SymbolPosition> remainingDiagonals = new List<SymbolPosition>(_diagonalSteps);
                    while (true) {
                        SymbolPosition step = remainingDiagonals[Random.Range(0, remainingDiagonals.Count)];
                        SymbolPosition stepPosition = currPos + step;
                        if (stepPosition.IsValidOnBoard(newBoard)) {
                            if (newBoard[stepPosition._reel][stepPosition._position]._symbolValue != replacementSymbol) {
                                // Check for square
                                SymbolPosition posButNotDiagonal1 = new SymbolPosition(currPos._reel + step._reel, currPos._position);
                                SymbolPosition posButNotDiagonal2 = new SymbolPosition(currPos._reel, currPos._position + step._position);
                                if (newBoard[posButNotDiagonal1._reel][posButNotDiagonal1._position]._symbolValue != replacementSymbol && newBoard[posButNotDiagonal2._reel][posButNotDiagonal2._position]._symbolValue != replacementSymbol) {
                                    clusterPositions.Add(stepPosition);
                                    clusterPositions.Add(posButNotDiagonal1);
                                    clusterPositions.Add(posButNotDiagonal2);
                                    numClusters += 3;
                                    break;
                                }
                            }
                        }
                        remainingDiagonals.Remove(step);
                        if (remainingDiagonals.Count == 0) {
                            useDiagonal = true;
                            break;
                        }
                        continue;
                    }
                } else { // 1x3 or 1x4
                    // currPos never moves, so every added cell is a neighbour of the start cell.
                    // Each of the four steps is tried once, so a cluster holds at most 5 cells and
                    // ends smaller than requested when the steps run out.
                    SymbolPosition step = nextUp[Random.Range(0, nextUp.Count)];
                    SymbolPosition stepPosition = currPos + step;
                    if (stepPosition.IsValidOnBoard(newBoard)) {
                        if (newBoard[stepPosition._reel][stepPosition._position]._symbolValue != replacementSymbol) {
                            clusterPositions.Add(stepPosition);
                            numClusters++;
                        }
                    }
                    nextUp.Remove(step);
                    if (nextUp.Count == 0) { break; }
                }
            }

            _positionsPerCluster.Add(clusterPositions);
        }

        // Now that we have the positions, we can actually place them.
        for (int i = 0, end = _positionsPerCluster.Count; i < end; i++) {
            for (int j = 0, end2 = _positionsPerCluster[i].Count; j < end2; j++) {
                SymbolPosition pos = _positionsPerCluster[i][j];
                newBoard[pos._reel][pos._position] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(replacementSymbol));
            }
        }

        return newBoard;
    }
}
