// Stand-in for UnityEngine.Network and NetworkPlayer: this player's address is this machine's.
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }
    }

    public static class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
    }
}
