/*
 * Drives an IUIAnimation by wall-clock time rather than frame time. Each Step adds the real
 * seconds since the previous Step, scaled by timeScale, to elapsedTime, and passes elapsedTime /
 * Duration to Animate as t. A negative timeScale plays the animation backward. The animator stops
 * itself and calls the callback with the animation's entity once t reaches 1 going forward or 0
 * going backward. Stop ends it early and can snap it to the end it was heading toward. Step has to
 * be called repeatedly, for example once per frame.
 */
using UnityEngine;

namespace Quavarel.UI {
    /// <summary>
    /// A class that play animation ideally based on time
    /// </summary>
    public class UIAnimator {
        protected System.DateTime lastAnimateTime;
        protected IUIAnimation animation;
        protected UIAnimationCallback callback;

        protected float elapsedTime;
        public float timeScale;

        protected bool isAnimating;

        public UIAnimator(IUIAnimation animation, UIAnimationCallback callback, float timeScale = 1f, float startTime = 0) {
            this.animation = animation;
            this.timeScale = timeScale;
            this.callback = callback;
            // The clock starts at construction, so the first Step counts all the time since the
            // animator was created.
            this.lastAnimateTime = System.DateTime.Now;
            this.isAnimating = true;
            this.elapsedTime = startTime;
        }

        public float ElapsedTime {
            get { return elapsedTime; }
            protected set { elapsedTime = value; }
        }

        public bool IsAnimating {
            get { return isAnimating; }
            protected set { isAnimating = value; }
        }

        /// <summary>
        /// Used each tick  to step animation
        /// </summary>
        public void Step() {
            // Nothing if not animating
            if (isAnimating) {
                // Get last time
                float delta = (float)((System.DateTime.Now - lastAnimateTime).TotalSeconds);
                // Increment time
                elapsedTime += delta * timeScale;
                // Set last time
                lastAnimateTime = System.DateTime.Now;
                // Do the animation
                if (animation != null) {
                    // Defines t value for animation and animate
                    float t = elapsedTime / animation.Duration;
                    // t is not clamped before Animate. For example, with a Duration of 2 and an
                    // elapsedTime of 2.5, Animate receives 1.25 and then the animator stops.
                    animation.Animate(t);
                    // Check done
                    if (t >= 1f && timeScale > 0f || t <= 0f && timeScale < 0f) {
                        // Stop 
                        StopAndDispatch();
                    }
                }
            }
        }

        public void Stop(bool snap = false) {
            if (isAnimating) {
                if (snap && animation != null) {
                    if (timeScale > 0f) {
                        elapsedTime = animation.Duration;
                        animation.Animate(1f);
                    } else if (timeScale < 0f) {
                        elapsedTime = 0f;
                        animation.Animate(0f);
                    }
                }
                StopAndDispatch();
            }
        }

        /// <summary>
        /// Set the animation at position t 
        /// </summary>
        /// <param name="t">T.</param>
        public void SetPosition(float t) {
            if (animation != null) {
                // isAnimating is left unchanged, so a running animator continues from this
                // position on the next Step.
                elapsedTime = t * animation.Duration;
                animation.Animate(t);
            }
        }

        protected void StopAndDispatch() {
            // The flag is cleared before the callback, so the callback already sees IsAnimating as
            // false. If animation is null, the callback is never called.
            isAnimating = false;
            if (callback != null && animation != null) {
                callback(animation.Entity);
            }
        }
    }
}
