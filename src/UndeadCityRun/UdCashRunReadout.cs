/*
 * Shows the cash earned during a run and widens its box to fit the number of digits, never
 * narrower than a set minimum.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


using PrideLin;

namespace UndeadCityRun
{
	public class UdCashRunReadout : MonoBehaviour 
	{
        #region Fields

        [SerializeField]
        private KoAnimatedText _cashAmountText;

        [SerializeField]
        private float _scoreMargin;

        [SerializeField]
        private float _scoreDigitWidth;

        [SerializeField]
        private float _minWidth;

        private RectTransform _rectTransform;

        #endregion

        #region Event Handlers

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The width is max(minWidth, margin + digits × digitWidth). For example, 12345 has Log10 ≈
        /// 4.09, so 5 digits; with a margin of 20 and a digit width of 15 that gives 95. Whether
        /// the object is active in the hierarchy is passed as the second argument to UpdateText.
        /// </summary>
        public void UdpateCash(int pValue)
        {
            int numDigits = Mathf.FloorToInt(Mathf.Log10(pValue) + 1);

            Vector2 rectSizeDelta = _rectTransform.sizeDelta;
            rectSizeDelta.x = Mathf.Max(_minWidth, _scoreMargin + (numDigits * _scoreDigitWidth));
            _rectTransform.sizeDelta = rectSizeDelta;

            _cashAmountText.UpdateText(pValue.ToString(), gameObject.activeInHierarchy);
        }

        #endregion
    }
}
