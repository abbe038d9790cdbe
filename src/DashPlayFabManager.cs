/*
 * Drives a PlayFab account screen. The email and password fields feed registration or login, and
 * each success runs the GetUserRole cloud script, whose logs are printed to outputLabel.
 * PromoteUserToRole looks up another account by email and runs PromoteUserRole with the role
 * picked in the dropdown. As a loadable object, its load finishes at once after Initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Quavarel.Extensions;
using Quavarel.Utils;
using PlayFab;
using PlayFab.ClientModels;
using Quavarel.PlayFab;
using UnityEngine.UI;

public class DashPlayFabManager : KoPlayFabManager<DashPlayFabManager>, ILoadable{
    //	Used when registering or logging into PlayFab
    [SerializeField]
    protected InputField emailInput;
    [SerializeField]
    protected InputField passwordInput;

    //	Used to change a user's role
    [SerializeField]
    protected InputField actionUserEmail;
    [SerializeField]
    protected Dropdown actionRoleDropdown;

    //	Where logs and errors are shown
    [SerializeField]
    protected Text outputLabel;

    protected LoadResponse loadResponse; //	Load Response

    #region Loadable Object Methods
    public IEnumerator BeginLoad(){
        Initialize();
        // Load finishes in its first step with no yield in between: the response is marked
        // complete and successful before IsLoaded is raised.
        SetLoadResponse(true);
        IsLoaded = true;
        yield break;
    }

    public void ResetData(){
        throw new System.NotSupportedException();
    }

    public LoadResponse GetLoadResponse(){
        return loadResponse;
    }

    public void SetLoadResponse(bool loadComplete, bool success = true, string message = ""){
        loadResponse.loadComplete = loadComplete;
        loadResponse.success = success;
        loadResponse.message = message;
    }
    #endregion Loadble Object Methods

    //	Register a new PlayFab account
	public void Register(){
        //	When completed, fetch the player's role
		RegisterPlayFabAccount(null, emailInput.text, passwordInput.text, delegate(bool successful) {
			if (successful) {
				RequestRole();
			}
		});
	}

    //	Log into a PlayFab account
	public void Login (){
        //	When completed, fetch the player's role
		LoginWithEmail(emailInput.text, passwordInput.text, delegate(bool successful) {
			if (successful) {
				RequestRole();
			}
		});
	}

    //	Get a player's role and show the cloud script logs
    public void RequestRole(){
		// Each returned log becomes a "Level: Message" line; on error only the error code and
		// message are shown.
		StartCoroutine (ClientAPI.ExecuteCloudScript ("GetUserRole", null, true, delegate(ExecuteCloudScriptResult result, PlayFabError error) {
			if (error != null) {
				outputLabel.text = string.Format("{0}, {1}", error.Error, error.ErrorMessage);
			} else {
				StringBuilder logs = new StringBuilder();
				for (int i = 0; i < result.Logs.Count; i++ ) {
					logs.AppendFormat("{0}: {1}\n", result.Logs[i].Level, result.Logs [i].Message);
				}
				outputLabel.text = logs.ToString();
			}
		}));
	}

    //	Call a cloud script that promotes a user's role to the specified one
	public void PromoteUserToRole() {
		// When not logged in, the call does nothing and writes no output.
		if (IsLoggedIn) {
			StartCoroutine (ClientAPI.FindPlayerInfo (delegate(UserAccountInfo userInfo, PlayFabError error) {
				if (userInfo != null) {
					PromoteUserRequest promoteUserRequest = new PromoteUserRequest();
					promoteUserRequest.userPlayFabID = userInfo.PlayFabId;
					// The dropdown value is turned into a Roles member and sent as its integer, so
					// Admin is sent as 9, not 3.
					promoteUserRequest.desiredRole = (int)EnumExtensions.GetEnum<Roles>(actionRoleDropdown.GetValue(), true);
					RunCloudScript("PromoteUserRole", promoteUserRequest, delegate(ExecuteCloudScriptResult result) {
						outputLabel.text = result.GetEncodedLog();
					});
				} else {
					// Reached whenever no account info comes back; the error object itself is
					// never shown.
					outputLabel.text = "Unable to find user";
				}
			}, null, actionUserEmail.text));
		}
    }

    #region Helper Methods/Structs/Enums
	private struct PromoteUserRequest{
		public string userPlayFabID;
		public int desiredRole;
	}

	/// <summary>
	/// The numbers are explicit and not contiguous, and PromoteUserToRole sends them as they are,
	/// so changing them changes what the cloud script receives.
	/// </summary>
	public enum Roles{
		User = 0,
		Moderator = 1,
		SuperModerator = 2,
		Admin = 9
	}
    #endregion Helper Methods/Structs/Enums
}
