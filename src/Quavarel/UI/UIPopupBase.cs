/*
 * Popup entity that, on initialization, takes top-anchored fall-in and fall-out animations from
 * the shared UIAnimationLab and exposes a list of result values by typed index.
 */
using UnityEngine;
using System.Collections.Generic;
using Quavarel.Managers;

namespace Quavarel.UI {
    public class UIPopupBase : UIEntityBase, IUIEntity, IUIPopup {
        protected List<object> returnValues = new List<object>();

        public virtual int ReturnValueCount {
            get {
                return returnValues.Count;
            }
        }

        public override void OnInitialize(params object[] args) {
            base.OnInitialize(args);

            inAnimation = KoSingletonManager<UIAnimationLab>.Get.FallIn(UIAnimationLab.Anchor.Top, this);
            outAnimation = KoSingletonManager<UIAnimationLab>.Get.FallOut(UIAnimationLab.Anchor.Top, this);
        }

        /// <summary>
        /// Out-of-range indexes log and return default(T); an in-range value of another type
        /// returns default(T) silently. With values [5, "ok"], index 0 as int gives 5 and index 1
        /// as int gives 0.
        /// </summary>
        public virtual T GetReturnValue<T>(int index) {
            T result = default(T);

            if (index >= 0 && index < returnValues.Count) {
                if (returnValues[index] is T) {
                    result = (T) returnValues[index];
                }
            }
            else {
                Debug.LogErrorFormat("[UIPanelBase] GetReturnValue: Index {0} is out of bounds", index);
            }

            return result;
        }
    }
}
