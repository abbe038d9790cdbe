namespace Quavarel.UI
{
    /// <summary>
    /// A spawned UI screen: it keeps its prototype and is told when it opens and closes.
    /// </summary>
    public interface IUIEntity
    {
        IUIPrototype Prototype { get; set; }

        void OnInitialize(UIHandle handle, IUIManager manager, object[] args);

        void OnTerminate();
    }
}
