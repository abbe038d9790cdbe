// Stand-in for the PlayFab SDK: the client calls the game makes, answered by the local cloud (PlayFabStandIn).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using User = PlayFab.PlayFabStandIn.User;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        /// <summary>
        /// The session ticket sent with each call; the game also sets it by reflection under this name.
        /// </summary>
        private static string _authKey;

        internal static void ForgetSession()
        {
            _authKey = null;
        }

        private static User Me()
        {
            return PlayFabStandIn.SessionUser(_authKey);
        }

        private static void LogIn<TRequest>(TRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, Func<LoginResult> handler)
        {
            PlayFabStandIn.Call<object, LoginResult>(request, result =>
            {
                _authKey = result.SessionTicket;
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            }, errorCallback, handler);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.LogIn(request.CustomId, u => u.CustomId == request.CustomId, request.CreateAccount, u => u.CustomId = request.CustomId));
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.LogIn(request.AndroidDeviceId, u => u.AndroidDeviceId == request.AndroidDeviceId, request.CreateAccount, u => u.AndroidDeviceId = request.AndroidDeviceId));
        }

        public static void LoginWithGameCenter(LoginWithGameCenterRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.LogIn(request.PlayerId, u => u.GameCenterId == request.PlayerId, request.CreateAccount, u => u.GameCenterId = request.PlayerId));
        }

        /// <summary>
        /// There is no Google here to resolve the token, so the access token stands for the Google account id.
        /// </summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.LogIn(request.AccessToken, u => u.GoogleId == request.AccessToken, request.CreateAccount, u => u.GoogleId = request.AccessToken));
        }

        /// <summary>
        /// The ticket must be the one the Kongregate stand-in issued to that user.
        /// </summary>
        public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () =>
            {
                if (!KongregateAPI.StandInTicketValid(request.KongregateId, request.AuthTicket))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Kongregate auth ticket is not valid");
                }
                return PlayFabStandIn.LogIn(request.KongregateId, u => u.KongregateId == request.KongregateId, request.CreateAccount, u => u.KongregateId = request.KongregateId);
            });
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.PasswordLogIn(
                PlayFabStandIn.State.Users.Find(u => u.Username != null && u.Username == request.Username),
                request.Password, PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password"));
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LogIn(request, resultCallback, errorCallback, () => PlayFabStandIn.PasswordLogIn(
                PlayFabStandIn.State.Users.Find(u => u.Email != null && string.Equals(u.Email, request.Email, StringComparison.OrdinalIgnoreCase)),
                request.Password, PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password"));
        }

        /// <summary>
        /// Only a minimum password length of 6 and an "@" in the email are checked here. The
        /// PlayFab service also limits usernames to 3 to 20 characters and passwords to at most
        /// 100.
        /// </summary>
        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<RegisterPlayFabUserRequest, RegisterPlayFabUserResult>(request, result =>
            {
                _authKey = result.SessionTicket;
                if (resultCallback != null)
                {
                    resultCallback(result);
                }
            }, errorCallback, () =>
            {
                bool needBoth = request.RequireBothUsernameAndEmail != false;
                if ((string.IsNullOrEmpty(request.Username) && (needBoth || string.IsNullOrEmpty(request.Email)))
                    || (string.IsNullOrEmpty(request.Email) && needBoth)
                    || (request.Email != null && !request.Email.Contains("@"))
                    || request.Password == null || request.Password.Length < 6)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                }
                if (request.Username != null && PlayFabStandIn.State.Users.Exists(u => u.Username == request.Username))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                }
                if (request.Email != null && PlayFabStandIn.State.Users.Exists(u => string.Equals(u.Email, request.Email, StringComparison.OrdinalIgnoreCase)))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                }
                User user = PlayFabStandIn.NewUser();
                user.Username = request.Username;
                user.Email = request.Email;
                user.PasswordHash = PlayFabStandIn.Hash(request.Password);
                return new RegisterPlayFabUserResult { PlayFabId = user.PlayFabId, SessionTicket = PlayFabStandIn.StartSession(user) };
            });
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<LinkCustomIDRequest, LinkCustomIDResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                if (string.IsNullOrEmpty(request.CustomId))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                }
                if (PlayFabStandIn.State.Users.Exists(u => u != me && u.CustomId == request.CustomId))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This custom ID is already linked to another account");
                }
                me.CustomId = request.CustomId;
                return new LinkCustomIDResult();
            });
        }

        /// <summary>
        /// Display names are 3 to 25 characters and unique within the title.
        /// </summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<UpdateUserTitleDisplayNameRequest, UpdateUserTitleDisplayNameResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Display name must be between 3 and 25 characters");
                }
                if (PlayFabStandIn.State.Users.Exists(u => u != me && u.DisplayName == request.DisplayName))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
                }
                me.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = me.DisplayName };
            });
        }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetTitleNewsRequest, GetTitleNewsResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                List<TitleNewsItem> news = PlayFabStandIn.State.News.OrderByDescending(item => item.Timestamp).Take(request.Count ?? 10).ToList();
                return new GetTitleNewsResult { News = PlayFabStandIn.Copy(news) };
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetTitleDataRequest, GetTitleDataResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                return new GetTitleDataResult { Data = PlayFabStandIn.ReadTitleData(request.Keys) };
            });
        }

        /// <summary>
        /// Another player's data is readable only where it was written as public.
        /// </summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserDataRequest, GetUserDataResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                User user = string.IsNullOrEmpty(request.PlayFabId) ? me : PlayFabStandIn.FindUser(request.PlayFabId);
                return new GetUserDataResult { Data = PlayFabStandIn.ReadData(user.Data, request.Keys, user != me) };
            });
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserDataRequest, GetUserDataResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                User user = string.IsNullOrEmpty(request.PlayFabId) ? me : PlayFabStandIn.FindUser(request.PlayFabId);
                return new GetUserDataResult { Data = PlayFabStandIn.ReadData(user.ReadOnlyData, request.Keys, user != me) };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<UpdateUserDataRequest, UpdateUserDataResult>(request, resultCallback, errorCallback, () =>
            {
                PlayFabStandIn.WriteData(Me().Data, request.Data, request.Permission == UserDataPermission.Public);
                return new UpdateUserDataResult();
            });
        }

        /// <summary>
        /// VirtualCurrency always comes back as an empty dictionary when requested, unlike the
        /// PlayFab service, which returns the player's currency balances.
        /// </summary>
        public static void GetUserCombinedInfo(GetUserCombinedInfoRequest request, Action<GetUserCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserCombinedInfoRequest, GetUserCombinedInfoResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                User user = me;
                if (!string.IsNullOrEmpty(request.PlayFabId))
                {
                    user = PlayFabStandIn.FindUser(request.PlayFabId);
                }
                else if (!string.IsNullOrEmpty(request.Email) || !string.IsNullOrEmpty(request.TitleDisplayName))
                {
                    user = PlayFabStandIn.State.Users.Find(u => (string.IsNullOrEmpty(request.Email) || string.Equals(u.Email, request.Email, StringComparison.OrdinalIgnoreCase))
                        && (string.IsNullOrEmpty(request.TitleDisplayName) || u.DisplayName == request.TitleDisplayName));
                    if (user == null)
                    {
                        throw PlayFabStandIn.Fail(PlayFabErrorCode.AccountNotFound, "User not found", 404);
                    }
                }
                return new GetUserCombinedInfoResult
                {
                    PlayFabId = user.PlayFabId,
                    AccountInfo = request.GetAccountInfo == true ? PlayFabStandIn.AccountInfo(user, new UserAccountInfo()) : null,
                    Data = request.GetUserData == true ? PlayFabStandIn.ReadData(user.Data, null, user != me) : null,
                    ReadOnlyData = request.GetReadOnlyData == true ? PlayFabStandIn.ReadData(user.ReadOnlyData, null, user != me) : null,
                    Inventory = request.GetInventory == true && user == me ? PlayFabStandIn.Copy(user.Inventory) : null,
                    VirtualCurrency = request.GetVirtualCurrency == true ? new Dictionary<string, int>() : null
                };
            });
        }

        public static void GetPlayFabIDsFromGameCenterIDs(GetPlayFabIDsFromGameCenterIDsRequest request, Action<GetPlayFabIDsFromGameCenterIDsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetPlayFabIDsFromGameCenterIDsRequest, GetPlayFabIDsFromGameCenterIDsResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                return new GetPlayFabIDsFromGameCenterIDsResult
                {
                    Data = PlayFabStandIn.State.Users.Where(u => u.GameCenterId != null && request.GameCenterIDs.Contains(u.GameCenterId))
                        .Select(u => new GameCenterPlayFabIdPair { GameCenterId = u.GameCenterId, PlayFabId = u.PlayFabId }).ToList()
                };
            });
        }

        public static void GetPlayFabIDsFromGoogleIDs(GetPlayFabIDsFromGoogleIDsRequest request, Action<GetPlayFabIDsFromGoogleIDsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetPlayFabIDsFromGoogleIDsRequest, GetPlayFabIDsFromGoogleIDsResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                return new GetPlayFabIDsFromGoogleIDsResult
                {
                    Data = PlayFabStandIn.State.Users.Where(u => u.GoogleId != null && request.GoogleIDs.Contains(u.GoogleId))
                        .Select(u => new GooglePlayFabIdPair { GoogleId = u.GoogleId, PlayFabId = u.PlayFabId }).ToList()
                };
            });
        }

        public static void GetPlayFabIDsFromKongregateIDs(GetPlayFabIDsFromKongregateIDsRequest request, Action<GetPlayFabIDsFromKongregateIDsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetPlayFabIDsFromKongregateIDsRequest, GetPlayFabIDsFromKongregateIDsResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                return new GetPlayFabIDsFromKongregateIDsResult
                {
                    Data = PlayFabStandIn.State.Users.Where(u => u.KongregateId != null && request.KongregateIDs.Contains(u.KongregateId))
                        .Select(u => new KongregatePlayFabIdPair { KongregateId = u.KongregateId, PlayFabId = u.PlayFabId }).ToList()
                };
            });
        }

        /// <summary>
        /// Each FriendInfo carries only the friend's PlayFab id, title display name and tags. The
        /// service also fills in other account details, such as the friend's username.
        /// </summary>
        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetFriendsListRequest, GetFriendsListResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                return new GetFriendsListResult
                {
                    Friends = me.Friends.Select(pair => PlayFabStandIn.FindUser(pair.Key))
                        .Select(u => new FriendInfo { FriendPlayFabId = u.PlayFabId, TitleDisplayName = u.DisplayName, Tags = new List<string>(me.Friends[u.PlayFabId]) }).ToList()
                };
            });
        }

        /// <summary>
        /// Only FriendPlayFabId is used to find the friend. The PlayFab request can also name the
        /// friend by username, email or title display name, and those fields are ignored here.
        /// </summary>
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<AddFriendRequest, AddFriendResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                User friend = PlayFabStandIn.FindUser(request.FriendPlayFabId);
                if (friend == me)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Cannot add yourself as a friend");
                }
                if (me.Friends.ContainsKey(friend.PlayFabId))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
                }
                me.Friends[friend.PlayFabId] = new List<string>();
                return new AddFriendResult { Created = true };
            });
        }

        public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<RemoveFriendRequest, RemoveFriendResult>(request, resultCallback, errorCallback, () =>
            {
                if (request.FriendPlayFabId == null || !Me().Friends.Remove(request.FriendPlayFabId))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.AccountNotFound, "Not a friend", 404);
                }
                return new RemoveFriendResult();
            });
        }

        public static void SetFriendTags(SetFriendTagsRequest request, Action<SetFriendTagsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<SetFriendTagsRequest, SetFriendTagsResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                if (request.FriendPlayFabId == null || !me.Friends.ContainsKey(request.FriendPlayFabId))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.AccountNotFound, "Not a friend", 404);
                }
                me.Friends[request.FriendPlayFabId] = request.Tags != null ? new List<string>(request.Tags) : new List<string>();
                return new SetFriendTagsResult();
            });
        }

        public static void UpdateUserStatistics(UpdateUserStatisticsRequest request, Action<UpdateUserStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<UpdateUserStatisticsRequest, UpdateUserStatisticsResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                if (request.UserStatistics != null)
                {
                    foreach (KeyValuePair<string, int> pair in request.UserStatistics)
                    {
                        me.Statistics[pair.Key] = pair.Value;
                    }
                }
                return new UpdateUserStatisticsResult();
            });
        }

        public static void GetUserStatistics(GetUserStatisticsRequest request, Action<GetUserStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserStatisticsRequest, GetUserStatisticsResult>(request, resultCallback, errorCallback, () =>
                new GetUserStatisticsResult { UserStatistics = new Dictionary<string, int>(Me().Statistics) });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<object, GetLeaderboardResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                return new GetLeaderboardResult { Leaderboard = PlayFabStandIn.Board(PlayFabStandIn.State.Users, request.StatisticName).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() };
            });
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<object, GetLeaderboardResult>(request, resultCallback, errorCallback, () =>
                new GetLeaderboardResult { Leaderboard = PlayFabStandIn.Board(PlayFabStandIn.WithFriends(Me()), request.StatisticName).Skip(request.StartPosition).Take(request.MaxResultsCount ?? 10).ToList() });
        }

        public static void GetLeaderboardAroundCurrentUser(GetLeaderboardAroundCurrentUserRequest request, Action<GetLeaderboardAroundCurrentUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetLeaderboardAroundCurrentUserRequest, GetLeaderboardAroundCurrentUserResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                return new GetLeaderboardAroundCurrentUserResult { Leaderboard = PlayFabStandIn.Around(PlayFabStandIn.Board(PlayFabStandIn.State.Users, request.StatisticName), me.PlayFabId, request.MaxResultsCount) };
            });
        }

        public static void GetFriendLeaderboardAroundCurrentUser(GetFriendLeaderboardAroundCurrentUserRequest request, Action<GetFriendLeaderboardAroundCurrentUserResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetFriendLeaderboardAroundCurrentUserRequest, GetFriendLeaderboardAroundCurrentUserResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                return new GetFriendLeaderboardAroundCurrentUserResult { Leaderboard = PlayFabStandIn.Around(PlayFabStandIn.Board(PlayFabStandIn.WithFriends(me), request.StatisticName), me.PlayFabId, request.MaxResultsCount) };
            });
        }

        /// <summary>
        /// A null catalogue version reads the primary catalogue.
        /// </summary>
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetCatalogItemsRequest, GetCatalogItemsResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                List<CatalogItem> items;
                PlayFabStandIn.State.Catalogs.TryGetValue(request.CatalogVersion ?? string.Empty, out items);
                return new GetCatalogItemsResult { Catalog = PlayFabStandIn.Copy(items ?? new List<CatalogItem>()) };
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserInventoryRequest, GetUserInventoryResult>(request, resultCallback, errorCallback, () =>
                new GetUserInventoryResult { Inventory = PlayFabStandIn.Copy(Me().Inventory) });
        }

        /// <summary>
        /// Takes uses from a consumable item; the item leaves the inventory when none are left.
        /// </summary>
        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<ConsumeItemRequest, ConsumeItemResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                ItemInstance item = me.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
                if (item == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.ItemNotFound, "Item not found", 404);
                }
                if (request.ConsumeCount < 1 || item.RemainingUses == null || item.RemainingUses < request.ConsumeCount)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.NoRemainingUses, "The item has not enough remaining uses");
                }
                item.RemainingUses -= request.ConsumeCount;
                if (item.RemainingUses == 0)
                {
                    me.Inventory.Remove(item);
                }
                return new ConsumeItemResult { ItemInstanceId = item.ItemInstanceId, RemainingUses = item.RemainingUses.Value };
            });
        }

        /// <summary>
        /// No receipt is valid here.
        /// </summary>
        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The PlayFab service checks the receipt with Apple and grants the bought items. Here
            // every call fails with InvalidReceipt instead.
            PlayFabStandIn.Call<ValidateIOSReceiptRequest, ValidateIOSReceiptResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid");
            });
        }

        /// <summary>
        /// No receipt is valid here.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The PlayFab service checks the purchase with Google Play and grants the bought
            // items. Here every call fails with InvalidReceipt instead.
            PlayFabStandIn.Call<ValidateGooglePlayPurchaseRequest, ValidateGooglePlayPurchaseResult>(request, resultCallback, errorCallback, () =>
            {
                Me();
                throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid");
            });
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<ExecuteCloudScriptRequest, ExecuteCloudScriptResult>(request, resultCallback, errorCallback, () =>
            {
                User me = Me();
                Stopwatch watch = Stopwatch.StartNew();
                ExecuteCloudScriptResult result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
                // The function runs in this process through PlayFabCloudScript.Run, where the
                // PlayFab service runs the title's uploaded script on its servers. So
                // ExecutionTimeSeconds measures only this local run.
                JObject parameter = request.FunctionParameter != null ? JObject.FromObject(request.FunctionParameter) : new JObject();
                result.FunctionResult = PlayFabCloudScript.Run(me, request.FunctionName, parameter, result);
                result.ExecutionTimeSeconds = watch.Elapsed.TotalSeconds;
                return result;
            });
        }
    }
}
