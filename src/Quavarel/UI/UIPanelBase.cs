/*
 * Panel entity type with no behaviour beyond what UIEntityBase provides.
 */
using UnityEngine;

namespace Quavarel.UI {
    public class UIPanelBase : UIEntityBase, IUIEntity, IUIPanel {
    }
}
