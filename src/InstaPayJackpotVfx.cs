/*
 * Shows a jackpot animation object when the respins view reports a payout of the jackpot type set
 * on this component, and hides it again after _animTime seconds.
 */
using UnityEngine;

public class InstaPayJackpotVfx : MonoBehaviour {
    public CustomInstaPayRespins.InstaPayJackpotTypes _jackpotType;
    public GameObject _anim;
    public float _animTime;

    void Start()
    {
        var mechView = SlotMachine.instance.GetMechanicsView<CustomInstaPayRespinsView>();
        mechView.OnJackpotPayOut += OnJackpotPayOut;

        _anim.SetActive(false);
    }

    void OnJackpotPayOut(CustomInstaPayRespins.InstaPayJackpotTypes type)
    {
        if(type == _jackpotType)
        {
            _anim.SetActive(true);
            // Each matching payout schedules its own hide, so overlapping payouts are hidden by
            // the earliest timer.
            HelperMethods.CallAfterDelay(() => _anim.SetActive(false), _animTime);
        }
    }
}
