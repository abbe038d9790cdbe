// The run HUD's nesting that its scripts imply: the save-me panel's first-aid button under the canvas group that turns it
// off, and the weapon's durability text, titanium icon and weapon icon under the weapon parent that hides them.
using UndeadCityRun;
using UnityEngine;

namespace Host.Scenes
{
    public static class RunHudNesting
    {
        public static void Nest(UdHudManager hudManager)
        {
            Under(SceneKit.Get(hudManager, "_saveMePanel"), "_firstAidCanvas", "_firstAidKitButton");
            Under(SceneKit.Get(hudManager, "_hudPlayer"), "_weaponParent", "_durabilityText", "_titaniumIcon", "_weaponIcon");
        }

        // Moves the objects of the script's fields under the object of its parent field.
        private static void Under(object script, string parent, params string[] fields)
        {
            foreach (string field in fields)
            {
                Object(SceneKit.Get(script, field)).transform.SetParent(Object(SceneKit.Get(script, parent)).transform, false);
            }
        }

        private static GameObject Object(object value)
        {
            return value as GameObject ?? ((Component)value).gameObject;
        }
    }
}
