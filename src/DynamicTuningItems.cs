/// <summary>
/// The slots of DynamicTuningManager._onSlotMachineSpin: slot 0 is the DynamicTuningFeatureManager,
/// slot 1 the forced win that SymbolCollectionManagerModel hooks in.
/// </summary>
public enum DynamicTuningItems
{
	Feature,
	ForceWin,
}
