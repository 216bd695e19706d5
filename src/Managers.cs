/// <summary>
/// Sku prefixes of the store the game is built for (see IAPManager): the game's own skus carry
/// skuPrefix, and skus bought on the other platform carry _symmetricSkuPrefix, which is taken off.
/// </summary>
public static class Managers
{
	public static string skuPrefix = "";
	public static string _symmetricSkuPrefix = "sga.";
}
