/*
 * Declares a single parameterless Select call for implementing types.
 */
namespace PrideLin
{
    public interface KoISelectableItem
    {
        void Select();
    }
}
