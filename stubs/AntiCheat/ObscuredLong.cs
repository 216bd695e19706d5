// Stands in for the Anti-Cheat Toolkit's ObscuredLong (CodeStage.AntiCheat.ObscuredTypes): a long held
// as an ObscuredValue (ObscuredValue.cs), XOR-ed with a crypto key. It converts to and from long
// implicitly, so the long operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong : IFormattable
    {
        ObscuredValue<long> hidden;

        public static void SetNewCryptoKey(long newKey) { ObscuredValue<long>.cryptoKey = newKey; }

        public static implicit operator ObscuredLong(long value) { return new ObscuredLong { hidden = new ObscuredValue<long>(value) }; }

        public static implicit operator long(ObscuredLong value) { return value.hidden.Value; }

        public override string ToString() { return hidden.Value.ToString(); }

        public string ToString(string format, IFormatProvider provider = null) { return hidden.Value.ToString(format, provider); }
    }
}
