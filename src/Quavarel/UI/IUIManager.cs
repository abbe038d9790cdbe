namespace Quavarel.UI
{
    /// <summary>
    /// What an entity needs from the manager that spawned it.
    /// </summary>
    public interface IUIManager
    {
        void Sort();

        bool DespawnHandle(UIHandle handle);

        bool DespawnHandle(UIHandle handle, UIAnimator animator);

        UIAnimator AnimateEntity(IUIAnimation animation, UIAnimationCallback callback = null, float timeScale = 1, float startTime = 0);
    }
}
