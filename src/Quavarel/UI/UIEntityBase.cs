/*
 * Base for UI entities placed by a UI manager: the manager passes a handle and itself to
 * OnInitialize, which stores them, runs the subclass setup, then plays any in-animation and
 * announces the open. Closing goes back to the same manager, either straight away or through an
 * out-animation. The open, close and animate events all carry the prototype ID read through the
 * handle's entity.
 */
using UnityEngine;
using Quavarel;
using PrideLin.Pool;

namespace Quavarel.UI
{
    public class UIEntityBase : KoBaseMonoBehaviour, IUIEntity
    {
        public const string UI_ANIMATE_IN = "UI_ANIMATE_IN";
        public const string UI_ANIMATE_OUT = "UI_ANIMATE_OUT";
        public const string UI_OPEN = "UI_OPEN";
        public const string UI_CLOSE = "UI_CLOSE";

        protected IUIAnimation outAnimation;
        protected IUIAnimation inAnimation;
        protected IUIPrototype prototype;

        UIHandle handle;
        public UIHandle Handle { get { return handle; } private set { handle = value; } }

        IUIManager manager;
        public IUIManager Manager { get { return manager; } private set { manager = value; } }

        public virtual IUIPrototype Prototype
        {
            get
            {
                return prototype;
            }
            set
            {
                prototype = value;
            }
        }

        /// <summary>
        /// Draw order kept on the handle; the manager only resorts when the value actually changes.
        /// </summary>
        public int LayerZ { 
            get
            {
                return handle.layerZ;
            }
            set
            {
                if (handle.layerZ != value)
                {
                    handle.layerZ = value;
                    Manager.Sort();
                }
            }
        }

        public virtual void OnInitialize(UIHandle handle, IUIManager manager, object[] args)
        {
            // Handle and Manager are set before the subclass overload so it can use them, and the
            // in-animation check follows it so a subclass can assign inAnimation there.
            this.Handle = handle;
            this.Manager = manager;
            OnInitialize(args);

            if (inAnimation != null)
            {
                KoEvents.DispatchEvent(UI_ANIMATE_IN, this.Handle.entity.Prototype.ID);
                Manager.AnimateEntity(inAnimation);
            }
            
            KoEvents.DispatchEvent(UI_OPEN, this.Handle.entity.Prototype.ID);

        }

        /// <summary>
        /// Subclass hook for the manager's extra arguments; does nothing by default.
        /// </summary>
        public virtual void OnInitialize(object[] args)
        {
            
        }

        public virtual void OnTerminate()
        {
        }

        public void Close()
        {
            manager.DespawnHandle(Handle);
        }

        public virtual void AnimateAndClose()
        {
            // UI_CLOSE is sent in both branches, before despawning; UI_ANIMATE_OUT only when an
            // out-animation exists.
            KoEvents.DispatchEvent(UI_CLOSE, this.Handle.entity.Prototype.ID);
            if (outAnimation != null)
            {
                KoEvents.DispatchEvent(UI_ANIMATE_OUT, this.Handle.entity.Prototype.ID);
                // The out-animation goes to the manager together with the handle to despawn;
                // without one the entity closes at once.
                Manager.DespawnHandle(handle, new UIAnimator(outAnimation, null, 1f, 0f));
            }
            else
            {
                Close();
            }
        }
    }

}
