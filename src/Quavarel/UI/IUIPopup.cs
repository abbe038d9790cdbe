/*
 * A marker interface with no members; implementing it tags a type as a popup.
 */
namespace Quavarel.UI
{
    public interface IUIPopup
    {
    }
}
