/// <summary>
/// Used for giving out prizes and showing the prize.
/// Particularly for daily rewards.
/// </summary>
public sealed class TreasurePrize : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Chooses which private Give method the instance GivePrize runs, and is the key this prize is
    /// stored under in TreasurePrizeDefinitions._prizeDict.
    /// </summary>
    public TreasurePrizeType    _type;
    /// <summary>
    /// Amount granted and shown. Keys truncate it to an int, experience scales it by the VIP
    /// multiplier, and max bet's model step ignores it.
    /// </summary>
    public double               _quantity;
    /// <summary>
    /// Read only by GiveCoins. When false, a coin prize does nothing at all: no balance change, no
    /// text, no spew and no callback.
    /// </summary>
    public bool                 _giveCoinPrize;

    [UnityEngine.MultilineAttribute]
    public string               _description = string.Empty;

    /// <summary>
    /// For backwards compatibility with HTML treasury.
    /// Name as written on daily rewards html page.
    /// </summary>
    public string               _name;

    /// <summary>
    /// When unset, the amount text is not shown and spew animations start from this object's
    /// transform.
    /// </summary>
    [UnityEngine.HideInInspector]
    public TreasurePrizeAnimator _view;

    /// <summary>
    /// Copied from the GivePrize arguments on every call so the four-argument Give methods can read
    /// them. They keep the last call's values between calls.
    /// </summary>
    private bool                _spewGift;
    private bool                _useFreeSpinCreditBalance;

    /// <summary>
    /// addCoinsToBank only matters for coin prizes, through GiveCoins' early return.
    /// </summary>
    public void SetQuantity(double quantity, bool addCoinsToBank)
    {
        _quantity = quantity;
        _giveCoinPrize = addCoinsToBank;
    }

#region MODEL
    /// <summary>
    /// Model-only grant with no view, no callback and no configured instance. Cards and any type
    /// not listed reach GiveUnknownModel, which changes nothing.
    /// </summary>
    public static void GivePrize(Brain brain, TreasurePrizeType type, double quantity)
    {
        System.Action<Brain, double> Give = null;

        switch (type)
        {
        case TreasurePrizeType.CoinVariableAmount:
            Give = GiveCoinsModel;
            break;
        case TreasurePrizeType.ExperienceVariableAmount:
            Give = GiveExperienceModel;
            break;
        case TreasurePrizeType.VIPPoints:
            Give = GiveVIPPointsModel;
            break;
        case TreasurePrizeType.MaxBet:
            Give = GiveMaxBetModel;
            break;
        case TreasurePrizeType.Key:
            Give = GiveKeyModel;
            break;
        case TreasurePrizeType.Gems:
            Give = GiveGemsModel;
            break;
        default:
            Give = GiveUnknownModel;
            break;
        }//switch

        if (Give != null)
        {
            Give(brain, quantity);
        }
    }//GivePrize()

    private static void GiveCoinsModel(Brain brain, double quantity)
    {
        brain._credits.AddCredits(quantity, false);
    }

    private static void GiveExperienceModel(Brain brain, double quantity)
    {
        brain._xp.AddExperienceRaw(quantity);
    }

    private static void GiveVIPPointsModel(Brain brain, double quantity)
    {
        // The quantity is narrowed to float before the points are added.
        brain._vipManagerModel.AddPointsNoMult((float)quantity, TrackingEventSub2.level_up, System.DateTime.MinValue, false);
    }

    private static void GiveMaxBetModel(Brain brain, double quantity)
    {
        // Quantity is unused: only the bet amounts are recalculated.
        brain._slotMachineModel.UpdateBetAmounts();
    }

    private static void GiveKeyModel(Brain brain, double quantity)
    {
        // Casting truncates, so a quantity of 2.9 adds 2 keys.
        brain._keyManager.AddKeys((int)quantity);
    }

    private static void GiveGemsModel(Brain brain, double quantity)
    {
        // Same AddCredits call as coins, but made on the gems balance.
        brain._gems.AddCredits(quantity, false);
    }

    private static void GiveUnknownModel(Brain brain, double quantity) {}
#endregion

    /// <summary>
    /// Singular label. MaxBet and any unlisted type fall through to "Prize".
    /// </summary>
    public static string GetNameForPrize(TreasurePrizeType prizeType)
    {
        if (IsCoinGift(prizeType))
        {
            return "Coins";
        }
        if (prizeType == TreasurePrizeType.ExperienceVariableAmount)
        {
            return "Experience";
        }
        if (prizeType == TreasurePrizeType.Key)
        {
            return "Key";
        }
        if (prizeType == TreasurePrizeType.VIPPoints)
        {
            return "VIP Points";
        }
        if (prizeType == TreasurePrizeType.Gems)
        {
            return "Gems";
        }
        if (prizeType == TreasurePrizeType.Cards)
        {
            return "Cards";
        }
        return "Prize";
    }

    /// <summary>
    /// Pluralises keys, gems and cards only when quantity is above 1: 2 gives "Keys", 1 or 0 gives
    /// "Key", and 1.5 also gives "Keys".
    /// </summary>
    public static string GetNameForPrize(TreasurePrizeType prizeType, double quantity)
    {
        if (IsCoinGift(prizeType))
        {
            return "Coins";
        }
        if (prizeType == TreasurePrizeType.ExperienceVariableAmount)
        {
            return "Experience";
        }
        if (prizeType == TreasurePrizeType.Key)
        {
            return (quantity > 1) ? "Keys": "Key";
        }
        if (prizeType == TreasurePrizeType.VIPPoints)
        {
            return "VIP Points";
        }
        if (prizeType == TreasurePrizeType.Gems)
        {
            return (quantity > 1) ? "Gems": "Gem";
        }
        if (prizeType == TreasurePrizeType.Cards)
        {
            return (quantity > 1) ? "Cards": "Card";
        }
        return "Prize";
    }

    public static bool IsCoinGift(TreasurePrizeType prizeType)
    {
        return prizeType == TreasurePrizeType.CoinVariableAmount;
    }

    private void GiveBoost(System.Action onPrizeGiveCb, SyncType syncType)
    {
    }

    /// <summary>
    /// Reads Brain.instance on each access, so the call always uses the current instance.
    /// </summary>
    private Brain _brain
    {
        get { return Brain.instance; }
    }

    /// <summary>
    /// Instance entry point for a configured prize. syncType picks whether balances (Model),
    /// animations (View) or both change.
    /// </summary>
    public void GivePrize(
        System.Action   onPrizeGiveCb,
        SyncType        syncType = SyncType.ModelView,
        CreditBalanceModel.Giver giver = CreditBalanceModel.Giver.SlotMachineWin,
        bool            playSounds = false,
        bool            spewGift = true,
        bool            useFreeSpinCreditBalance = false)
    {
        // Stored before dispatch because these two flags reach the Give methods only through
        // fields.
        _spewGift = spewGift;
        _useFreeSpinCreditBalance = useFreeSpinCreditBalance;
        System.Action<System.Action, SyncType, CreditBalanceModel.Giver, bool> Give = null;

        // Cards and unlisted types go to GiveUnknown, which logs an error but still calls the
        // callback.
        switch (_type)
        {
        case TreasurePrizeType.CoinVariableAmount:
            Give = GiveCoins;
            break;
        case TreasurePrizeType.ExperienceVariableAmount:
            Give = GiveExperience;
            break;
        case TreasurePrizeType.VIPPoints:
            Give = GiveVIPPoints;
            break;
        case TreasurePrizeType.MaxBet:
            Give = GiveMaxBet;
            break;
        case TreasurePrizeType.Key:
            Give = GiveKey;
            break;
        case TreasurePrizeType.Gems:
            Give = GiveGems;
            break;
        default:
            Give = GiveUnknown;
            break;
        }//switch

        if (Give != null)
        {
            Give(onPrizeGiveCb, syncType, giver, playSounds);
        }
    }//GivePrize()

    private void GiveCoins(
        System.Action   onPrizeGiveCb,
        SyncType        syncType,
        CreditBalanceModel.Giver giver,
        bool            playSounds = false)
    {
        // This return also skips the callback, so a caller waiting on it gets no completion.
        if (!_giveCoinPrize)
        {
            return;
        }

        // A slot machine win during free spins is added to the free spin payout totals instead of
        // the bank. Clearing the Model flag makes the bank update at the end of this method skip.
        // The view step still runs.
        if ((giver == CreditBalanceModel.Giver.SlotMachineWin) && SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins)
        {
        if ((syncType & SyncType.Model) != 0)
            {
                //keep free spin payout but don't set credit balance this frame
                SlotMachine.instance._model._freeSpinPayout += _quantity;

                //make sure RTP still correct (when we check receipt after every free spin)
                SlotMachine.instance._model._freeSpinPayoutIgnoreVerify += _quantity;
            }

            //dont update coin bank, we are keeping some credits for comparing total coins with free spin coins
            syncType = syncType & ~SyncType.Model;
        }

        if ((syncType & SyncType.View) != 0)
        {
            // Spew and text originate at the prize view when it is set, otherwise at this
            // component.
            var transf = (_view != null) ? _view.transform : this.transform;
            if (_view != null)
            {
                _view.ShowText(_quantity);
            }

            if (_spewGift)
            {
                UnityEngine.Vector3 endAlphaPos = UnityEngine.Vector3.zero;
                if ((SlotMachine.instance != null) && SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins && _useFreeSpinCreditBalance)
                {
                    endAlphaPos = new UnityEngine.Vector3(512, 300, transf.position.z);
                }

                UnityEngine.Vector3 lightsOffset = UnityEngine.Vector3.zero;
                if (GameSettings.instance._isLights)
                {
                    lightsOffset = new UnityEngine.Vector3(-150, 0, 0);
                }

                // The free spin balance is the target only when free spinning and
                // _useFreeSpinCreditBalance are both true; otherwise the total credits balance is.
                CreditBalance endTarget = (_brain._slotMachineModel._isFreeSpinningOrWonFreeSpins && _useFreeSpinCreditBalance) ? CreditBalance.instanceFreeSpin : CreditBalance.instanceTotalCredits;
                float spewTime = 1.5f;

                // With no target balance there is no spew and the callback is never called on this
                // path, though the model step below still runs.
                if (endTarget != null)
                {
                    // The displayed balance is credited before the coins fly. The callback is
                    // delayed by spewTime, 1.5 s, to match the spew loop.
                    endTarget.AddCredits(_quantity, false, false, giver);
                    SpewManager.instance.SpewCoinsLoop(spewTime, transf, lightsOffset, endTarget, endAlphaPos);

                    if (onPrizeGiveCb != null) {
                        HelperMethods.CallAfterDelay(onPrizeGiveCb, spewTime);
                    }
                }

                if (GameSettings.instance._isLights && UiManagerLights.instance != null)
                {
                    UiManagerLights.instance.AnimateCredits(true);
                    // The lights credit animation is switched off 2 s after the spew ends, 3.5 s
                    // after it starts.
                    HelperMethods.CallAfterDelay(() => { UiManagerLights.instance.AnimateCredits(false, true); }, spewTime + 2f);
                }
            }
            else  //dont spew gift, purchase boost affect (if/when we have purchase boost as prize)
            {
                // The effect lasts 19 coin-sound lengths, and the callback is scheduled after that
                // same delay so it fires when the audio loop ends.
                float boostEffectLength = AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * 19;
                SpewManager.instance.LoopCoinAudio(boostEffectLength);

                if (onPrizeGiveCb != null) {
                    HelperMethods.CallAfterDelay(onPrizeGiveCb, boostEffectLength);
                }

                if (CreditBalance.instanceTotalCredits != null)
                {
                    // Always passes SlotMachineWin, not the giver argument. In classic mode the
                    // last argument is quantity / 17, so 1700 coins pass 100; otherwise it passes
                    // 0.
                    CreditBalance.instanceTotalCredits.AddCredits(_quantity, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, GameSettings.instance._isClassic ? _quantity / 17d : 0d);
                }
                else
                {
                    FC.Debug.LogError("CreditBalance is null.");
                }
            }//end --else-- dont spew gift, purchase boost effect

        }//end if view mode
        else if (onPrizeGiveCb != null)
        {
            //assume model mode cb
            onPrizeGiveCb();
        }

        // Runs after the view step. Without View, the callback above has already fired before the
        // bank is updated here.
        if ((syncType & SyncType.Model) != 0)
        {
            GiveCoinsModel(_brain, _quantity);
        }

    }//GiveCoins()

    private void GiveExperience(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        // Both the granted and the displayed XP are scaled: 100 XP with a multiplier of 1.5 grants
        // and shows 150.
        var adjustedXP = _quantity * Brain.instance._vipManagerModel.GetCurrentXpMultiplier();

        if ((syncType & SyncType.Model) != 0)
        {
            GiveExperienceModel(_brain, adjustedXP);
        }

        if ((syncType & SyncType.View) != 0)
        {
            var transf = (_view != null) ? _view.transform : this.transform;

            // The stars fly to the star transform when one is set, otherwise to the manager's
            // position. With a view, the target z is replaced by the view's z.
            var pos = ExpManager.instance.transform.position;
            var poo = new UnityEngine.Vector3(pos.x, pos.y, pos.z);
            if (ExpManager.instance._starT != null)
            {
                poo = ExpManager.instance._starT.position;
            }

            if (_view != null)
            {
                _view.ShowText(adjustedXP);
                poo.z = _view.transform.position.z;
            }

            var lightsMode = GameSettings.instance._isLights;

            // With spewing, the callback runs from the completion delegate handed to the star
            // spew, and the last argument shortens that spew to 0.25 in lights mode. Without
            // spewing, the callback fires at once.
            if (_spewGift)
            {
                // Falls back to this transform and the manager position when _view or _starT is unset.
                ExpManager.instance.AddFakeExperienceWithSpewingStars(
                    adjustedXP,
                    transf,
                    5f,
                    false,
                    1d,
                    false,
                    70f,
                    250f,
                    false,
                    -50,
                    transf.position.z - ((ExpManager.instance._starT != null) ? ExpManager.instance._starT.position.z : pos.z),
                    delegate
                    {
                        if (onPrizeGiveCb != null)
                        {
                            onPrizeGiveCb();
                        }
                    },
                    lightsMode ? 0.25f : 1  //fake spewtime
                );
            }
            else if (onPrizeGiveCb != null)
            {
                onPrizeGiveCb();
            }

            // Only the experience prize honours playSounds, and only in view mode.
            if (playSounds)
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.ExperienceVariableAmount));
            }

            // The level display animates for 2 s in lights mode.
            if (lightsMode)
            {
                UiManagerLights.instance.AnimateLevel(true);
                HelperMethods.CallAfterDelay(() => { UiManagerLights.instance.AnimateLevel(false); }, 2f);
            }

        }//-- end if view mode
        else if (onPrizeGiveCb != null)
        {
            //assume model mode
            onPrizeGiveCb();
        }
    }//GiveExperience()

    private void GiveVIPPoints(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        // The model step runs before the view here, the opposite order from coins.
        if ((syncType & SyncType.Model) != 0)
        {
            GiveVIPPointsModel(_brain, _quantity);
        }

        if ((syncType & SyncType.View) != 0)
        {
            if (_view != null)
            {
                _view.ShowText(_quantity, " VIP");
            }
            // Runs whenever View is set, even without a prize view to show text.
            VipManagerView.instance.AnimateVipPoints();
        }//-- end if view mode

        // Called in every sync mode, right after the model and view steps and not after any
        // animation.
        if (onPrizeGiveCb != null)
        {
            onPrizeGiveCb();
        }
    }//GiveVIPPoints()

    private void GiveMaxBet(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        // Model and View are treated alike: either flag refreshes the bet amounts and resets the
        // bet index.
        if (((syncType & SyncType.Model) != 0) || ((syncType & SyncType.View) != 0))
        {
            GiveMaxBetModel(_brain, _quantity);

            SlotMachine.instance.ChangeBetIndex(0);

            if (_view != null)
            {
                // Shows the last entry of the bet list for the next level, expLevel + 1. At level
                // 9, for example, it reads level 10's list.
                var betAmounts = BetAmountManager.GetBetAmountsForLevelAndTheme(_brain._xp._expLevel + 1, string.Empty, true);
                _view.ShowText(betAmounts[betAmounts.Length - 1]);
            }

        }//-- end if view mode

        if (onPrizeGiveCb != null)
        {
            onPrizeGiveCb();
        }
    }//GiveMaxBet()

    private void GiveKey(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        var keys = (int)_quantity;

        // Needs the key UI instance. Without a view, the animation starts at the origin, and z is
        // forced to 0 so start and end share a plane.
        if ((syncType & SyncType.View) != 0 && KeyManagerUI.instance != null)
        {
            UnityEngine.Vector3 startPos = UnityEngine.Vector3.zero;
            if (_view != null)
            {
                _view.ShowText(_quantity);
                startPos = _view.transform.position;
                startPos.z = 0;
            }

            UnityEngine.Vector3 endPos = KeyManagerUI.instance._keyLocator.transform.position;
            endPos.z = startPos.z;

            //keep key number current in case player spins during animation
            var newKeys = Brain.instance._keyManager._keys + keys;

            // newKeys was read before the model step below adds the keys, so the count set on
            // completion is the post-grant total: 3 held plus 2 won shows 5.
            KeyManagerUI.instance.AnimateKeys(startPos, endPos, keys, 1, delegate
            {
                KeyManagerUI.instance.SetKeys(newKeys);
            });
        }

        // Kept after the view step so newKeys above is computed from the pre-grant count.
        if ((syncType & SyncType.Model) != 0)
        {
            GiveKeyModel(_brain, keys);
        }

        // Fires immediately, before the key animation finishes.
        if (onPrizeGiveCb != null)
        {
            onPrizeGiveCb();
        }
    }//GiveKey()

    private void GiveGems(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        if ((syncType & SyncType.Model) != 0)
        {
            GiveGemsModel(_brain, _quantity);
        }

        // Gems get only the text, with no spew or balance animation.
        if ((syncType & SyncType.View) != 0 && _view != null)
        {
            _view.ShowText(_quantity);
        }

        if (onPrizeGiveCb != null)
        {
            onPrizeGiveCb();
        }
    }//GiveGems()

    private void GiveUnknown(System.Action onPrizeGiveCb, SyncType syncType, CreditBalanceModel.Giver giver, bool playSounds = false)
    {
        // Logs, then runs the no-op model step; the callback still fires, so callers are not left
        // waiting.
        FC.Debug.LogError("Prize type not determined.");
        GiveUnknownModel(_brain, _quantity);

        if (onPrizeGiveCb != null)
        {
            onPrizeGiveCb();
        }

    }//-- end GiveUnknown
}
