/*
 * Editor-style screen that keeps a list of redeem code records in PlayFab title data under one
 * key. On Awake it configures the PlayFab helper and downloads the list, building one row object
 * per record. Rows add and remove records through this class, and uploading serializes the whole
 * list back as JSON under the same key.
 */
using UnityEngine;

using System.Collections.Generic;

using Quavarel;
using Quavarel.Utils;

public class RedeemCodePortal : Quavarel.KoBaseMonoBehaviour
{
	protected const string REDEEM_CODE_KEY = "RedeemCodes";

	[SerializeField]
	protected string PlayFabTitle;
	[SerializeField]
	protected string PlayFabSecret;

	[SerializeField]
	protected GameObject codePrefab;

	[SerializeField]
	protected Transform codeParent;

	/// <summary>
	/// redeemCodes and entries are kept in step: each add and remove touches both lists.
	/// </summary>
	protected List<UdRedeemCodeData> redeemCodes = new List<UdRedeemCodeData>();
	protected List<RedeemCodeEntry> entries = new List<RedeemCodeEntry>();

	protected PlayFabTools playFab = new PlayFabTools();

	protected override void Awake()
	{
		base.Awake();

		playFab.TitleID = PlayFabTitle;
		playFab.SecretKey = PlayFabSecret;
		DownloadFromPlayFab();
	}

	public void RemoveFromList(RedeemCodeEntry entry)
	{
		// List.Remove matches the row's data reference; the removal stays local until
		// UploadToPlayFab is called.
		redeemCodes.Remove(entry.data);
		entries.Remove(entry);

		Destroy(entry.gameObject);
	}

	public void AddCodeToList(UdRedeemCodeData codeData)
	{
		GameObject newCodeEntry = Instantiate(codePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		// Example: with the add row and three code rows present, the new row makes childCount 5,
		// so the sibling index of 3 set below puts it just before the add row.
		newCodeEntry.transform.SetParent(codeParent, false);

		RedeemCodeEntry redeemCode = newCodeEntry.GetComponent<RedeemCodeEntry>();
		redeemCode.data = codeData;
		redeemCode.portal = this;

		// adding code in second to last position, because the last code entry is the add code entry.
		redeemCode.transform.SetSiblingIndex(codeParent.childCount - 2);

		redeemCode.Refresh();
		entries.Add(redeemCode);
		redeemCodes.Add(codeData);
	}

	public void DownloadFromPlayFab()
	{
		// Clearing first means a repeated download replaces the rows instead of appending
		// duplicates.
		ClearList();
		playFab.GetTitleData(OnTitleDataDownloaded, new List<string>{REDEEM_CODE_KEY});
	}

	public void UploadToPlayFab()
	{
		string data = KoNewtonsoft.Json.JsonConvert.SerializeObject(redeemCodes);
		playFab.SetTitleData(REDEEM_CODE_KEY, data, delegate (bool successful)
		{
			if(successful)
			{
				KoLogger.Log("Successfully uploaded redeem codes");
			}
			else
			{
				KoLogger.LogError("Failed to upload redeem codes");
			}
		});
	}

	protected void OnTitleDataDownloaded(Dictionary<string, string> titleData)
	{
		if(titleData != null)
		{
			string serializedData;
			if(titleData.TryGetValue(REDEEM_CODE_KEY, out serializedData))
			{
				try
				{
					// If parsing throws, the exception is swallowed and the list stays empty after
					// ClearList.
					List<UdRedeemCodeData> parsedData = KoNewtonsoft.Json.JsonConvert.DeserializeObject<List<UdRedeemCodeData>>(serializedData);

					for(int i = 0; i < parsedData.Count; i++)
					{
						AddCodeToList(parsedData[i]);
					}
				}
				catch
				{
				}
			}
		}
	}

	protected void ClearList()
	{
		// Walks backwards because RemoveFromList shrinks entries on each call.
		for(int i = entries.Count - 1; i >= 0; i--)
		{
			RemoveFromList(entries[i]);
		}
	}
}
