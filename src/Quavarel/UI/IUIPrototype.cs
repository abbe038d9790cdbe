namespace Quavarel.UI
{
    /// <summary>
    /// Describes a UI entity to spawn: its id, category, kind and prefab.
    /// </summary>
    public interface IUIPrototype
    {
        string ID { get; }

        string Category { get; }

        UIEntityType EntityType { get; }

        object Prefab { get; }
    }
}
