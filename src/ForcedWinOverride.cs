/*
 * Holds one substitution from a forced win type to another, with optional symbol, integer, string,
 * type and boolean-callback arguments; ToString reports only whether the callback is set.
 */
using System;
using JsonFx.Json;
using FC_Log = ZENLANIX.Debug;
using Debug = ZENLANIX.Debug;
#pragma warning disable 612, 618

[Serializable]
public class ForcedWinOverride
{
    public ForcedWinType _fromWin;
    public ForcedWinType _toWin;
    public SymbolValue _argSymbolValue;
    public Int32 _argInt;
    public String _argString;
    public Type _argType;
    public Func<Boolean> _forcedWinOverrideCheck;
    public Boolean _isDebug;

    public ForcedWinOverride() {
    }

    /// <summary>
    /// With a single type, both from and to are the same type.
    /// </summary>
    public ForcedWinOverride(ForcedWinType winType) {
        this._fromWin = winType;
        this._toWin = winType;
    }

    public override string ToString() {
        return String.Format("type({0} => {1}) symbol({2}) int({3}) custom({4})", this._fromWin, this._toWin, this._argSymbolValue, this._argInt, this._forcedWinOverrideCheck != null);
    }
}
