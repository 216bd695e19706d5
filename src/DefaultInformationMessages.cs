/*
 * Holds a default set of information messages as an asset. Each entry pairs a text template with
 * the event that shows it, an optional condition with its arguments, and a storage kind for
 * choosing among messages.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds an editor menu entry that creates this asset.
/// </summary>
[CreateAssetMenu]
public class DefaultInformationMessages : ScriptableObject
{
	/// <summary>
	/// Edited per asset in the inspector; the constructor only seeds it.
	/// </summary>
	public List<InformationMessage> _defaultMessages;

	/// <summary>
	/// Unity runs this constructor when an instance is created, so a new asset starts with these
	/// entries, while the values saved in an existing asset replace them when it loads.
	/// </summary>
	public DefaultInformationMessages()
	{
		// Texts may hold placeholders in %NAME% form, some of them wrapped in square brackets, and
		// are stored as written. Events are combined with |, as in OnWin | OnWinFS, so one message
		// can serve both. Only some entries set _arg1 and _arg2, which pair with their condition,
		// for example a count and a SymbolValue for NumberOfSymbolsEqualTo.
		_defaultMessages = new List<InformationMessage>
		{
			new InformationMessage
			{
				// Entries run in groups by event: a load message, then the no-win messages, a
				// ShuffleBag pair for spins, and last the win messages.
				_text = "Playing [%MAX_LINES%] [%LINE_TYPE%] - Good Luck!",
				_showEvent = InformationMessage.ShowEvent.OnLoad,
				_storage = InformationMessage.Storage.ShuffleBag
			},
			new InformationMessage
			{
				_text = "Bet %TOURNEY_MIN_BET% or above to win Jackpot",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.ShowProgressiveDetails,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "3+ %SCATTER% awards FREE SPINS!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.NumberOfSymbolsEqualTo,
				_arg1 = 2,
				_arg2 = SymbolValue.Hi_Scatter,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "3+ %BONUS% awards the [%BONUS_GAME%] BONUS!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.NumberOfSymbolsEqualTo,
				_arg1 = 2,
				_arg2 = SymbolValue.Hi_Bonus,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "%WILD% substitutes for other symbols!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.NumberOfSymbolsGreaterThan,
				_arg1 = 0,
				_arg2 = SymbolValue.Hi_Wild,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "Spin to Win!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.BettingMax,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "Bigger Bets Level Up Faster!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.LevelUpPercentGreaterThan,
				_arg1 = 0.75f,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "Bet Big to Win Big!",
				_showEvent = InformationMessage.ShowEvent.OnNoWin,
				_condition = InformationMessage.Condition.NotBettingMax,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "Bet Big! Win Big!",
				_showEvent = InformationMessage.ShowEvent.OnSpin,
				_storage = InformationMessage.Storage.ShuffleBag
			},
			new InformationMessage
			{
				_text = "Good Luck!",
				_showEvent = InformationMessage.ShowEvent.OnSpin,
				_storage = InformationMessage.Storage.ShuffleBag
			},
			new InformationMessage
			{
				_text = "3+ %BONUS% awards the [%BONUS_GAME%] BONUS!",
				_showEvent = InformationMessage.ShowEvent.OnWin | InformationMessage.ShowEvent.OnWinFS,
				_condition = InformationMessage.Condition.BonusGamePlaysGreaterThan,
				_arg1 = 0,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "%SCATTER_NUM%x %SCATTER% awards FREE SPINS!",
				_showEvent = InformationMessage.ShowEvent.OnWin | InformationMessage.ShowEvent.OnWinFS,
				_condition = InformationMessage.Condition.FreeSpinsWonGreaterThan,
				_arg1 = 0,
				_storage = InformationMessage.Storage.OrderedList
			},
			new InformationMessage
			{
				_text = "Win [%TOTAL_WIN_AMOUNT%]: [%MULTIPLIER_PREFIX%][%SYMBOL_COUNT%] of a Kind [%SYMBOL_NAME%] pays [%WIN_AMOUNT%][%RESULT_NUM_WAYS_SUFFIX%]",
				_showEvent = InformationMessage.ShowEvent.OnWin | InformationMessage.ShowEvent.OnWinFS,
				_condition = InformationMessage.Condition.PayoutGreaterThan,
				_arg1 = 0,
				_storage = InformationMessage.Storage.OrderedList
			}
		};
	}
}
