// Part of the stand-in for the game's own server: the spin outcomes it hands out with a save's
// answer when the save asks for them (RemoteSaves sends "spins": a theme's spin id, or "all").
// Each block is drawn for the themes the host has added: random stops, weighed as the theme's
// tuning weighs them, on its base reel strips for paid spins, and after a paid spin that lands the
// free-spins scatters, the free spins it awards (and any they retrigger) on its free reel strips,
// chained behind it. Each spin carries the win ratio its board pays (line wins from the left with
// substitutes, and scatters), which the game checks against its own evaluation. The tuning is read
// by the game's own parser (SlotMachineSpinResolverModel.LoadDataNew) and its matching rule
// (CanSubstitute), the block is laid out as ServerSpin reads it and ends with the game's own
// checksum (ServerSpin.CreateChecksumFromMemoryStream).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		class SpinTheme
		{
			public SlotMachineSpinResolverModel rules;
			public ReelsConfig.Reel[] window;
			public int scatterWinCount;
			public int scatterWinCountFreeSpins;
		}

		readonly Dictionary<string, SpinTheme> _spinThemes = new Dictionary<string, SpinTheme>();

		/// <summary>
		/// Where the stops are drawn from; a test may seed it.
		/// </summary>
		public Random Draws = new Random();

		/// <summary>
		/// Paid spins in a block (each with the free spins it awards).
		/// </summary>
		const int PaidSpinsPerBlock = 500;

		/// <summary>
		/// Adds a theme whose spins the server draws, from its tuning and its reels' layout (the
		/// window on each reel starts past the symbols above it). Called on the game's thread.
		/// </summary>
		public void AddTheme(SlotMachineThemeConfig theme, ReelsConfig reels)
		{
			var spinTheme = new SpinTheme
			{
				rules = new SlotMachineSpinResolverModel(null),
				window = reels._Reels,
				scatterWinCount = theme._scatterWinCount,
				scatterWinCountFreeSpins = theme._scatterWinCountFreeSpins,
			};
			spinTheme.rules.LoadDataNew(theme);
			lock (_lock)
			{
				_spinThemes[theme._serverSpinId] = spinTheme;
			}
		}

		/// <summary>
		/// A block for each theme asked for ("all" is every theme), in Base64 by theme spin id.
		/// </summary>
		JObject Spins(string themeId)
		{
			var spins = new JObject();
			foreach (KeyValuePair<string, SpinTheme> pair in _spinThemes)
			{
				if (themeId == "all" || themeId == pair.Key)
				{
					spins[pair.Key] = Convert.ToBase64String(Block(pair.Value));
				}
			}
			return spins;
		}

		byte[] Block(SpinTheme theme)
		{
			var block = new MemoryStream();
			for (int i = 0; i < PaidSpinsPerBlock; i++)
			{
				int freeSpins = WriteSpin(block, theme, true);
				while (freeSpins > 0)
				{
					freeSpins += WriteSpin(block, theme, false) - 1;
				}
			}
			ServerSpin.CreateChecksumFromMemoryStream(block);
			return block.ToArray();
		}

		/// <summary>
		/// Draws one spin and writes it: the paid flag (no extra data blocks), a stop for each reel,
		/// the win ratio in hundredths, the free spins and bonus games it awards. Returns the free
		/// spins.
		/// </summary>
		int WriteSpin(MemoryStream block, SpinTheme theme, bool paid)
		{
			SlotMachineSpinResolverModel.NamedReels reels = paid || theme.rules._reelsFreeSpins == null ? theme.rules._reelsNormal : theme.rules._reelsFreeSpins;
			int numReels = reels._reelsOrder.Count;
			var board = new SymbolValue[numReels][];
			block.WriteByte((byte)(paid ? 0x80 : 0));
			for (int reel = 0; reel < numReels; reel++)
			{
				List<SymbolValue> strip = reels._reelsOrder[reel];
				int stop = Draw(reels._reelsWeights[reel]);
				block.WriteByte((byte)stop);
				board[reel] = new SymbolValue[theme.window[reel]._NumSymbolsVisible];
				for (int row = 0; row < board[reel].Length; row++)
				{
					board[reel][row] = strip[(stop + theme.window[reel]._ExtraSymbolsTop + row) % strip.Count];
				}
			}

			int freeSpins;
			int bonusGames;
			double ratio = (LinePays(theme.rules, board) + ScatterPays(theme, board, paid, out freeSpins, out bonusGames)) / theme.rules._numPayLines;
			block.Write(BitConverter.GetBytes((ushort)Math.Min(Math.Round(ratio * 100.0), 65535.0)), 0, 2);
			block.WriteByte((byte)freeSpins);
			block.WriteByte((byte)(bonusGames & 0x7F));
			return freeSpins;
		}

		int Draw(List<int> weights)
		{
			int total = 0;
			weights.ForEach(w => total += w);
			int pick = Draws.Next(total);
			for (int i = 0; i < weights.Count; i++)
			{
				pick -= weights[i];
				if (pick < 0)
				{
					return i;
				}
			}
			return weights.Count - 1;
		}

		/// <summary>
		/// The best paytable line win of each payline, in line bets: a symbol's run from the first
		/// reel (or its count anywhere on the line, for OnAny), substitutes counting for it, with at
		/// least one of its own.
		/// </summary>
		static double LinePays(SlotMachineSpinResolverModel rules, SymbolValue[][] board)
		{
			double total = 0;
			foreach (int[] payline in rules._payLines)
			{
				double best = 0;
				foreach (PayoutTable.Entry entry in rules._payoutTable._payOuts)
				{
					SymbolValue symbol = entry._source._symbol;
					if (entry._source._type != PayoutTable.Source.Type.SymbolValue || rules._scatterMatchData.GetInfo(symbol) != null)
					{
						continue;
					}
					int count = 0;
					bool own = false;
					for (int reel = 0; reel < Math.Min(payline.Length, board.Length); reel++)
					{
						SymbolValue cell = board[reel][payline[reel]];
						if (cell == symbol || rules.CanSubstitute(cell, symbol, reel))
						{
							own |= cell == symbol;
							count++;
						}
						else if (entry._detectionMode == PayoutTable.DetectionMode.OnLeft)
						{
							break;
						}
					}
					if (own)
					{
						best = Math.Max(best, entry.GetPayout(count));
					}
				}
				total += best;
			}
			return total;
		}

		/// <summary>
		/// Scatter wins in line bets; the free spins (5 and one for each scatter past the count that
		/// wins them) and bonus games that the scatters award.
		/// </summary>
		static double ScatterPays(SpinTheme theme, SymbolValue[][] board, bool paid, out int freeSpins, out int bonusGames)
		{
			double total = 0;
			freeSpins = 0;
			bonusGames = 0;
			foreach (SlotMachineSpinResolverModel.ScatterMatchInfo info in theme.rules._scatterMatchData._symbols)
			{
				int count = 0;
				foreach (SymbolValue[] reel in board)
				{
					count += Array.FindAll(reel, s => s == info._symbol).Length;
				}
				if (count == 0 || count < Math.Min(info._numRequiredForPayout, info._numRequiredForFeature))
				{
					continue;
				}
				PayoutTable.Entry entry = theme.rules._payoutTable.GetPayout(info._symbol);
				if (entry != null)
				{
					total += entry.GetPayout(count);
				}
				if (count >= info._numRequiredForFeature)
				{
					if (info._symbol == SymbolValue.Hi_Scatter)
					{
						freeSpins += SlotMachineModel.FREE_SPINS + Math.Max(count - (paid ? theme.scatterWinCount : theme.scatterWinCountFreeSpins), 0);
					}
					else if (info._symbol == SymbolValue.Hi_Bonus)
					{
						bonusGames++;
					}
				}
			}
			return total;
		}
	}
}
