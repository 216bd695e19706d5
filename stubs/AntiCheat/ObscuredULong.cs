// Stands in for the Anti-Cheat Toolkit's ObscuredULong (CodeStage.AntiCheat.ObscuredTypes): a ulong that is
// kept in memory only XOR-ed with a crypto key, never as itself. SetNewCryptoKey sets the key
// for values made from then on; each value keeps the key it was made with. It converts to and
// from ulong implicitly, so the ulong operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredULong : IFormattable
    {
        static ulong cryptoKey = 444443UL;

        ulong currentCryptoKey;
        ulong hiddenValue;

        ObscuredULong(ulong value)
        {
            ulong key = cryptoKey;
            currentCryptoKey = key;
            hiddenValue = value ^ key;
        }

        public static void SetNewCryptoKey(ulong newKey)
        {
            cryptoKey = newKey;
        }

        ulong Decrypt()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredULong(ulong value)
        {
            return new ObscuredULong(value);
        }

        public static implicit operator ulong(ObscuredULong value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredULong && Decrypt().Equals(((ObscuredULong)obj).Decrypt());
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
