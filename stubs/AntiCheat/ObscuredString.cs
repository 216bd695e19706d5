// Stands in for the Anti-Cheat Toolkit's ObscuredString (CodeStage.AntiCheat.ObscuredTypes). The
// game only sets its crypto key (Brain.Awake) and keeps no ObscuredString value, so the key is all
// it holds.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public sealed class ObscuredString
    {
        static string cryptoKey = "4441";

        public static void SetNewCryptoKey(string newKey)
        {
            cryptoKey = newKey;
        }
    }
}
