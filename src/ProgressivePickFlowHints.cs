/*
 * Shows scripted hint texts during a progressive pick game. Start finds the sibling game and
 * subscribes to its pick and round-start events. For each configured entry whose event, prize
 * type, round and counter match, the handlers fill in placeholders and send the text to the hint
 * box or the middle text box. Pick counts per prize type build up for the component's whole
 * lifetime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressivePickFlowHints : MonoBehaviour
{

	[Serializable]
	public class EventParams
	{
		public GameEvent gameEvent;
		public ProgressivePick.PrizeType prizeType;
		public int counter;
		public int arg1;
		public string text;
		public AnimatedTextBox animatedTextBox;

		/// <summary>
		/// Substituted text goes into a copy, so the template stays intact for later events.
		/// </summary>
		public EventParams CloneWithText(string text)
		{
			return new EventParams()
			{
				gameEvent = gameEvent,
				prizeType = prizeType,
				counter = counter,
				arg1 = arg1,
				text = text,
				animatedTextBox = animatedTextBox
			};
		}
	}

	ProgressivePickGame _game;
	
	/// <summary>
	/// Running pick counts per prize type; nothing here resets them, so counters match totals since
	/// Start, not per round.
	/// </summary>
	int _coinsCount,_skullCount,_multiplierCount;

	public List<EventParams> _params = new List<EventParams>();
	
	void Start()
	{
		_game = GetComponent<ProgressivePickGame>();
		if (_game == null)
		{
			FC.Debug.LogError("Progressive pick not found.");
			return;
		}
		
		_game.OnChestPick += OnChestPick;
		_game.OnRoundStart += OnRoundStart;

		// OnStart entries are rewritten in place because they are used only in this loop.
		foreach (var param in _params)
		{
			if (param.gameEvent == GameEvent.OnStart)
			{
				var t = param.text.Replace("%COIN%", coinPrizeName);
				t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
				param.text = t;
				ShowHint(param);
			}
		}
	}

	void OnChestPick(ProgressivePickGame game, ProgressivePickChest chest, ProgressivePick.PickChestPrize prize, double prizeAmount)
	{
		// Counts rise before matching, so a counter of 1 fires on the first pick of that type.
		if (prize._type == ProgressivePick.PrizeType.Coins)
		{
			_coinsCount++;
		}
		else if (prize._type == ProgressivePick.PrizeType.Skull)
		{
			_skullCount++;
		}
		else if (prize._type == ProgressivePick.PrizeType.Multiplier)
		{
			_multiplierCount++;
		}
		
		
		foreach (var param in _params)
		{
			if (param.gameEvent == GameEvent.OnPick)
			{
				// An entry must have the same prize type. A counter of -1 matches every pick; any
				// other value matches only when the running count equals it, e.g. 3 fires on the
				// third coin pick. Skull entries are shown without substitution.
				if (prize._type == param.prizeType)
					if (prize._type == ProgressivePick.PrizeType.Coins)
					{
						if (param.counter == _coinsCount || param.counter == -1)
						{
							// cash grew
							var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
							t = t.Replace("%COIN%", coinPrizeName);
							t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
							ShowHint(param.CloneWithText(t));
						}
					}
					else if (prize._type == ProgressivePick.PrizeType.Skull)
					{
						if (param.counter == _skullCount || param.counter == -1)
						{
							// cash finished/failed
							ShowHint(param);
						}
					}
					else if (prize._type == ProgressivePick.PrizeType.Multiplier)
					{
						if (param.counter == _multiplierCount || param.counter == -1)
						{
							// cash multiplied
							var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
							t = t.Replace("%COIN%", coinPrizeName);
							t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
							t = t.Replace("%MULTIPLIER%", prize._multiplier.ToString("N0"));
							ShowHint(param.CloneWithText(t));
						}
					}
					else if (prize._type == default(ProgressivePick.PrizeType) && param.counter == -1)
					{
						var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
						t = t.Replace("%COIN%", coinPrizeName);
						t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
						ShowHint(param.CloneWithText(t));
					}
					else if (prize._type == ProgressivePick.PrizeType.RevealAll && param.counter == -1)
					{
						// revealed
						var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
						t = t.Replace("%COIN%", coinPrizeName);
						t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
						ShowHint(param.CloneWithText(t));
					}
			}
			else if (param.gameEvent == GameEvent.OnPickForRound)
			{
				// Here arg1 holds the round number the entry applies to.
				if (param.arg1 == game.currentRound)
				{
					if (prize._type == param.prizeType)
					{
						if (prize._type == ProgressivePick.PrizeType.Coins)
						{
							if (param.counter == _coinsCount || param.counter == -1)
							{
								// cash grew
								var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
								t = t.Replace("%COIN%", coinPrizeName);
								t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
								ShowHint(param.CloneWithText(t));
							}
						}
						else if (prize._type == ProgressivePick.PrizeType.Skull)
						{
							if (param.counter == _skullCount || param.counter == -1)
							{
								// cash finished/failed
								ShowHint(param);
							}
						}
						else if (prize._type == default(ProgressivePick.PrizeType) && param.counter == -1)
						{
							var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
							t = t.Replace("%COIN%", coinPrizeName);
							t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
							ShowHint(param.CloneWithText(t));
						}
						else if (prize._type == ProgressivePick.PrizeType.RevealAll && param.counter == -1)
						{
							// revealed
							var t = param.text.Replace("%amount%", prizeAmount.ToString("N0"));
							t = t.Replace("%COIN%", coinPrizeName);
							t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
							ShowHint(param.CloneWithText(t));
						}
					}
				}
			}
		}
	}

	void OnRoundStart(ProgressivePickGame game)
	{
		foreach (var param in _params)
		{
			if (param.gameEvent == GameEvent.OnRoundStart)
			{
				// For OnRoundStart, the counter field holds the round number to match, and %round%
				// is replaced by that round.
				if (param.counter == game.currentRound)
				{
					var t = param.text.Replace("%round%", game.currentRound.ToString());
					t = t.Replace("%COIN%", coinPrizeName);
					t = t.Replace("%COIN_EMPTY%", coinPrizeNameOrEmpty);
					ShowHint(param.CloneWithText(t));
				}
			}
		}
	}

	/// <summary>
	/// Both boxes are reached through the game found in Start; if none was found, no events were
	/// subscribed.
	/// </summary>
	private void ShowHint(EventParams param)
	{
		string text = param.text;
		// Any other box value shows nothing.
		if (param.animatedTextBox == AnimatedTextBox.Hint)
		{
			_game.SetHintText(text);
		}
		else if (param.animatedTextBox == AnimatedTextBox.Middle)
		{
			_game.ShowMiddleText(text);
		}
	}

	/// <summary>
	/// %COIN% and %COIN_EMPTY% both resolve to the same literal.
	/// </summary>
	private string coinPrizeName
	{
		get
		{
			return "COIN";
		}
	}

	private string coinPrizeNameOrEmpty
	{
		get
		{
			return "COIN";
		}
	}

	public enum GameEvent
	{
		OnStart,
		OnPick,
		OnRoundStart,
		OnPickForRound,
	}
	
	public enum AnimatedTextBox
	{
		Hint,
		Middle,
	}
}
