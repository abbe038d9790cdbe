/*
 * Edits the player's display name through the PlayFab manager. The field is filled from the
 * current short name on each enable, and the outcome of a change is shown as localized text.
 */
using UnityEngine;

using UnityEngine.UI;

using PrideLin;
using Quavarel.Managers;
using UndeadCityRun;

public class SetDisplayNameScreen : Quavarel.KoBaseMonoBehaviour
{
	[SerializeField]
	protected Text titleLabel;
	[SerializeField]
	protected Text descLabel;
	[SerializeField]
	protected InputField displayNameInput;

	protected void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		// A null short name shows as an empty field.
		displayNameInput.text = KoSingletonManager<UdPlayFabManager>.Get.ShortDisplayName ?? string.Empty;
	}

	public void SetDisplayName()
	{
		KoSingletonManager<UdPlayFabManager>.Get.SetDisplayNameIfDifferent(displayNameInput.text, OnSetDisplayNameResult);
	}

	private void OnSetDisplayNameResult(bool successful)
	{
		if (successful)
		{
			// On success the player data keeps the name as the PlayFab manager now reports it,
			// rather than the raw field text.
			KoSingletonPrefab<UdPlayerData>.Instance.desiredDisplayName = KoSingletonManager<UdPlayFabManager>.Get.ShortDisplayName;
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_set_displayname_success");
		}
		else
		{
			descLabel.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_set_displayname_failed");
		}
	}
}
