/*
 * Lists the UI entity kinds, whose values run Panel 0, Popup 1 and Tab 2.
 */
namespace Quavarel.UI
{
    public enum UIEntityType
    {
        Panel,
        Popup,
        Tab
    }
}
