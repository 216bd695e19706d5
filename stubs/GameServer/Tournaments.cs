// Part of the stand-in for the game's own server: its tournaments. The host adds a tournament
// (AddTournament: its key, theme, start and end, minimum bet, lock level, prize pool and payout
// levels); the server keeps the scores posted to it. The list hands out the tournaments running
// now, each with the caller's score, bet and rank (ranks count from 0, as the game reads them) and
// the number of players, hashed as the game checks it. A posted score answers the ranks around the
// player's; a final score answers the player's rank and prize, final only once the tournament has
// ended, with the prize's coin and XP gifts (Tournament.GetCoinGiftGuid/GetXpGiftGuid), claimed
// once the game has claimed them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		class Score
		{
			public string guid;
			public double score;
			public double bet;
		}

		class TournamentEntry
		{
			public Tournament data;
			public DateTime start;
			public DateTime end;
			public TournamentPayoutLevel[] payouts;
			public readonly List<Score> scores = new List<Score>();
		}

		readonly Dictionary<string, TournamentEntry> _tournaments = new Dictionary<string, TournamentEntry>();

		/// <summary>
		/// Adds a tournament on a theme, running from start to end (UTC); payouts give the coins, XP
		/// and trophies for a range of places (from 1). Answers the tournament's data, which the host
		/// may add to before the game lists it.
		/// </summary>
		public Tournament AddTournament(string key, string theme, DateTime start, DateTime end, double minBetAmount, int unlockLevel, ulong prizePool, params TournamentPayoutLevel[] payouts)
		{
			var data = new Tournament
			{
				key = key,
				name = theme,
				displayName = theme,
				theme = theme,
				supportedThemes = theme,
				durationMinutes = (end - start).TotalMinutes,
				minBetAmount = minBetAmount,
				unlockLevel = unlockLevel,
				prizePool = prizePool,
			};
			lock (_lock)
			{
				_tournaments[key] = new TournamentEntry { data = data, start = start, end = end, payouts = payouts };
			}
			return data;
		}

		/// <summary>
		/// The score and bet kept for a player in a tournament, or null.
		/// </summary>
		public double[] GetScore(string key, string guid)
		{
			lock (_lock)
			{
				TournamentEntry entry;
				Score score = _tournaments.TryGetValue(key, out entry) ? entry.scores.FirstOrDefault(s => s.guid == guid) : null;
				return score == null ? null : new[] { score.score, score.bet };
			}
		}

		string Tournaments(string route, Dictionary<string, string> form)
		{
			if (route == "Tournaments/List")
			{
				return TournamentList(Decode(form, "_guid"));
			}
			TournamentEntry entry;
			if (!_tournaments.TryGetValue(Field(form, "k") ?? "", out entry))
			{
				return null;
			}
			switch (route)
			{
				case "Tournaments/Payouts":
					return Json(JArray.FromObject(entry.payouts));
				case "Tournaments/Results":
					return Json(Ranks(entry, Decode(form, "_guid"), Int(form, "before"), Int(form, "after")));
				case "Tournaments/PostScore":
					return PostScore(entry, form);
				case "Tournaments/PostProgressiveScore":
					return Json(Hashed(new ProgressiveTournamentResponse { p = (ulong)entry.scores.Sum(s => s.bet), rid = Int(form, "rid") }));
				default:
					return null;
			}
		}

		string TournamentList(string guid)
		{
			DateTime now = DateTime.UtcNow;
			var list = new JArray();
			foreach (TournamentEntry entry in _tournaments.Values)
			{
				if (entry.start > now || entry.end <= now)
				{
					continue;
				}
				Tournament data = entry.data;
				List<Score> ordered = Ordered(entry);
				int index = ordered.FindIndex(s => s.guid == guid);
				data.startSeconds = (entry.start - now).TotalSeconds;
				data.endSeconds = (entry.end - now).TotalSeconds;
				data.numPlayers = (ulong)ordered.Count;
				data.yourRank = index < 0 ? ordered.Count : index;
				data.yourScore = index < 0 ? 0 : ordered[index].score;
				data.yourBet = index < 0 ? 0 : ordered[index].bet;
				list.Add(Hashed(data));
			}
			return Json(list);
		}

		static List<Score> Ordered(TournamentEntry entry)
		{
			return entry.scores.OrderByDescending(s => s.score).ToList();
		}

		/// <summary>
		/// Ranks around the guid's: before above it and after below it, numbered from 0.
		/// </summary>
		static JArray Ranks(TournamentEntry entry, string guid, int before, int after)
		{
			List<Score> ordered = Ordered(entry);
			int index = Math.Max(0, ordered.FindIndex(s => s.guid == guid));
			var ranks = new JArray();
			for (int i = Math.Max(0, index - before); i < ordered.Count && i <= index + after; i++)
			{
				ranks.Add(new JObject { ["g"] = ordered[i].guid, ["s"] = ordered[i].score, ["r"] = i });
			}
			return ranks;
		}

		TournamentPayoutLevel Payout(TournamentEntry entry, int rank)
		{
			return entry.payouts.FirstOrDefault(level => (ulong)rank + 1 >= level.p[0] && (ulong)rank + 1 <= level.p[1]);
		}

		/// <summary>
		/// Keeps the player's score and bet; a score that is not final is taken only while the
		/// tournament runs.
		/// </summary>
		string PostScore(TournamentEntry entry, Dictionary<string, string> form)
		{
			DateTime now = DateTime.UtcNow;
			bool final = Field(form, "final") == "1";
			if (now < entry.start || (!final && now >= entry.end))
			{
				return null;
			}
			string guid = Field(form, "g");
			Score score = entry.scores.FirstOrDefault(s => s.guid == guid);
			if (score == null)
			{
				score = new Score { guid = guid };
				entry.scores.Add(score);
			}
			score.score = double.Parse(Field(form, "s"));
			score.bet = double.Parse(Field(form, "b"));
			int rank = Ordered(entry).IndexOf(score);
			TournamentPayoutLevel payout = Payout(entry, rank);

			if (!final)
			{
				return Json(new JObject
				{
					["r"] = Ranks(entry, guid, 3, 3),
					["p"] = entry.data.prizePool,
					["c"] = entry.scores.Count,
					["e"] = (entry.end - now).TotalSeconds,
					["k"] = entry.data.key,
					["w"] = payout == null ? 0 : payout.c,
				});
			}

			var result = new TournamentUserScore { guid = guid, key = entry.data.key, score = score.score, rank = rank, final = now >= entry.end, machine = entry.data.theme, displayName = entry.data.displayName, rid = Int(form, "rid") };
			if (result.final && payout != null)
			{
				result.coinPrize = payout.c;
				result.xpPrize = payout.x;
				result.trophies = payout.t;
				Player player;
				_players.TryGetValue(guid, out player);
				var gifts = new FreeGiftResponse { freeGifts = new List<FreeGifts>() };
				gifts.freeGifts.Add(Gift(player, Tournament.GetCoinGiftGuid(entry.data.key), TreasurePrizeType.CoinVariableAmount, payout.c));
				gifts.freeGifts.Add(Gift(player, Tournament.GetXpGiftGuid(entry.data.key), TreasurePrizeType.ExperienceVariableAmount, payout.x));
				result.gifts = JsonFx.Json.JsonWriter.Serialize(gifts);
			}
			return Json(Hashed(result));
		}

		static FreeGifts Gift(Player player, string giftGuid, TreasurePrizeType type, ulong quantity)
		{
			return new FreeGifts
			{
				guid = player == null ? null : player.guid,
				giftGuid = giftGuid,
				prizeId = (int)type,
				quantity = quantity,
				isTournament = true,
				claimed = player != null && player.claimedGifts.Contains(giftGuid),
			};
		}
	}
}
