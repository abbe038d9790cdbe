/*
 * Extension methods that call Select or Deselect on every component of a GameObject implementing
 * the matching interface. The optional event data is never read, so the methods fit event-system
 * callbacks that pass it.
 */
using UnityEngine;

using UnityEngine.EventSystems;

namespace PrideLin
{
    public static class KoUIUtils
    {
        public static void SelectItem(this GameObject pItem, BaseEventData pEventData = null)
        {
            Component[] selectableComponents = pItem.GetComponents(typeof(KoISelectableItem));

            foreach (KoISelectableItem iSelectable in selectableComponents)
            {
                iSelectable.Select();
            }
        }

        public static void DeselectItem(this GameObject pItem, BaseEventData pEventData = null)
        {
            Component[] deselectableComponents = pItem.GetComponents(typeof(KoIDeSelectableItem));

            foreach (KoIDeSelectableItem iDeselectable in deselectableComponents)
            {
                iDeselectable.Deselect();
            }
        }
    }
}
