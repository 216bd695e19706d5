/*
 * Bloom quality levels, running from High at 0 down to Fastest at 3.
 */
namespace SD_BLOOM {
	public enum SD_BloomQuality {
		High=0,
		Normal=1,
		Fast=2,
		Fastest=3
	}
}
