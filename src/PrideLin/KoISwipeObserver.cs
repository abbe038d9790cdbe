/*
 * Receives swipe notifications through one method per direction: left, right, up and down.
 */
namespace PrideLin
{
    public interface KoISwipeObserver
    {
        void OnSwipeLeft();

        void OnSwipeRight();

        void OnSwipeUp();

        void OnSwipeDown();
    }
}
