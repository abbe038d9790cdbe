/*
 * Declares a single parameterless Deselect call for implementing types.
 */
namespace PrideLin
{
    public interface KoIDeSelectableItem
    {
        void Deselect();
    }
}
