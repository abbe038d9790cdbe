/*
 * Sets an image's fill within a configurable slice between _min and _max, either directly or from
 * a 0–1 value.
 */
using UnityEngine;

using UnityEngine.UI;

namespace UndeadCityRun
{
    public class UdHudPowerUp : MonoBehaviour
    {
        [SerializeField]
        protected Image _bar;
        [Range(0.0f,1.0f)]
        [SerializeField]
        private float _min;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float _max = 1.0f;

        /// <summary>
        /// pValue is mapped into the _min–_max slice, so with 0.2 and 0.8 a value of 0.25 gives
        /// 0.35. Mathf.Lerp clamps pValue to 0–1.
        /// </summary>
        public void UpdateBar(float pValue, float pTime)
        {
            _bar.fillAmount = Mathf.Lerp(_min, _max, pValue);
        }

        public void Fill()
        {
            _bar.fillAmount = _max;
        }

        public void Empty()
        {
            _bar.fillAmount = _min;
        }

        public float barFillAmount()
        {
            return _bar.fillAmount;
        }



    }
}
