// Stand-in for the PlayFab SDK: client request and result models the game uses.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    /// <summary>
    /// The PlayFab SDK's CloudScriptRevisionOption also has Latest = 1 between these two; this stub
    /// leaves it out, though Live and Specific keep the SDK's numbers.
    /// </summary>
    public enum CloudScriptRevisionOption
    {
        Live = 0,
        Specific = 2
    }

    public class PlayFabResultCommon<TRequest>
    {
        public TRequest Request;
    }

    /// <summary>
    /// The SDK's LoginResult also reports fields such as NewlyCreated and LastLoginTime, but this
    /// stub carries only the id and the session ticket.
    /// </summary>
    public class LoginResult : PlayFabResultCommon<object>
    {
        public string PlayFabId;
        public string SessionTicket;
    }

    /// <summary>
    /// In the SDK the login requests also take TitleId and InfoRequestParameters; the stub's
    /// requests hold only the fields listed.
    /// </summary>
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginWithKongregateRequest
    {
        public string KongregateId;
        public string AuthTicket;
        public bool? CreateAccount;
    }

    public class LoginWithGameCenterRequest
    {
        public string PlayerId;
        public bool? CreateAccount;
    }

    public class LoginWithGoogleAccountRequest
    {
        public string AccessToken;
        public bool? CreateAccount;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
    }

    public class LoginWithPlayFabRequest
    {
        public string Username;
        public string Password;
    }

    public class LoginWithEmailAddressRequest
    {
        public string Email;
        public string Password;
    }

    public class RegisterPlayFabUserRequest
    {
        public string Username;
        public string Email;
        public string Password;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult : PlayFabResultCommon<RegisterPlayFabUserRequest>
    {
        public string PlayFabId;
        public string SessionTicket;
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
    }

    public class LinkCustomIDResult : PlayFabResultCommon<LinkCustomIDRequest>
    {
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon<UpdateUserTitleDisplayNameRequest>
    {
        public string DisplayName;
    }

    public class TitleNewsItem
    {
        public DateTime Timestamp;
        public string NewsId;
        public string Title;
        public string Body;
    }

    public class GetTitleNewsRequest
    {
        public int? Count;
    }

    public class GetTitleNewsResult : PlayFabResultCommon<GetTitleNewsRequest>
    {
        public List<TitleNewsItem> News;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
        public int? SpecificRevision;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon<ExecuteCloudScriptRequest>
    {
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
        public double ExecutionTimeSeconds;
        public ScriptExecutionError Error;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public UserTitleInfo TitleInfo;
    }

    /// <summary>
    /// The SDK's UserDataRecord also has LastUpdated and Permission, but here only Value is kept.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    /// <summary>
    /// The SDK's ItemInstance has many more fields, such as CatalogVersion and DisplayName, while
    /// the stub keeps three.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public int? RemainingUses;
    }

    public class CatalogItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
    }

    public class GetUserCombinedInfoRequest
    {
        public string PlayFabId;
        public string Email;
        public string TitleDisplayName;
        public bool? GetAccountInfo;
        public bool? GetInventory;
        public bool? GetVirtualCurrency;
        public bool? GetUserData;
        public bool? GetReadOnlyData;
    }

    public class GetUserCombinedInfoResult : PlayFabResultCommon<GetUserCombinedInfoRequest>
    {
        public string PlayFabId;
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, UserDataRecord> Data;
        public Dictionary<string, UserDataRecord> ReadOnlyData;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon<GetUserDataRequest>
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon<UpdateUserDataRequest>
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon<GetTitleDataRequest>
    {
        public Dictionary<string, string> Data;
    }

    public class GameCenterPlayFabIdPair
    {
        public string GameCenterId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromGameCenterIDsRequest
    {
        public List<string> GameCenterIDs;
    }

    public class GetPlayFabIDsFromGameCenterIDsResult : PlayFabResultCommon<GetPlayFabIDsFromGameCenterIDsRequest>
    {
        public List<GameCenterPlayFabIdPair> Data;
    }

    public class GooglePlayFabIdPair
    {
        public string GoogleId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromGoogleIDsRequest
    {
        public List<string> GoogleIDs;
    }

    public class GetPlayFabIDsFromGoogleIDsResult : PlayFabResultCommon<GetPlayFabIDsFromGoogleIDsRequest>
    {
        public List<GooglePlayFabIdPair> Data;
    }

    public class KongregatePlayFabIdPair
    {
        public string KongregateId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromKongregateIDsRequest
    {
        public List<string> KongregateIDs;
    }

    public class GetPlayFabIDsFromKongregateIDsResult : PlayFabResultCommon<GetPlayFabIDsFromKongregateIDsRequest>
    {
        public List<KongregatePlayFabIdPair> Data;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public List<string> Tags;
    }

    public class GetFriendsListRequest
    {
        public bool? IncludeSteamFriends;
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendsListResult : PlayFabResultCommon<GetFriendsListRequest>
    {
        public List<FriendInfo> Friends;
    }

    public class AddFriendRequest
    {
        public string FriendPlayFabId;
    }

    public class AddFriendResult : PlayFabResultCommon<AddFriendRequest>
    {
        public bool Created;
    }

    public class RemoveFriendRequest
    {
        public string FriendPlayFabId;
    }

    public class RemoveFriendResult : PlayFabResultCommon<RemoveFriendRequest>
    {
    }

    public class SetFriendTagsRequest
    {
        public string FriendPlayFabId;
        public List<string> Tags;
    }

    public class SetFriendTagsResult : PlayFabResultCommon<SetFriendTagsRequest>
    {
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class UpdateUserStatisticsRequest
    {
        public Dictionary<string, int> UserStatistics;
    }

    public class UpdateUserStatisticsResult : PlayFabResultCommon<UpdateUserStatisticsRequest>
    {
    }

    public class GetUserStatisticsRequest
    {
    }

    public class GetUserStatisticsResult : PlayFabResultCommon<GetUserStatisticsRequest>
    {
        public Dictionary<string, int> UserStatistics;
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetFriendLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public bool? IncludeSteamFriends;
        public bool? IncludeFacebookFriends;
    }

    public class GetLeaderboardResult : PlayFabResultCommon<object>
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundCurrentUserRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
    }

    public class GetLeaderboardAroundCurrentUserResult : PlayFabResultCommon<GetLeaderboardAroundCurrentUserRequest>
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetFriendLeaderboardAroundCurrentUserRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public bool? IncludeSteamFriends;
        public bool? IncludeFacebookFriends;
    }

    public class GetFriendLeaderboardAroundCurrentUserResult : PlayFabResultCommon<GetFriendLeaderboardAroundCurrentUserRequest>
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon<GetCatalogItemsRequest>
    {
        public List<CatalogItem> Catalog;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon<GetUserInventoryRequest>
    {
        public List<ItemInstance> Inventory;
    }

    public class ConsumeItemRequest
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult : PlayFabResultCommon<ConsumeItemRequest>
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class ValidateIOSReceiptRequest
    {
        public string ReceiptData;
        public string CurrencyCode;
        public int PurchasePrice;
    }

    public class ValidateIOSReceiptResult : PlayFabResultCommon<ValidateIOSReceiptRequest>
    {
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string ReceiptJson;
        public string Signature;
        public string CurrencyCode;
        public uint? PurchasePrice;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon<ValidateGooglePlayPurchaseRequest>
    {
    }
}
