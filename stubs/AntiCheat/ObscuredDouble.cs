// Stands in for the Anti-Cheat Toolkit's ObscuredDouble (CodeStage.AntiCheat.ObscuredTypes): a double
// kept in memory only as its bits XOR-ed with a crypto key, never as itself. SetNewCryptoKey sets
// the key for values made from then on; each value keeps the key it was made with. It converts to
// and from double implicitly, so the double operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredDouble : IFormattable
    {
        static long cryptoKey = 230887L;

        long currentCryptoKey;
        long hiddenValue;

        ObscuredDouble(double value)
        {
            long key = cryptoKey;
            currentCryptoKey = key;
            hiddenValue = BitConverter.DoubleToInt64Bits(value) ^ key;
        }

        public static void SetNewCryptoKey(long newKey)
        {
            cryptoKey = newKey;
        }

        double Decrypt()
        {
            return BitConverter.Int64BitsToDouble(hiddenValue ^ currentCryptoKey);
        }

        public static implicit operator ObscuredDouble(double value)
        {
            return new ObscuredDouble(value);
        }

        public static implicit operator double(ObscuredDouble value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredDouble && Decrypt().Equals(((ObscuredDouble)obj).Decrypt());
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
