// Part of the stand-in for the game's own server: the free gifts. The host or a test adds a gift
// (AddGift: its guid, prize type, quantity and description); a save that asks for gifts is answered
// with every gift added, each marked claimed once the player has claimed it (ClaimGift).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		readonly List<FreeGifts> _gifts = new List<FreeGifts>();

		/// <summary>
		/// Adds a gift that every player is handed until they claim it.
		/// </summary>
		public void AddGift(string giftGuid, TreasurePrizeType type, ulong quantity, string description)
		{
			lock (_lock)
			{
				_gifts.Add(new FreeGifts { giftGuid = giftGuid, prizeId = (int)type, quantity = quantity, giftDescription = description });
			}
		}

		// The gifts as the save's answer holds them (gi), for this player.
		JObject Gifts(Player player)
		{
			var gifts = new FreeGiftResponse { freeGifts = new List<FreeGifts>() };
			lock (_lock)
			{
				foreach (FreeGifts gift in _gifts)
				{
					gifts.freeGifts.Add(new FreeGifts { guid = player.guid, giftGuid = gift.giftGuid, prizeId = gift.prizeId, quantity = gift.quantity,
						giftDescription = gift.giftDescription, createdDate = gift.createdDate, claimed = player.claimedGifts.Contains(gift.giftGuid) });
				}
			}
			return JObject.Parse(JsonFx.Json.JsonWriter.Serialize(gifts));
		}
	}
}
