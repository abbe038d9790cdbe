/*
 * Lets the player type a redeem code, upper-cases it as typed, and shows a localized message for
 * the reward manager's verdict.
 */
using UnityEngine;

using PrideLin;
using UndeadCityRun;

using UnityEngine.UI;

public class RedeemScreen : Quavarel.KoBaseMonoBehaviour
{
	[SerializeField]
	protected Text titleLabel;
	[SerializeField]
	protected Text descLabel;
	[SerializeField]
	protected InputField codeInputField;

	public void OnCodeChanged()
	{
		codeInputField.text = codeInputField.text.ToUpper();
	}

	public void ClaimCode()
	{
		// Redemption returns its result directly, and the switch below maps it to a localization
		// key shown in descLabel.
		UdRewardManager.RedeemResult res = KoSingletonComponent<UdRewardManager>.Instance.RedeemCode(codeInputField.text);

		switch(res)
		{
		case UdRewardManager.RedeemResult.Successful:
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_redeem_successful");
			break;
		case UdRewardManager.RedeemResult.Expired:
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_redeem_expired");
			break;
		case UdRewardManager.RedeemResult.AlreadyClaimed:
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_redeem_already_owned");
			break;
		case UdRewardManager.RedeemResult.InvalidCode:
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_redeem_invalid_code");
			break;
		// Any result value not listed above falls back to the generic failure text.
		default:
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_redeem_failed");
			break;
		}
	}
}
