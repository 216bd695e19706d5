// Stands in for the Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int held
// as an ObscuredValue (ObscuredValue.cs), XOR-ed with a crypto key. It converts to and from int
// implicitly, so the int operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IFormattable
    {
        ObscuredValue<int> hidden;

        public static void SetNewCryptoKey(int newKey) { ObscuredValue<int>.cryptoKey = newKey; }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { hidden = new ObscuredValue<int>(value) }; }

        public static implicit operator int(ObscuredInt value) { return value.hidden.Value; }

        public override string ToString() { return hidden.Value.ToString(); }

        public string ToString(string format, IFormatProvider provider = null) { return hidden.Value.ToString(format, provider); }
    }
}
