// Stands in for the Anti-Cheat Toolkit's ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): a float held
// as an ObscuredValue (ObscuredValue.cs), XOR-ed with a crypto key. It converts to and from float
// implicitly, so the float operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IFormattable
    {
        ObscuredValue<float> hidden;

        public static void SetNewCryptoKey(int newKey) { ObscuredValue<float>.cryptoKey = newKey; }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { hidden = new ObscuredValue<float>(value) }; }

        public static implicit operator float(ObscuredFloat value) { return value.hidden.Value; }

        public override string ToString() { return hidden.Value.ToString(); }

        public string ToString(string format, IFormatProvider provider = null) { return hidden.Value.ToString(format, provider); }
    }
}
