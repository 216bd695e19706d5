public enum DownloadRequestSource
{
	SlotMachine = 0,
	PromoDownload,        //The lobby promotional downloader
	ThemeSelector,                //the theme selector
	Retry,
	TournamentsLobby,
	TournamentsHistory,
	TournamentsResults,
	Dummy,
    /// <summary>
    /// Members after this one carry on from 9, so it counts only the members above it, not the
    /// total.
    /// </summary>
    DownloadRequestSourceCount,
	PromoShow,
	CollectibleCards,
	PinataBonus,
	NextRewardSlider,
    PiggyBank,
    //NOTE: IF YOU ARE ADDING A PROMOSHOWN PIXEL THEN, PLEASE SPECIFY THE PIXEL WITH PROMO TILE 
    //Messaging for External and promo show creatives
    PromoTile, 
    TimedQuest
}
