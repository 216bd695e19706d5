/// <summary>
/// Sku prefixes of the store the game is built for, as IAPManager names them: the game's own
/// skus carry skuPrefix, and skus bought on the other platform carry _symmetricSkuPrefix, which
/// is taken off.
/// </summary>
public static class Managers
{
	public static string skuPrefix = IAPManager.SKU_PREFIX;
	public static string _symmetricSkuPrefix = IAPManager.OTHER_PLATFORM_SKU_PREFIX;
}
