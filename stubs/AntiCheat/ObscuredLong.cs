// Stands in for the Anti-Cheat Toolkit's ObscuredLong (CodeStage.AntiCheat.ObscuredTypes): a long that is
// kept in memory only XOR-ed with a crypto key, never as itself. SetNewCryptoKey sets the key
// for values made from then on; each value keeps the key it was made with. It converts to and
// from long implicitly, so the long operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong : IFormattable
    {
        static long cryptoKey = 444442L;

        long currentCryptoKey;
        long hiddenValue;

        ObscuredLong(long value)
        {
            long key = cryptoKey;
            currentCryptoKey = key;
            hiddenValue = value ^ key;
        }

        public static void SetNewCryptoKey(long newKey)
        {
            cryptoKey = newKey;
        }

        long Decrypt()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredLong && Decrypt().Equals(((ObscuredLong)obj).Decrypt());
        }

        public override int GetHashCode()
        {
            return Decrypt().GetHashCode();
        }

        public override string ToString()
        {
            return Decrypt().ToString();
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return Decrypt().ToString(format, provider);
        }
    }
}
