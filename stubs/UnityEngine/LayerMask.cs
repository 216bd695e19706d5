// Stand-in for UnityEngine.LayerMask (layer bit masks and Unity's built-in layer names).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers; a project's own layers get the free slots by name as they are asked for.
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return "";
            lock (names) return names[layer] ?? "";
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
            {
                for (int i = 0; i < 32; i++)
                    if (names[i] == layerName) return i;
                for (int i = 8; i < 32; i++)
                    if (names[i] == null) { names[i] = layerName; return i; }
            }
            return -1;
        }
    }
}
