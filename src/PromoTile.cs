/*
 * Lobby tile for one promo. Init stores the PromoInfo, caches the actions of its first combo and
 * fills every child DynamicPromoText. OnClick runs those actions, ValidateActions checks that any
 * referenced promo ids exist, and GetCustomIndex reads a requested lobby position.
 */
using UnityEngine;

public class PromoTile : MonoBehaviour
{
    public PromoInfo _info { get; private set; }

    PromoAction[] _actions;

    public void Init(PromoInfo info)
    {
        _info = info;

        PromoInfo.ComboInfo combo = _info.GetCombo(0);
        // Falls back to an empty array, so OnClick and GetCustomIndex can loop without null checks
        // when the first combo or its action list is missing.
        _actions = null;
        if (combo != null) {
            _actions = combo._promoActions;
        }
        if (_actions == null) {
            _actions = new PromoAction[0];
        }
        
        foreach (var dpt in GetComponentsInChildren<DynamicPromoText>()) {
            dpt.Init(info);
        }
    }

    public bool OnClick()
    {
        bool actionTaken = false;
        // Every action is handled, not just the first, and the result is true if any of them was
        // recognised.
        foreach (var action in _actions) {
            if (HandleClickAction(action)) {
                actionTaken = true;
            }
        }

        return actionTaken;
    }

    public static bool ValidateActions(PromoInfo info)
    {
        PromoInfo.ComboInfo combo = info.GetCombo(0);
        // Only OpenPromoId actions are checked; one missing target fails the whole tile, while a
        // missing combo or action list passes.
        if (combo != null && combo._promoActions != null) {
            foreach (var action in combo._promoActions) {
                var type = (PromoAction.ActionType) action._type;
                switch (type) {
                case PromoAction.ActionType.OpenPromoId:
                    if (!PromoManager.HasPromoId(action._data)) {
                        Debug.LogError("PromoTile.ValidateActions: promoId(" + action._data + ") not found for action: " + info._id + "." + type);
                        return false;
                    }
                    break;
                }
            }
        }
        return true;
    }

    bool HandleClickAction(PromoAction action)
    {
        switch ((PromoAction.ActionType)action._type) {
        case PromoAction.ActionType.OpenTournamentSlider:
            TournamentLobbySideBar.instance.ToggleExpanded();
            return true;
        case PromoAction.ActionType.OpenPromoId:
            PromoManager.DownloadAndShowPromo(action._data);
            return true;
        default:
            return false;
        }
    }

    public int GetCustomIndex()
    {
        foreach (var action in _actions) {
            // The first LobbyTileIndex action wins; -1 means no custom slot was requested.
            if (action._type == (int)PromoAction.ActionType.LobbyTileIndex) {
                return action._intData;
            }
        }
        return -1;
    }
}
