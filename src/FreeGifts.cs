/*
 * Holds one gift a player can claim and finishes its claim. Creation stamps the UTC time and
 * leaves the gift unclaimed. Claiming marks it claimed and hands tournament gifts to the
 * FreeGiftManager. It then either drops a client-only gift from the pending list, or records its
 * guid in the player's claimed list and tells the server. On success a tracking event is built
 * whose source label depends on the gift's flags, and the player data is saved unless the caller
 * opts out.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class FreeGifts {
	public string guid          { get; set; }
	public string giftGuid      { get; set; }
	public int?   versionNumber { get; set; }
	public DateTime createdDate { get; set; }
	public int prizeId          { get; set; }
	public string sku;
	public ObscuredULong quantity { get; set; }
	public int realPrizeId;
	public ObscuredULong realQuantity;
	public string giftDescription { get; set; }
	public bool claimed         { get; set; }
	public bool isAdmin         { get; set; }
	public bool isPermanent     { get; set; }
	public bool isTournament    { get; set; }
	public bool isProgressive   { get; set; }
	public string giftSource    { get; set; }
	public string senderFirstName   { get; set; }
	public string senderLastName    { get; set; }
	public string senderSnId        { get; set; }
	public string senderAvatarUrl   { get; set; }
	public string extraData   { get; set; }
	public bool isClientOnly           { get; set; } // can only be given by client code - don't give it server claimed gifting calls
	public bool bypassGiftLimits  { get; set; }

    /// <summary>
    /// Caller-set tracking values; they replace the default category, type and source label only
    /// when trackingSub5 is not empty and the gift is not an admin gift.
    /// </summary>
    public TrackingEventCategory trackingCat;
    public TrackingEventType trackingEvt;
    public string trackingSub5;

	public FreeGifts() {
		createdDate = DateTime.UtcNow;
		claimed = false;
	}
	
	public override string ToString() {
		return String.Format("playerGuid({0}) giftGuid({1}) prize({2} x {3}) admin({4}) tourney({5}) giftSource({6}) desc({7}) claimed({8}) progressive({9})", guid, giftGuid, quantity, (TreasurePrizeType)prizeId, isAdmin, isTournament, giftSource, giftDescription, claimed, isProgressive);
	}

	/// <summary>
	/// Always reports to the server with quantity 0 and "new" as the last argument, unlike
	/// ClaimGiftComplete.
	/// </summary>
	public void ClaimPromoGift() {
		claimed = true;
		Brain.instance._pd.claimedGifts.Add(giftGuid);
		FreeGiftManager.instance.ClaimFreeGiftOnServer(giftGuid, 0, "new");
	}
	
	/// <summary>
	/// Convenience overload that supplies the singleton manager and brain; the other overload takes
	/// them as parameters.
	/// </summary>
	public void ClaimGiftComplete(bool claimSuccess, bool save = true) {
		FC.Debug.Log(string.Format("FreeGifts.ClaimGiftComplete: {0}, success={1}", giftGuid, claimSuccess));
		ClaimGiftComplete(claimSuccess, FreeGiftManager.instance, Brain.instance, save);
	}
	public void ClaimGiftComplete(bool claimSuccess, FreeGiftManager freeGiftManager, Brain brain, bool save) {
		// The gift is marked claimed and reported even when claimSuccess is false; only tracking
		// and saving depend on success.
		claimed = true;

		// Tell other managers that this gift is done doing whatever they need
		if (isTournament) {
			freeGiftManager.ClaimTournamentGift(this);
		}

		if (isClientOnly) {
			freeGiftManager.RemovePendingClientGift(this);
		}
		else {
			brain._pd.claimedGifts.Add(giftGuid);
			// The server receives the quantity only for progressive gifts, otherwise 0.
			freeGiftManager.ClaimFreeGiftOnServer(giftGuid, isProgressive?(ulong)quantity:0 , null);
		}

        // track purchase event
        if (claimSuccess) {
            string sub5 = null;
            TrackingEventCategory trackCat = TrackingEventCategory.channel;
            TrackingEventType trackType = TrackingEventType.gift;

            // if it's an admin gift
            if (isAdmin) {
                sub5 = TrackingEventSub5.admin.ToString();
            }
            // if this has caller-defined tracking values, use them!
            else if (trackingSub5.IsNotEmpty()) {
                sub5 = trackingSub5;
                trackCat = trackingCat;
                trackType = trackingEvt;
            }
            // if this is a progressive gift (e.g. bubble or magicsack)
            else if (isProgressive) {
                sub5 = TrackingEventSub5.progressive.ToString();
            }
            // tournament gift
            else if (isTournament) {
                sub5 = TrackingEventSub5.tournament.ToString();
            }
            else {
                sub5 = "facebook";
            }
            
            var trackEvent = new TrackingEvent(trackCat, trackType) {
                sub2 = TrackingEventSub2.gift,
                sub3 = ((TreasurePrizeType)prizeId).ToString(),
                sub5 = sub5,
                sub4 = "client",
                sub6 = TrackingEventSub6.claim.ToString(),
                val = quantity,
                txt_val = giftGuid +", "+ giftDescription,
                target_fbId = senderSnId,
                cnt = 1
            };

            // Tournament gifts never fill the coin, gem, experience or VIP source fields; other
            // prize types leave them unset.
            if (!isTournament) {
                switch ((TreasurePrizeType)prizeId) {
                    case TreasurePrizeType.CoinVariableAmount:
                        trackEvent.coin_source = (ulong)quantity;
                        break;
                    case TreasurePrizeType.Gems:
                        trackEvent.gem_source = (ulong)quantity;
                        break;
                    case TreasurePrizeType.ExperienceVariableAmount:
                        trackEvent.exp_source = (ulong)quantity;
                        break;
                    case TreasurePrizeType.VIPPoints:
                        trackEvent.vip_exp_source = (ulong)quantity;
                        break;
                }
            }
            TrackingEngine.UploadEvent(trackEvent, true);
            // Saving happens only after a successful claim and when save is true.
            if (save)
                DataPersister.instance.SaveData();
        } // claimSuccess

	} // ClaimGiftComplete

} // FreeGift
