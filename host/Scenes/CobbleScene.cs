// The "Cobble" scene: the Cobbler, which tears down the loaders and singletons and reloads Bootstrap, with its label.
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class CobbleScene
    {
        public const string Name = "Cobble";

        public static void Build()
        {
            var scene = new SceneKit();
            GameObject canvas = scene.CanvasRoot("CobbleCanvas");
            Cobbler cobbler = SceneKit.Add<Cobbler>(canvas);
            SceneKit.Set(cobbler, "label", SceneKit.Label(canvas, "CobbleLabel"));
            scene.Done();
        }
    }
}
