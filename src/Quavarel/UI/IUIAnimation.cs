namespace Quavarel.UI
{
    /// <summary>
    /// An animation of one entity, sampled at t from 0 to 1 over Duration seconds.
    /// </summary>
    public interface IUIAnimation
    {
        float Duration { get; }

        IUIEntity Entity { get; }

        void Animate(float t);
    }

    public delegate void UIAnimationCallback(IUIEntity entity);
}
