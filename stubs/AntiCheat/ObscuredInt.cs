// Stands in for the Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): an int that is
// kept in memory only XOR-ed with a crypto key, never as itself. SetNewCryptoKey sets the key
// for values made from then on; each value keeps the key it was made with. It converts to and
// from int implicitly, so the int operators apply to it, and it prints and compares as its value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IFormattable
    {
        static int cryptoKey = 444444;

        int currentCryptoKey;
        int hiddenValue;

        ObscuredInt(int value)
        {
            int key = cryptoKey;
            currentCryptoKey = key;
            hiddenValue = value ^ key;
        }

        public static void SetNewCryptoKey(int newKey)
        {
            cryptoKey = newKey;
        }

        int Decrypt()
        {
            return hiddenValue ^ currentCryptoKey;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Decrypt();
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Decrypt().Equals(((ObscuredInt)obj).Decrypt());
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
