// Stand-in for the Unity engine: LayerMask with one fixed table of layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Index = layer number; empty = unnamed layer.
        private static readonly string[] Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Obstacle", "Ground", "Stumble Obstacle", "Zombie", "Human", "Bullet", "Bullet Shellproof",
            "Weapon", "PickUp"
        };

        public int value;

        /// <summary>
        /// Names are looked up only in the fixed table above, while Unity takes them from the
        /// project's Tags and Layers settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!string.IsNullOrEmpty(layerName))
            {
                for (int i = 0; i < Names.Length; i++)
                {
                    if (Names[i] == layerName)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < Names.Length ? Names[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
