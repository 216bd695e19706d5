using System.Collections.Generic;

/// <summary>
/// Transforms symbols on the final board: when a _triggerSymbol lands, every _symbol on the board
/// becomes _replaceSymbol before the spin is evaluated. _swapPositions lists the cells that changed
/// this spin; AlteredBeastMechanicView shows the transformation there.
/// </summary>
public sealed class AlteredBeastMechanic : CustomMechanics
{
	public SymbolValue _triggerSymbol = SymbolValue.Hi_Bonus;
	public SymbolValue _symbol;
	public SymbolValue _replaceSymbol;

	public List<SymbolPosition> _swapPositions { get; private set; }

	private SymbolCollectionManagerModel _scmm;

	protected override void Init()
	{
		_scmm = _model._symbolCollectionManagerModel;
		_swapPositions = new List<SymbolPosition>();
		_scmm.OnAfterBoardGeneration += OnAfterBoardGeneration;
	}

	public override void Unload()
	{
		_scmm.OnAfterBoardGeneration -= OnAfterBoardGeneration;
	}

	void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
	{
		if (phase != BoardGenerationPhase.Final)
		{
			return;
		}
		_swapPositions = new List<SymbolPosition>();
		_triggered = false;
		if (SlotMachineSpinResolverModel.GetSymbolPositions(_triggerSymbol, board).Count == 0)
		{
			return;
		}

		_swapPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_symbol, board);
		foreach (SymbolPosition pos in _swapPositions)
		{
			_scmm.ReplaceExistingSymbolValueInFinalBoard(pos._reel, pos._position, new SymbolSpriteData(_scmm.GetSpriteIdForSymbolId(_replaceSymbol)));
		}
		_triggered = _swapPositions.Count > 0;
	}
}
