using System;

public enum IronSourceBannerPosition{ TOP = 1, BOTTOM = 2 };
	
/// <summary>
/// Values start at 1, so the default of 0 matches no member. TABLET_BANNER keeps 4 reserved so
/// SMART_BANNER stays 5.
/// </summary>
public enum IronSourceBannerSize { BANNER = 1, LARGE_BANNER =2, RECTANGLE_BANNER = 3, [Obsolete("Please use SMART_BANNER instead")] TABLET_BANNER = 4, SMART_BANNER= 5}; // not using TABLET_BANNER anymore... for deprication
