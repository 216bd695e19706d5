// Stands in for the Anti-Cheat Toolkit's ObscuredDouble (CodeStage.AntiCheat.ObscuredTypes): a double held
// as an ObscuredValue (ObscuredValue.cs), XOR-ed with a crypto key. It converts to and from double
// implicitly, so the double operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredDouble : IFormattable
    {
        ObscuredValue<double> hidden;

        public static void SetNewCryptoKey(long newKey) { ObscuredValue<double>.cryptoKey = newKey; }

        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble { hidden = new ObscuredValue<double>(value) }; }

        public static implicit operator double(ObscuredDouble value) { return value.hidden.Value; }

        public override string ToString() { return hidden.Value.ToString(); }

        public string ToString(string format, IFormatProvider provider = null) { return hidden.Value.ToString(format, provider); }
    }
}
