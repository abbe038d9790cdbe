/*
 * Panel base whose Show and Hide just activate or deactivate the GameObject; subclasses extend
 * them.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public abstract class UdPanelBase : MonoBehaviour
    {
        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
