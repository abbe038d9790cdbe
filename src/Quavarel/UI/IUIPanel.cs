/*
 * A marker interface with no members; implementing it tags a type as a panel.
 */
namespace Quavarel.UI
{
    public interface IUIPanel
    {
    }
}
