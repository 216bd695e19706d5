/*
 * Builds the subscription info text for one VIP level by replacing the %…% tokens in the
 * inspector-authored _baseText. The tokens take the level name in capitals, the store price, the
 * store name, and the package's coin and VIP point amounts formatted with thousand separators.
 * VipSubscriptionPromoPanel instantiates this pop-up and calls Init; Hide only deactivates it, so
 * it can be shown again.
 */
using System.Linq;
using UnityEngine;

public class VipSubscriptionInfoPopUp : MonoBehaviour
{
    private const string VIP_SUB_NAME = "%SUBNAME%";
    private const string VIP_PRICE = "%PRICE%";
    private const string DEVICE_STORE = "%PLATFORM%";
    private const string COIN_GIFT = "%COINGIFT%";
    private const string POINTS_GIFT = "%POINTSGIFT%";

    public TextBoxProxy _text;

    [TextArea]
    public string _baseText;

    private VipLevelInfo _currentVipInfo;

    public void Init(VipLevelInfo vipInfo)
    {
        // Skips the rebuild when the level last shown has the same name.
        if (vipInfo._name == _currentVipInfo._name)
        {
            return;
        }

        _currentVipInfo = vipInfo;
        string vipNameString = vipInfo._name.ToUpper();
        var vipComboInfo = SubscriptionManager.GetDataForSku(vipInfo._subscriptionSku);
        IAPPackageData packageData = vipComboInfo.GetIAPPackageData();
        string priceString = IAPManager.instance.GetPriceForSku(packageData.sku);

        string coinGiftString = packageData.FinalCoinAmount().ToString("N0");
        string pointsGiftString = packageData.GetFinalVIPPointsAmount().ToString("N0");

        // The store name is always this fixed text.
        string platformString = "Google Play Store";

        string finalString = _baseText.Replace(VIP_SUB_NAME, vipNameString);
        finalString = finalString.Replace(VIP_PRICE, priceString);
        finalString = finalString.Replace(DEVICE_STORE, platformString);
        finalString = finalString.Replace(COIN_GIFT, coinGiftString);
        finalString = finalString.Replace(POINTS_GIFT, pointsGiftString);

        // For the first level, the first two lines of the finished text are dropped and the rest
        // are rejoined with newlines.
        if (vipInfo._levelIndex == 0)
        {
            string[] lines = finalString.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.None);
            finalString = string.Join("\n", lines.Skip(2).ToArray());
        }

        _text.text = finalString;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
