/*
 * Wraps PlayFab Client SDK calls as Unity coroutines. Each request method builds a PlayFab
 * request, starts the asynchronous SDK call, and yields a WaitWhile until the success or error
 * handler clears a local flag. Login and registration methods first reset the cached session
 * ticket and ban flag, then store the new ticket and PlayFab ID on success. Later calls depend on
 * ApplyPlayFabCredentials copying that ticket into the SDK's static state through reflection.
 * Failures are reported in a fixed order: ErrorOccuredEvent, then an error log, then the optional
 * per-call callback. Callers must run the returned enumerators, for example with StartCoroutine,
 * because no request is sent before the first MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;




namespace Quavarel.PlayFab
{
    /// <summary>
    /// A class that wraps the PlayFab Client SDK as coroutines with callbacks
    /// </summary>
    public class KoPlayFabClient
    {
        /// <summary>
        /// Category string passed to KoLogger with every success and error message written by this
        /// class, so all of its log lines can be filtered together under one name.
        /// </summary>
        public const string LOG_CATEGORY = "PlayFab";

        /// <summary>
        /// Initializes PlayFab with the specified title ID
        /// </summary>
        /// <param name="titleID">PlayFab title ID</param>
        public KoPlayFabClient(string titleID)
        {
            // Only the title ID is stored here. The SDK's static TitleId is not touched until a
            // login or ApplyPlayFabCredentials runs, so constructing several clients has no effect
            // on PlayFab until one of them issues a request.
            TitleID = titleID;

            return;
        }
        #region Inner Authentication
            /// <summary>
            /// The callback delegates below share one contract. On success the data argument is
            /// filled and the error is null; on failure the data argument is null and the error
            /// carries the PlayFab error. Callbacks run inside the SDK's response handler, after
            /// the waiting flag has been cleared.
            /// </summary>
            public delegate void ExecuteCloudScriptCallback(ExecuteCloudScriptResult result, PlayFabError error);
            public delegate void DownloadTitleNewsCallback(TitleNewsItem[] titleNews, PlayFabError error);
            /// <summary>
            /// playfabID is the new account's PlayFab ID. The session ticket from the same response
            /// is kept privately rather than handed to the caller.
            /// </summary>
            public delegate void RegisterPlayFabAccountCallback(string playfabID, PlayFabError error);
            /// <summary>
            /// Linking returns no data, so only the error is reported; a null error means the link
            /// succeeded.
            /// </summary>
            public delegate void LinkPlayFabAccountCallback(PlayFabError error);
            /// <summary>
            /// Shared by all the login methods; on success playfabID is the same value just stored
            /// in the PlayFabID property.
            /// </summary>
            public delegate void LoginPlayFabAccountCallback(string playfabID, PlayFabError error);
            /// <summary>
            /// accountInfo is only the AccountInfo part of the combined-info response, which is the
            /// one part FindPlayerInfo asks for.
            /// </summary>
            public delegate void FindPlayerInfoCallback(UserAccountInfo accountInfo, PlayFabError error);
            public delegate void ChangeDisplayNameCallback(string displayName, PlayFabError error);
            /// <summary>
            /// Each pair has a source ID (Game Center or Google) as Key and the matching PlayFab ID
            /// as Value, in the order the server returned them. A list rather than a dictionary
            /// keeps any repeated keys instead of throwing on them.
            /// </summary>
            public delegate void GetPlayFabIDsFromSourceCallback(List<KeyValuePair<string, string>> pairs, PlayFabError error);
            /// <summary>
            /// usesRemaining is nullable because the SDK result reports RemainingUses as int?; it
            /// is also null on the error path.
            /// </summary>
            public delegate void ConsumeInventoryItemCallback(int? usesRemaining, PlayFabError error);

            /// <summary>
            /// Raised for a failed request before the error is logged and before the per-call
            /// callback runs. If a subscriber throws, the log line and callback for that failure
            /// are skipped, but the waiting flag was already cleared, so the coroutine still ends.
            /// </summary>
            public event Action<PlayFabError> ErrorOccuredEvent;
        #endregion
        #region Authorization
            #region Properties
                /// <summary>
                /// Player's logged in display name
                /// </summary>
                public string DisplayName { get; private set; }

                /// <summary>
                /// Player's PlayFab ID. To link user data with PlayFab, use this.
                /// </summary>
                public string PlayFabID { get; private set; }

                /// <summary>
                /// Title's PlayFab ID. 
                /// </summary>
                public string TitleID { get; private set; }

                /// <summary>
                /// Is player banned
                /// </summary>
                public bool IsBanned { get; private set; }

                /// <summary>
                /// Title announcements gathered from server (and cached locally)
                /// </summary>
                public TitleNewsItem[] TitleNews { get; protected set; }

                
                /// <summary>
                /// True if the stored authorization key exists and 
                /// during the last check the user was authorized (server knew who the player was)
                /// </summary>
                public bool IsLoggedIn
                {
                    // Derived only from the cached session ticket, with no request to the server.
                    // It turns false as soon as a login or registration starts, because the ticket
                    // is nulled, and turns true only after a success handler stores a non-empty
                    // SessionTicket.
                    get { return (!string.IsNullOrEmpty(authenticationToken)); }
                }
            #endregion
            #region Authorization Token
                /// <summary>
                /// Session ticket from the last successful login or registration. It is null before
                /// the first login, during each login attempt, and after a failed one.
                /// ApplyPlayFabCredentials copies it into the SDK before each non-login request.
                /// </summary>
                private string authenticationToken;

                /// <summary>
                /// Static, so the reflection lookup is done once and shared by all instances. It
                /// stays null until the first ApplyPlayFabCredentials call.
                /// </summary>
                private static FieldInfo authenticationFieldInfo = null;

                // Send all requests with title's ID / player's authentication token
                private void ApplyPlayFabCredentials()
                {
                    // PlayFabClientAPI keeps its authentication key in a private static field,
                    // so we cache the field, adding NonPublic binding, so it still is private, but accessible
                    if (authenticationFieldInfo == null)
                    {
                        // Looks up the SDK's private static field by name with NonPublic and
                        // Static flags. GetField returns null rather than throwing when no such
                        // field exists, which leads to the exception branch below.
                        authenticationFieldInfo = typeof(PlayFabClientAPI).GetField("_authKey", BindingFlags.NonPublic | BindingFlags.Static);
                    }

                    // Both static SDK values are overwritten on each call. When several instances
                    // exist, the one issuing the request decides which title and ticket are used.
                    if (authenticationFieldInfo != null)
                    {
                        // TitleId is refreshed here as well, so a request made after another
                        // instance changed it still goes out under this instance's title.
                        PlayFabSettings.TitleId = TitleID;
                        // The target is null because the field is static. A null ticket is written
                        // as-is, which leaves the SDK with no key.
                        authenticationFieldInfo.SetValue(null, authenticationToken);
                    }
                    else
                    {
                        // The wrapper methods call this before their first yield, so the exception
                        // surfaces on the coroutine's first MoveNext (for example inside
                        // StartCoroutine), not when the method is called, and no request is sent.
                        throw new Exception("Unable to assign PlayFab Client's authentication key");
                    }

                    return;
                }

                // Error parser just emits error event.
                private void ErrorOccured(PlayFabError error)
                {
                    // Guards against both an empty subscriber list and a null error object, so the
                    // event is raised at most once per failure and only with a real error.
                    if (ErrorOccuredEvent != null && error != null)
                    {
                        ErrorOccuredEvent(error);
                    }

                    return;
                }
            #endregion
        #endregion
        #region PlayFab API Wrappers
            #region Title News
                /// <summary>
                /// Downloads title news into the TitleNews property and also hands it to the
                /// callback. count is copied straight into the request; null leaves Count unset.
                /// </summary>
                public IEnumerator DownloadTitleNews(int? count = null, DownloadTitleNewsCallback callback = null)
                {
                    GetTitleNewsRequest request = new GetTitleNewsRequest()
                    {
                        Count = count
                    };

                    // Pushes this instance's title ID and current session ticket into the SDK. The
                    // news request therefore runs under whatever ticket is held, or none before a
                    // login.
                    ApplyPlayFabCredentials();
                    // Cleared before the request, so TitleNews is null while the download is
                    // pending and stays null if it fails. Readers can treat null as "not
                    // available".
                    TitleNews = null;
                    // Captured by both handlers and by the WaitWhile predicate. Because it is a
                    // local of this call, each running coroutine waits on its own flag, and
                    // overlapping calls do not release each other.
                    bool isWaiting = true;

                    // The SDK call returns immediately. The handlers run later, during the SDK's
                    // request processing, after this method has already reached its yield.
                    PlayFabClientAPI.GetTitleNews(request, delegate (GetTitleNewsResult result)
                    {
                        // Cleared before TitleNews is set and before the callback runs. Even if
                        // the callback throws, the waiting coroutine is still released.
                        isWaiting = false;
                        // ToArray copies the SDK's list into a new array. The property and the
                        // callback share that one array, not the SDK's list.
                        TitleNews = result.News.ToArray();
                        KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully downloaded title news"));
                        if (callback != null)
                        {
                            callback(TitleNews, null);
                        }
                    }, delegate (PlayFabError error) 
                    {
                        isWaiting = false;
                        // The event fires before the error log and the callback, so listeners see
                        // the failure first. TitleNews stays null from the reset above.
                        ErrorOccured(error);
                        KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error downloading title news: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                        if (callback != null) 
                        {
                            callback(null, error);
                        }
                    });

                    // Unity's WaitWhile re-checks the predicate once per frame, so the coroutine
                    // finishes on the first check after either handler runs. If neither handler
                    // runs, this coroutine never finishes.
                    yield return new WaitWhile(() => isWaiting);
                }
            #endregion
            #region Cloud Functions
                /// <summary>
                /// Executes title local cloud script function
                /// </summary>
                /// <param name="functionName">Function's name</param>
                /// <param name="parameter">Function's server parameters</param>
                /// <param name="generatePlayStreamEvent">Should PlayFab's Play Stream appear in designer's logs</param>
                /// <param name="callback">Callback once function is completed</param>
                public IEnumerator ExecuteCloudScript(string functionName, object parameter, bool generatePlayStreamEvent = false, ExecuteCloudScriptCallback callback = null)
                {
                    // Forwards to the full overload with the Live revision and a version of 0.
                    // Because the option is not Specific, that 0 never reaches the request.
                    IEnumerator coroutine = ExecuteCloudScript(functionName, CloudScriptRevisionOption.Live, 0, parameter, generatePlayStreamEvent, callback);
                    // Steps the inner enumerator by hand and re-yields each value, so the caller's
                    // single coroutine drives both.
                    while (coroutine.MoveNext())
                    {
                        // coroutine.Current is the inner WaitWhile, which Unity then evaluates for
                        // this outer coroutine exactly as if it had been yielded directly.
                        yield return coroutine.Current;
                    }
                }

                /// <summary>
                /// Executes title local cloud script function
                /// </summary>
                /// <param name="functionName">Function's name</param>
                /// <param name="scriptOption">Defines which version of title cloud scripts does 'scriptVersion' use</param>
                /// <param name="scriptVersion">Function's revision number</param>
                /// <param name="parameter">Function's server parameters</param>
                /// <param name="generatePlayStreamEvent">Should PlayFab's Play Stream appear in designer's logs</param>
                /// <param name="callback">Callback once function is completed</param>
                public IEnumerator ExecuteCloudScript(string functionName, CloudScriptRevisionOption scriptOption, int scriptVersion, object parameter = null, bool generatePlayStreamEvent = false, ExecuteCloudScriptCallback callback = null)
                {
                    // Worked example: Specific with scriptVersion 3 sends SpecificRevision 3. Any
                    // other option sends null whatever scriptVersion holds, so the version
                    // argument matters only for Specific. RevisionSelection always carries the
                    // option itself.
                    ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
                    {
                        FunctionName = functionName,
                        SpecificRevision = scriptOption == CloudScriptRevisionOption.Specific ? (int?)scriptVersion : null,
                        RevisionSelection = scriptOption,
                        FunctionParameter = parameter,
                        GeneratePlayStreamEvent = generatePlayStreamEvent
                    };

                    // Needed because cloud script execution is a non-login call that the SDK sends
                    // with its static session key. Without a prior login that key is null.
                    ApplyPlayFabCredentials();

                    bool isWaiting = true;

                    PlayFabClientAPI.ExecuteCloudScript(request, delegate (ExecuteCloudScriptResult result)
                    {
                        isWaiting = false;
                        // FunctionName and ExecutionTimeSeconds are read from the result as the
                        // server reported them, not from the arguments.
                        KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully executed cloud function \"{0}\" in {1} seconds.", result.FunctionName, result.ExecutionTimeSeconds));
                        if (callback != null)
                        {
                            // The whole result is passed on, so callers read the function's return
                            // value and any other fields from it themselves.
                            callback(result, null);
                        }
                    }, delegate (PlayFabError error)
                    {
                        isWaiting = false;
                        ErrorOccured(error);

                        KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error executing cloud function: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                        if (callback != null)
                        {
                            callback(null, error);
                        }
                    });

                    // Ends the coroutine after a handler runs. The result reaches the caller only
                    // through the callback, since nothing is stored on the instance.
                    yield return new WaitWhile(() => isWaiting);
                }
            #endregion
            #region Authorization
                #region Display Name
                    /// <summary>
                    /// Changes the title display name. On success the DisplayName property is set
                    /// from the server's reply rather than from the argument, so the stored value
                    /// is whatever the server echoes back.
                    /// </summary>
                    public IEnumerator SetDisplayName(string displayName, ChangeDisplayNameCallback callback = null)
                    {
                        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest
                        {
                            DisplayName = displayName
                        };

                        // Required because renaming acts on the logged-in player identified by the
                        // session ticket pushed here.
                        ApplyPlayFabCredentials();

                        bool isWaiting = true;

                        PlayFabClientAPI.UpdateUserTitleDisplayName(request, delegate (UpdateUserTitleDisplayNameResult result)
                        {
                            isWaiting = false;
                            // This is the only place DisplayName is written. It keeps its previous
                            // value (initially null) when the update fails, and no login method
                            // sets it.
                            DisplayName = result.DisplayName;
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully changed user's display name to {0}", result.DisplayName));
                            if (callback != null)
                            {
                                callback(result.DisplayName, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            // The requested name is included in the error log so a rejected name
                            // can be identified from the log alone.
                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error changing user's display name: {0}, \"{1}\". Requested name: {2}", error.Error, error.ErrorMessage, displayName));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        // No value is yielded back apart from the wait. The new name is available
                        // through DisplayName or the callback once the coroutine ends.
                        yield return new WaitWhile(() => isWaiting);
                    }
                #endregion
                #region Plain Authentication
                    /// <summary>
                    /// Adds user account to title, storing e-mail credential.
                    /// Only way to log in with such method is through these e-mail and password credentials.
                    /// </summary>
                    /// <param name="username">User's username</param>
                    /// <param name="email">User's email</param>
                    /// <param name="password">User's password</param>
                    /// <param name="callback">Callback once registration is complete or server response was bad.</param>
                    public IEnumerator RegisterPlayFabAccount(string username, string email, string password, RegisterPlayFabAccountCallback callback = null)
                    {
                        // RequireBothUsernameAndEmail is false, so the request does not demand
                        // both a username and an email. All three arguments are still sent exactly
                        // as given, nulls included.
                        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest()
                        {
                            Username = username,
                            Email = email,
                            Password = password,
                            RequireBothUsernameAndEmail = false
                        };

                        // Registration sets only the title ID directly instead of calling
                        // ApplyPlayFabCredentials, because there is no session ticket to push yet.
                        PlayFabSettings.TitleId = TitleID;
                        // Clearing the ticket first makes IsLoggedIn false for the whole attempt.
                        // A failed registration therefore leaves the client logged out even if it
                        // was logged in before.
                        authenticationToken = null;
                        // Reset on each attempt and set again only from the error code below, so a
                        // stale ban from an earlier attempt never carries over.
                        IsBanned = false;

                        bool isWaiting = true;

                        // As with the other wrappers, the handlers run after this method has
                        // yielded. The property updates inside them are visible once the coroutine
                        // completes.
                        PlayFabClientAPI.RegisterPlayFabUser(request, delegate (RegisterPlayFabUserResult result)
                        {
                            isWaiting = false;
                            // PlayFabID is assigned only on success. A failed attempt leaves the
                            // previous ID in place even though the ticket was cleared.
                            PlayFabID = result.PlayFabId;
                            // This ticket is what ApplyPlayFabCredentials later copies into the
                            // SDK for all non-login calls.
                            authenticationToken = result.SessionTicket;

                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully registered user {0}", PlayFabID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            // Only AccountBanned marks the player as banned. Any other error code
                            // leaves IsBanned false from the reset above.
                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error registering PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        // When this coroutine completes, IsLoggedIn, PlayFabID and IsBanned
                        // already reflect the outcome, so code after a yield return on it can read
                        // them directly.
                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary> 
                    /// Allows users to log in with username and password credentials
                    /// </summary>
                    /// <param name="username">User's username</param>
                    /// <param name="password">User's password</param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithUsername(string username, string password, LoginPlayFabAccountCallback callback = null)
                    {
                        // Follows the same flow as registration: title ID set directly, ticket and
                        // ban flag reset, then PlayFabID and ticket stored on success.
                        LoginWithPlayFabRequest request = new LoginWithPlayFabRequest()
                        {
                            Username = username,
                            Password = password
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithPlayFab(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            // IsLoggedIn becomes true here once a non-empty ticket arrives.
                            authenticationToken = result.SessionTicket;

                            // The username goes into the success log; the password is never
                            // logged.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, username: \"{1}\"", PlayFabID, username));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            // Same ban rule as registration: only the AccountBanned code sets the
                            // flag.
                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary>
                    /// Allows users to log in with e-mail and password credentials
                    /// </summary>
                    /// <param name="email">User's email</param>
                    /// <param name="password">User's password</param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithEmail(string email, string password, LoginPlayFabAccountCallback callback = null)
                    {
                        // Same as LoginWithUsername except that the request carries an email
                        // address. The email, not the password, appears in the success log.
                        LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest()
                        {
                            Email = email,
                            Password = password
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithEmailAddress(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            // Once this handler has run, later wrapper calls send this ticket
                            // through ApplyPlayFabCredentials.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, email: \"{1}\"", PlayFabID, email));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }
                #endregion
                #region Community Authentication
                    /// <summary>
                    /// Allows users to log in with a custom ID, creating the account if it does not exist yet.
                    /// </summary>
                    /// <param name="customID">User's unique custom ID. 
                    /// Leave null to use the device's unique identifier
                    /// </param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithCustomID(string customID = null, LoginPlayFabAccountCallback callback = null)
                    {
                        // When customID is null, Unity's SystemInfo.deviceUniqueIdentifier is sent
                        // instead, so one device keeps mapping to one ID. CreateAccount true makes
                        // the first login with a new ID create the account rather than fail.
                        LoginWithCustomIDRequest request = new LoginWithCustomIDRequest()
                        {
                            CustomId = customID ?? SystemInfo.deviceUniqueIdentifier,
                            CreateAccount = true
                        };

                        // A login needs only the title ID. The old ticket is cleared next rather
                        // than pushed to the SDK.
                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithCustomID(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, custom ID: \"{1}\"", PlayFabID, customID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);
    
                            // Same ban rule as the other logins; the flag is set only on the error
                            // path.
                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary>
                    /// With this API, Title can utilize Apple's GameCenter Player ID Service to implement a custom authentication scheme
                    /// and authenticate PlayFab clients based upon their player identities.
                    /// </summary>
                    /// <param name="playerID">User's GameCenter Player ID</param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithGameCenter(string playerID = null, LoginPlayFabAccountCallback callback = null)
                    {
                        // playerID defaults to null and is sent unchanged. Unlike
                        // LoginWithCustomID, there is no fallback identifier. CreateAccount true
                        // lets a first login create the account.
                        LoginWithGameCenterRequest request = new LoginWithGameCenterRequest()
                        {
                            PlayerId = playerID,
                            CreateAccount = true
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithGameCenter(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            // The Game Center ID is logged alongside the PlayFab ID so the two can
                            // be matched in the log.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, GameCenter ID: \"{1}\"", PlayFabID, playerID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary>
                    /// Login a user with their linked Google Account. 
                    /// If no PlayFab account is linked, a new account will be created.
                    /// To complete the authentication, Titles must pass an OAuth2 access token. 
                    /// </summary>
                    /// <param name="accessToken">Received Google Play access token through Google's body</param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithGoogle(string accessToken, LoginPlayFabAccountCallback callback = null)
                    {
                        // The access token is passed straight to PlayFab with CreateAccount true.
                        // It is not logged, so the success line names only the origin.
                        LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest()
                        {
                            AccessToken = accessToken,
                            CreateAccount = true
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithGoogleAccount(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            // Unlike the other login logs, no credential or external ID appears
                            // here.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, Origin Google", PlayFabID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary>
                    /// With this API, Title can utilize the Android device ID to implement a custom authentication scheme
                    /// and authenticate PlayFab clients based upon their player identities.
                    /// </summary>
                    /// <param name="deviceID">User's Android device ID</param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithAndroidDeviceID(string deviceID = null, LoginPlayFabAccountCallback callback = null)
                    {
                        // deviceID defaults to null and is sent as-is. There is no fallback to
                        // SystemInfo as there is in LoginWithCustomID. CreateAccount true lets a
                        // new device create an account.
                        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest()
                        {
                            AndroidDeviceId = deviceID,
                            CreateAccount = true
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithAndroidDeviceID(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            // The device ID appears in the success log next to the PlayFab ID.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, Device ID: \"{1}\"", PlayFabID, deviceID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                    /// <summary>
                    /// With this API, Title can utilize Kongregate's authentication to implement a custom authentication scheme
                    /// and authenticate PlayFab clients based upon their player identities.
                    /// </summary>
                    /// <param name="kongregateID">User's Kongregate ID https://www.kongregate.com/developer/api</param>
                    /// <param name="authTicket">Authentication ticket that title's internal Authorization script has provided.
                    /// https://www.kongregate.com/developer/api/authentication
                    /// </param>
                    /// <param name="callback">Callback once login is complete or server response was bad.</param>
                    public IEnumerator LoginWithKongregate(string kongregateID, string authTicket, LoginPlayFabAccountCallback callback = null)
                    {
                        // The Kongregate ID and the auth ticket go into one request with
                        // CreateAccount true. Only the ID is logged; the auth ticket never is.
                        LoginWithKongregateRequest request = new LoginWithKongregateRequest()
                        {
                            KongregateId = kongregateID,
                            AuthTicket = authTicket,
                            CreateAccount = true
                        };

                        PlayFabSettings.TitleId = TitleID;
                        authenticationToken = null;
                        IsBanned = false;

                        bool isWaiting = true;

                        PlayFabClientAPI.LoginWithKongregate(request, delegate (LoginResult result)
                        {
                            isWaiting = false;
                            PlayFabID = result.PlayFabId;
                            authenticationToken = result.SessionTicket;

                            // Logging the external ID here helps trace which account a PlayFab ID
                            // came from.
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully logged in user {0}, kongregate ID: \"{1}\"", PlayFabID, kongregateID));
                            if (callback != null)
                            {
                                callback(PlayFabID, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            IsBanned = error.Error == PlayFabErrorCode.AccountBanned;

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error logging in PlayFab user: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }
                #endregion
                #region Link
                    /// <summary>
                    /// Link up authenticated custom ID credentials to PlayFab account
                    /// </summary>
                    /// <param name="customID">CustomID that was given from previous login command</param>
                    /// <param name="callback">Callback when server responded linking up ID</param>
                    public IEnumerator LinkCustomID(string customID, LinkPlayFabAccountCallback callback = null)
                    {
                        // Attaches a custom ID to the account the client is already logged into,
                        // rather than logging in.
                        LinkCustomIDRequest request = new LinkCustomIDRequest()
                        {
                            CustomId = customID
                        };

                        // Unlike the login methods, this runs under the current session, so it
                        // goes through ApplyPlayFabCredentials. With no prior login, the SDK
                        // receives a null key.
                        ApplyPlayFabCredentials();

                        bool isWaiting = true;

                        PlayFabClientAPI.LinkCustomID(request, delegate (LinkCustomIDResult result)
                        {
                            // Nothing local changes on success: PlayFabID, the ticket and
                            // IsLoggedIn stay as they were.
                            isWaiting = false;

                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully linked user to custom ID {0}", customID));
                            if (callback != null)
                            {
                                callback(null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error linking custom ID to PlayFab account: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(error);
                            }
                        });

                        yield return new WaitWhile(() => isWaiting);
                    }

                #endregion
            #endregion
            #region Retrieve PlayFab IDs
                /// <summary>
                /// Allows us to receive Game Center and PlayFab ID database info to receive 
                /// data pairs, meaning player's shared PlayFab ID. (friends sharing data context)
                /// </summary>
                /// <param name="gameCenterIDs">iOS GameCenter IDs of friends</param>
                /// <param name="callback">Callback with data context, or an error.</param>
                public IEnumerator GetPlayFabIDsFromGameCenter(List<string> gameCenterIDs, GetPlayFabIDsFromSourceCallback callback)
                {
                    // Runs under the current session. The callback parameter has no default, but
                    // it is still null-checked before use.
                    GetPlayFabIDsFromGameCenterIDsRequest request = new GetPlayFabIDsFromGameCenterIDsRequest()
                    {
                        GameCenterIDs = gameCenterIDs
                    };

                    ApplyPlayFabCredentials();
                    bool isWaiting = true;

                    PlayFabClientAPI.GetPlayFabIDsFromGameCenterIDs(request, delegate (GetPlayFabIDsFromGameCenterIDsResult result)
                    {
                        isWaiting = false;
                        // The two counts in this log line let a reader compare how many results
                        // came back with how many IDs were sent.
                        KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully matched {0} PlayFab IDs to {1} Game Center IDs", 
                            result.Data.Count, gameCenterIDs.Count));

                        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

                        // Worked example: results (G1→P1, G2→P2) become the list [G1:P1, G2:P2],
                        // keeping the server's order and any repeated key.
                        result.Data.ForEach(pair => pairs.Add(new KeyValuePair<string, string>(pair.GameCenterId, pair.PlayFabId)));

                        if (callback != null)
                        {
                            callback(pairs, null);
                        }
                    }, delegate (PlayFabError error)
                    {
                        isWaiting = false;
                        ErrorOccured(error);

                        KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error requesting PlayFab IDs from Game Center IDs: {0}, \"{1}\"", 
                            error.Error, error.ErrorMessage));
                        if (callback != null)
                        {
                            callback(null, error);
                        }
                    });

                    yield return new WaitWhile(() => isWaiting);
                }


                /// <summary>
                /// Allows us to receive Google and PlayFab ID database info to receive 
                /// data pairs, meaning player's shared PlayFab ID. (friends sharing data context)
                /// </summary>
                /// <param name="googleIDs">Google IDs of friends</param>
                /// <param name="callback">Callback with data context, or an error.</param>
                public IEnumerator GetPlayFabIDsFromGoogle(List<string> googleIDs, GetPlayFabIDsFromSourceCallback callback)
                {
                    // Mirror of the Game Center variant, with Google IDs in the request and under
                    // the current session.
                    GetPlayFabIDsFromGoogleIDsRequest request = new GetPlayFabIDsFromGoogleIDsRequest()
                    {
                        GoogleIDs = googleIDs
                    };

                    ApplyPlayFabCredentials();
                    bool isWaiting = true;

                    PlayFabClientAPI.GetPlayFabIDsFromGoogleIDs(request, delegate (GetPlayFabIDsFromGoogleIDsResult result)
                    {
                        isWaiting = false;
                        KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully matched {0} PlayFab IDs to {1} Google IDs", 
                            result.Data.Count, googleIDs.Count));

                        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

                        // Same conversion as the Game Center variant, with GoogleId as the key and
                        // PlayFabId as the value.
                        result.Data.ForEach(pair => pairs.Add(new KeyValuePair<string, string>(pair.GoogleId, pair.PlayFabId)));

                        if (callback != null)
                        {
                            callback(pairs, null);
                        }
                    }, delegate (PlayFabError error)
                    {
                        isWaiting = false;
                        ErrorOccured(error);

                        KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error requesting PlayFab IDs from Google IDs: {0}, \"{1}\"", 
                            error.Error, error.ErrorMessage));
                        if (callback != null)
                        {
                            callback(null, error);
                        }
                    });

                    yield return new WaitWhile(() => isWaiting);
                }

            #endregion
            #region Inventory
                /// <summary>
                /// Consumes an item from player's inventory. Returns errors if
                /// item does not exist, is not consumable or if item is not enough.
                /// </summary>
                /// <param name="instanceID">Unique inventory Item ID to consume from</param>
                /// <param name="consumeCount">Item amount to consume</param>
                /// <param name="callback">Callback when inventory has consumed items, or error due to not found or not consumable etc.</param>
                public IEnumerator ConsumeInventoryItem(string instanceID, int consumeCount = 1, ConsumeInventoryItemCallback callback = null)
                {
                    // No local check is made on instanceID or consumeCount, which defaults to 1.
                    // Whatever the server rejects comes back through the error path.
                    ConsumeItemRequest request = new ConsumeItemRequest()
                    {
                        ItemInstanceId = instanceID,
                        ConsumeCount = consumeCount
                    };

                    ApplyPlayFabCredentials();
                    bool isWaiting = true;

                    PlayFabClientAPI.ConsumeItem(request, delegate (ConsumeItemResult result)
                    {
                        isWaiting = false;
                        // The instance ID from the argument and RemainingUses from the result are
                        // both logged.
                        KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully consumed item {0}, uses remaining: {1}", instanceID, result.RemainingUses));
                        if (callback != null)
                        {
                            // RemainingUses is nullable in the result and forwarded as-is, so
                            // callers should expect a possible null even on success.
                            callback(result.RemainingUses, null);
                        }
                    }, delegate (PlayFabError error)
                    {
                        isWaiting = false;
                        ErrorOccured(error);

                        KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabClient] Error consuming item: {0}, \"{1}\"", error.Error, error.ErrorMessage));
                        if (callback != null)
                        {
                            callback(null, error);
                        }
                    });

                    yield return new WaitWhile(() => isWaiting);
                }
            #endregion
            #region User Info
                #region Find Player
                    /// <summary>
                    /// Returns player info from chosen search criteria
                    /// </summary>
                    /// <param name="callback">Callback with user info or error</param>
                    /// <param name="playFabId">PlayFab User ID to search with (optional)</param>
                    /// <param name="email">User email to search with (optional)</param>
                    /// <param name="titleDisplayName">Users display name to search with (optional)</param>
                    public IEnumerator FindPlayerInfo(
                        FindPlayerInfoCallback callback, 
                        string playFabId = null,
                        string email = null,
                        string titleDisplayName = null)
                    {
                        // The three search fields default to null and are sent as given. Only
                        // GetAccountInfo is true, so the response is limited to account info,
                        // without inventory, user data, currency or read-only data.
                        GetUserCombinedInfoRequest request = new GetUserCombinedInfoRequest()
                        {
                            PlayFabId = playFabId,
                            Email = email,
                            TitleDisplayName = titleDisplayName,
                            GetInventory = false,
                            GetUserData = false,
                            GetVirtualCurrency = false,
                            GetReadOnlyData = false,
                            GetAccountInfo = true
                        };

                        // Lookups run under the caller's own session ticket, even when searching
                        // for another player.
                        ApplyPlayFabCredentials();

                        bool isWaiting = true;

                        PlayFabClientAPI.GetUserCombinedInfo(request, delegate (GetUserCombinedInfoResult result)
                        {
                            isWaiting = false;
                            KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabClient] Successfully found user {0}", result.PlayFabId));
                            if (callback != null)
                            {
                                // Only AccountInfo reaches the callback. The rest of the result is
                                // used just for the PlayFab ID in the log.
                                callback(result.AccountInfo, null);
                            }
                        }, delegate (PlayFabError error)
                        {
                            isWaiting = false;
                            ErrorOccured(error);

                            // This error log reports the HTTP status code, whereas the other
                            // wrappers log the PlayFab error code.
                            KoLogger.LogError(LOG_CATEGORY, string.Format(
                                "[KoPlayFabClient] Failed to find user. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));
                            if (callback != null)
                            {
                                callback(null, error);
                            }
                        });

                        // Like the other wrappers, this finishes once either handler has cleared
                        // the flag. The found info is stored nowhere on the instance.
                        yield return new WaitWhile(() => isWaiting);
                    }
                #endregion
            #endregion
        #endregion
    }
}
