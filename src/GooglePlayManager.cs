using UnityEngine;

public class GooglePlayManager : MonoBehaviour
{
    public static GooglePlayManager instance;
    [HideInInspector]
    public bool GoogleAccessTokenLoaded = false;
    [HideInInspector]
    public string GoogleAccessToken = string.Empty;

    void Start()
    {
        // The last started instance wins the static reference.
        instance = this;
        // Select the Google Play Games platform as our social platform implementation
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        // The platform must be initialized and activated before Social calls route to Play Games.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();

        //try an authenticate / login
        Social.localUser.Authenticate((bool success) => {
            Debug.Log("[GooglePlayManager] SERVICES CONNECTED: " + success);
        });
    }

    /// <summary>
    /// Stores the token and marks it loaded; nothing in this class requests it.
    /// </summary>
    public void AccessTokenCallback(string token)
    {
        GoogleAccessTokenLoaded = true;
        GoogleAccessToken = token;
    }
}
