// Stands in for the Anti-Cheat Toolkit's ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): a float
// kept in memory only as its bits XOR-ed with a crypto key, never as itself. SetNewCryptoKey sets
// the key for values made from then on; each value keeps the key it was made with. It converts to
// and from float implicitly, so the float operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IFormattable
    {
        static int cryptoKey = 230887;

        int currentCryptoKey;
        int hiddenValue;

        ObscuredFloat(float value)
        {
            int key = cryptoKey;
            currentCryptoKey = key;
            hiddenValue = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        float Decrypt()
        {
            return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey);
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && Decrypt().Equals(((ObscuredFloat)obj).Decrypt());
        }

        public override int GetHashCode()
        {
            return Decrypt().GetHashCode();
        }

        public override string ToString()
        {
            return Decrypt().ToString();
        }

        public string ToString(string format)
        {
            return Decrypt().ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return Decrypt().ToString(format, provider);
        }
    }
}
