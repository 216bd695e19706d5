/*
 * Reward window for a subscription's collectible, which is coins or VIP points depending on
 * _coins. Init collects the amount from SubscriptionManager and shows it after _preText, and
 * collecting coins also triggers the VipCollect promo. The coins reach the credit balance only in
 * OnAfterHide, after the window has closed.
 */
using UnityEngine;

public class VipSubscriptionRewardWindow : WindowV2
{
    public bool _coins;
    public TextBoxProxy _amountText;
    public string _preText;

    private string _subSku;
    private double _rewardAmount;

    public void Init(string subSku)
    {
        _subSku = subSku;
        _rewardAmount = _coins ? SubscriptionManager.CollectSubCoins(_subSku) : SubscriptionManager.CollectSubVipPoints(_subSku);
        _amountText.text = _preText + _rewardAmount.ToString("N0");

        if (_coins)
        {
            PromoManager.TriggerPromo(PromoInfo.TriggerType.VipCollect, PromoInfo.PromoType.None, true);
        }
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();
        if (_coins)
        {
            CreditBalance.instanceTotalCredits.AddCredits(_rewardAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin);
        }
    }
}
