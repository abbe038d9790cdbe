/*
 * Rate button. On Android it opens the store page for the serialized Google Play id. On other
 * platforms it configures RateMyApp with the Apple id and fixed English prompt texts, then shows
 * its alert.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoRateUsButton : MonoBehaviour {

		[SerializeField] private Button button;

		[SerializeField] private string AppleID = string.Empty;

		[SerializeField] private string GooglePlayID = string.Empty;

		private const string ANDROID_MARKET_URL_FORMAT = "market://details?id={0}";

		// Use this for initialization
		void Start ()
		{
			button.onClick.AddListener(OnClick);
		}

		private void OnClick()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				// GooglePlayID fills the {0} of the market URL, so an empty id produces a link
				// with no package id.
				Application.OpenURL(string.Format(ANDROID_MARKET_URL_FORMAT, GooglePlayID));
			}
			else
			{
	            const string rateAppTitle = "Rate Us!";
	            const string rateAppMessage = "Please rate our game!";
	            const string rateAppOkMessage = "OK!";
	            const string rateAppCancelMessage = "Ask Me Later";
	            const string rateAppNeverMessage = "No Thanks";

	            RateMyApp.SetShowAlertThreshold(0);
				RateMyApp.Setup(AppleID, rateAppTitle, rateAppMessage, rateAppOkMessage, rateAppCancelMessage, rateAppNeverMessage);
				RateMyApp.ShowRateAppAlert(true);
			}
		}
	}
}
