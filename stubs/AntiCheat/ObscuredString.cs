// Stands in for the Anti-Cheat Toolkit's ObscuredString (CodeStage.AntiCheat.ObscuredTypes). The
// game only sets its crypto key (Brain.Awake) and keeps no ObscuredString value, so there is
// nothing for the key to hide.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public sealed class ObscuredString
    {
        public static void SetNewCryptoKey(string newKey)
        {
        }
    }
}
