/*
 * Replaces mystery symbols per reel set, choosing the value by the game type reported by
 * CustomGameTypeWeights. At Init each entry is parsed either into a plain list holding one symbol
 * per game type or into one weighted bag per game type column, and the map gets a random initial
 * value. Before each board GenerateNewMysts rewrites the map for the current reel set, or copies
 * server values when spins come from the server.
 */
using System;
using System.Collections.Generic;
using FC;
using UnityEngine;

public class CustomSymbolReplacementByGameType : CustomSymbolReplacementBase
{
    [Serializable]
    public class GameModeReplacementData
    {
        public SlotMachineSpinResolverModel.NamedReelsType _gameMode;
        public SymbolValue[] _mysterySymbols;
        /// <summary>
        /// True reads the raw list field, one symbol name per line indexed by game type; false
        /// reads the tab-delimited weights field instead.
        /// </summary>
        public bool _oneValuePerGameType;

        [TextArea]
        public string _symbolValuePerGameTypeRaw;

        [TextArea]
        public string _weightsPerGameTypeRaw;

        [HideInInspector]
        public List<WeightedItems<SymbolValue>> _shuffleBagPerGameType;  //shuflebag per gametype

        [HideInInspector]
        public List<SymbolValue> _symbolValuePerGameType; // one symbolValue per game type

    }

    public GameModeReplacementData[] _gameModeReplacementData;

    private Dictionary<SlotMachineSpinResolverModel.NamedReelsType, GameModeReplacementData> _typeToReplacementData;

    private CustomGameTypeWeights _gameTypes;


    protected override void Init()
    {
        base.Init();

        ParseData();

        _gameTypes = _model.GetCustomMechanics<CustomGameTypeWeights>();

        if (_gameTypes == null) {
            FC.Debug.LogError("CustomSymbolReplacementByGameType.Init: Requires CustomGameTypeWeights, check priority if component is added.");
        }
    }


    private void ParseData()
    {
        _typeToReplacementData = new Dictionary<SlotMachineSpinResolverModel.NamedReelsType, GameModeReplacementData>();

        _overrideSymbols = new Dictionary<SymbolValue, SymbolValue>();

        for (int i = 0, c = _gameModeReplacementData.Length; i < c; ++i) {
            GameModeReplacementData data = _gameModeReplacementData[i];


            if (data._oneValuePerGameType) {
                data._symbolValuePerGameType = new List<SymbolValue>();

                string[] lines = data._symbolValuePerGameTypeRaw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < lines.Length; ++j) {
                    SymbolValue sv = SlotMachineSpinResolverModel.StringToSymbolValue(lines[j]);

                    data._symbolValuePerGameType.Add(sv);
                }


                for (int j = 0; j < data._mysterySymbols.Length; ++j) {
                    if (!_overrideSymbols.ContainsKey(data._mysterySymbols[j])) {
                        // Only the first entry naming a mystery symbol sets its initial value,
                        // picked uniformly from the list.
                        _overrideSymbols.Add(data._mysterySymbols[j], data._symbolValuePerGameType[UnityEngine.Random.Range(0, data._symbolValuePerGameType.Count)]);
                    }
                }
            } else {
                data._shuffleBagPerGameType = new List<WeightedItems<SymbolValue>>();

                string[] lines = data._weightsPerGameTypeRaw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);

                for (int l = 0; l < lines.Length; ++l) {
                    // tab delimited     SymbolValue + base + freespins + extra weights
                    string[] data_and_weights = lines[l].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);

                    SymbolValue newSymbol = SlotMachineSpinResolverModel.StringToSymbolValue(data_and_weights[0]);


                    for (int k = 1; k < data_and_weights.Length; ++k) {
                        if (data._shuffleBagPerGameType.Count <= k - 1) {
                            data._shuffleBagPerGameType.Add(new WeightedItems<SymbolValue>());
                        }

                        data._shuffleBagPerGameType[k - 1].Add(newSymbol, Int32.Parse(data_and_weights[k]));
                    }
                }



                for (int j = 0; j < data._mysterySymbols.Length; ++j) {
                    if (!_overrideSymbols.ContainsKey(data._mysterySymbols[j])) // don't overwrite LO or FS
                    {
                        // The initial value is drawn from bag 0, the first weight column.
                        _overrideSymbols.Add(data._mysterySymbols[j], data._shuffleBagPerGameType[0].GetRandomItem());
                    }
                }
            }


            // Dictionary.Add throws on a second entry for the same game mode.
            _typeToReplacementData.Add(data._gameMode, data);
        }

        // Must follow filling the map so the sorted key list matches the order of the server
        // replacements.
        SetupSortedReplacements();
    }


    public override void GenerateNewMysts()
    {
        if (ServerSpinsManager.UseServerSpins) {
            GetServerSpinMysts();
        } else {
            SlotMachineSpinResolverModel.NamedReelsType currentGameMode = _model._symbolCollectionManagerModel.GetReelsConfig()._reelName;

            GameModeReplacementData replacementData;

            // The game type is the index into both the per-type list and the bag list, so type 1
            // reads the second line or the second weight column.
            int gameId = _gameTypes.GameType;

            // A reel set with no entry leaves the map as it was on the previous board.
            if (_typeToReplacementData.TryGetValue(currentGameMode, out replacementData)) {
                for (int i = 0, c = replacementData._mysterySymbols.Length; i < c; ++i) {
                    SymbolValue mysterySV = replacementData._mysterySymbols[i];
                    SymbolValue result;

                    // One-value mode gives every mystery of the set the same symbol; bag mode
                    // draws each one independently, so they can differ.
                    if (replacementData._oneValuePerGameType) {
                        result = replacementData._symbolValuePerGameType[gameId];
                    } else {
                        result = replacementData._shuffleBagPerGameType[gameId].GetRandomItem();
                    }

                    _overrideSymbols[mysterySV] = result;
                }
            }
        }
    }


    protected override SymbolValue GetReplacement(SymbolValue old, int reel)
    {
        if (_overrideSymbols.ContainsKey(old)) {
            return _overrideSymbols[old];
        }


        // Unknown symbols are logged and returned unchanged.
        FC.Debug.LogError("CustomSymbolReplacement.GetReplacement: No Replacement found for " + old);

        return old;
    }
}
