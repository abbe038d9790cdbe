/*
 * Holds the duration and target entity that position animations share. It caches the entity's
 * Transform when the entity is a MonoBehaviour, so a subclass's Animate can move it.
 */
using UnityEngine;

namespace Quavarel.UI {
    /// <summary>
    /// Base class that stores the entity and transform information 
    /// </summary>
    public abstract class UIPositionAnimation : IUIAnimation {
        protected float duration;
        protected IUIEntity entity;
        protected Transform transform;

        abstract public void Animate(float t);

        public UIPositionAnimation(IUIEntity entity, float duration) {
            this.entity = entity;
            this.duration = duration;
            // A null entity, or one that is not a MonoBehaviour, leaves transform null.
            if (entity != null) {
                MonoBehaviour entityMonoBehaviour = entity as MonoBehaviour;
                if (entityMonoBehaviour != null) {
                    transform = entityMonoBehaviour.transform;
                }
            }
        }

        public float Duration {
            get { return duration; }
        }

        public IUIEntity Entity {
            get { return entity; }
        }
    }
}
