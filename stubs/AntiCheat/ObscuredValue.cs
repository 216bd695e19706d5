// Stands in for what the Anti-Cheat Toolkit's obscured number types (CodeStage.AntiCheat.ObscuredTypes)
// share: a value kept in memory only as its bits XOR-ed with a crypto key, never as itself. Each
// type's SetNewCryptoKey sets the key for values made from then on; each value keeps the key it was
// made with. It compares and hashes as the value it holds, and so does the obscured type holding it
// (a struct's own Equals and GetHashCode go to its one field's).
using System;
using System.Runtime.CompilerServices;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    struct ObscuredValue<T> where T : unmanaged
    {
        internal static long cryptoKey = 444444;

        readonly long currentCryptoKey;
        readonly long hiddenValue;

        internal ObscuredValue(T value)
        {
            long bits = 0;
            Unsafe.As<long, T>(ref bits) = value;
            currentCryptoKey = cryptoKey;
            hiddenValue = bits ^ currentCryptoKey;
        }

        internal T Value
        {
            get
            {
                long bits = hiddenValue ^ currentCryptoKey;
                return Unsafe.As<long, T>(ref bits);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredValue<T> && Value.Equals(((ObscuredValue<T>)obj).Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
