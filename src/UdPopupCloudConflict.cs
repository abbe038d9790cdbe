/*
 * Shows a popup that compares the save on this device with a cloud save and lets the player keep
 * one of them. Init stores the change context and then calls Refresh. Refresh fills the local
 * entry from UdPlayerData and the current time. When a context with a cloudLoadContext is present,
 * Refresh also fills the cloud entry from values loaded out of that context; otherwise it switches
 * to a yes/no question and hides the cloud entry. Each choice handler passes the choice to the
 * context when there is one, then unregisters the popup from UdHudManager and destroys it.
 */
using UnityEngine;
using PrideLin;
using UnityEngine.UI;

using System;
using System.Collections.Generic;


using UndeadCityRun;

public class UdPopupCloudConflict : Quavarel.KoBaseMonoBehaviour {

	public const string FACE_PREFIX = "character_face_";

	/// <summary>
	/// Set by Init; a null context, or one whose cloudLoadContext is null, puts Refresh into the
	/// logout layout.
	/// </summary>
	public UdPlayFabChangeContext playFabContext;

	[SerializeField]
	protected Text description;


	[SerializeField]
	protected Text localSaveButtonLabel;
	[SerializeField]
	protected Text cloudSaveButtonLabel;

	public ConflictEntry localSave;
	public ConflictEntry cloudSave;


	public void Init(UdPlayFabChangeContext context)
	{
		playFabContext = context;
		// Refresh reads playFabContext, so the field has to be assigned before this call.
		Refresh();
	}

	public void Refresh()
	{
		UdCharacterSettings character = UdGameManager.Instance.Settings.GetCharacterSettings(UdPlayerData.Instance.CurrentCharacter);

		localSave.coins.text = UdPlayerData.Instance.NumItem("coins").ToString();
		localSave.medKits.text = UdPlayerData.Instance.NumItem("first aid kit").ToString();
		localSave.Character.text = character.Name;
		// The local entry shows the moment the popup was refreshed rather than a stored save time,
		// in the "G" format: general date plus long time in the current culture.
		localSave.Time.text = DateTime.Now.ToString("G");

		// The icon image is optional, and if the atlas lookup returns no sprite, the image keeps
		// its current sprite.
		if(localSave.characterIcon)
		{
			Sprite icon = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/CharacterRenderAtlas", FACE_PREFIX +character.Name.ToLower());
            
			if(icon)
			{
				localSave.characterIcon.sprite = icon;
			}
		}

		// With no cloud data, the local-save button is labelled yes and the cloud-save button no,
		// and only the local entry stays visible.
		if(playFabContext == null || playFabContext.cloudLoadContext == null)
		{
			description.text= KoLocalizationManager.Instance.Translate("ui_cloud_conflict_description_logout");

			localSaveButtonLabel.text = KoLocalizationManager.Instance.Translate("ui_yes");
			cloudSaveButtonLabel.text = KoLocalizationManager.Instance.Translate("ui_no");
			cloudSave.conatiner.SetActive(false);
            
        }
		else
		{
			cloudSave.conatiner.SetActive(true);
			localSave.conatiner.SetActive(true);

			localSaveButtonLabel.text = KoLocalizationManager.Instance.Translate("ui_local");
			cloudSaveButtonLabel.text = KoLocalizationManager.Instance.Translate("ui_cloud");
			description.text= KoLocalizationManager.Instance.Translate("ui_cloud_conflict_description");
        		

			// Missing keys fall back to default(DateTime), character index 0 and an empty
			// inventory, so a cloud save without lastPlayedCharacter shows character 0's name.
			DateTime cloudLastSave = playFabContext.cloudLoadContext.LoadDateTime("lastSaveTime",default(DateTime));
			int cloudLastPlayed = playFabContext.cloudLoadContext.LoadInt("lastPlayedCharacter",0);
			string inventoryString = playFabContext.cloudLoadContext.LoadString("inventory",null);
			UdCharacterSettings charSettings = UdGameManager.Instance.Settings.GetCharacterSettings(cloudLastPlayed);


			Dictionary<string,int> inventory = playFabContext.cloudLoadContext.LoadObject("inventory",new Dictionary<string, int>());
			
			cloudSave.Time.text = cloudLastSave.ToString("G");
			cloudSave.Character.text = charSettings.Name;
			// Items absent from the cloud inventory are shown as "0".
			if(inventory.ContainsKey("coins"))
			{
				cloudSave.coins.text = inventory["coins"].ToString();
			}
			else 
			{
				cloudSave.coins.text = "0";
			}

			if(inventory.ContainsKey("first aid kit"))
			{
				cloudSave.medKits.text = inventory["first aid kit"].ToString();
			}
			else 
			{
				cloudSave.medKits.text = "0";
			}
			if(cloudSave.characterIcon)
			{
				Sprite icon = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/CharacterRenderAtlas",FACE_PREFIX+ charSettings.Name.ToLower());
				
				if(icon)
				{
					cloudSave.characterIcon.sprite = icon;
				}
			}
		}
	}

	/// <summary>
	/// Keeps the device save; UdPopupManager also registers this as the popup's close action, so
	/// closing the popup counts as choosing local.
	/// </summary>
	public void UseLocalSave()
	{
		if(playFabContext != null)
		{
			playFabContext.UseLocalSave();
		}
		UdHudManager.Instance.UngregisterObject(gameObject);
		Destroy(gameObject);
	}


	/// <summary>
	/// Without a context, this only closes the popup, the same as UseLocalSave does.
	/// </summary>
	public void UseCloudSave()
	{
		if(playFabContext != null)
		{
			playFabContext.UseCloudSave();
		}

		UdHudManager.Instance.UngregisterObject(gameObject);
		Destroy(gameObject);
	}
}
