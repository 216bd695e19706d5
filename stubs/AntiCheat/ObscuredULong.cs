// Stands in for the Anti-Cheat Toolkit's ObscuredULong (CodeStage.AntiCheat.ObscuredTypes): a ulong held
// as an ObscuredValue (ObscuredValue.cs), XOR-ed with a crypto key. It converts to and from ulong
// implicitly, so the ulong operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredULong : IFormattable
    {
        ObscuredValue<ulong> hidden;

        public static void SetNewCryptoKey(ulong newKey) { ObscuredValue<ulong>.cryptoKey = (long)newKey; }

        public static implicit operator ObscuredULong(ulong value) { return new ObscuredULong { hidden = new ObscuredValue<ulong>(value) }; }

        public static implicit operator ulong(ObscuredULong value) { return value.hidden.Value; }

        public override string ToString() { return hidden.Value.ToString(); }

        public string ToString(string format, IFormatProvider provider = null) { return hidden.Value.ToString(format, provider); }
    }
}
