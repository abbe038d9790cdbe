/*
 * Shows the global or friends score leaderboard from PlayFab, with tab styling and a login button
 * shown while the player is not logged in. Enabling the panel, switching tabs and a
 * "loginComplete" event all go through DisplayAppropriateTab. That method restyles the tabs and,
 * when the player is logged in, starts FillLeaderboard. The coroutine clears the rows, waits for
 * login and any score upload, requests up to 100 entries and builds one row per entry. A shared
 * request counter lets only the most recent fetch add rows.
 */
using System.Collections;
using System.Collections.Generic;

using Quavarel;
using Quavarel.Managers;
using PrideLin.Social;
using UnityEngine;
using PrideLin;
using PrideLin.EAnalytics;
using UnityEngine.UI;

using PlayFab.ClientModels;

namespace UndeadCityRun
{
    public class UdLeaderboard : MonoBehaviour, KoEventListener
    {
        [SerializeField]
        UdLeaderboardEntry entryTemplate;

        [SerializeField]
        GameObject leaderboardArea;

        [SerializeField]
        private Button KongButton;

        [SerializeField]
        VerticalLayoutGroup layoutGroup;

        [Header("Appearance")]
        [SerializeField]
        Sprite activeTabSprite;
        [SerializeField]
        Sprite inactiveTabSprite;
        [SerializeField]
        Color activeTabColor;
        [SerializeField]
        Color inactiveTabColor;
        [SerializeField]
        private Tab globalTab;
        [SerializeField]
        private Tab friendTab;

        [System.Serializable]
        public class Tab
        {
            public Text label;
            public Image background;
        }

        /// <summary>
        /// Chooses which tab is styled as active, and which list FillLeaderboard requests and
        /// reads.
        /// </summary>
        bool isFriendBoard;

        /// <summary>
        /// Each fetch increments this counter. A fetch whose captured id no longer matches is stale
        /// and stops before adding rows.
        /// </summary>
        int fillRequestId;

        void Awake()
        {
            KoEvents.RegisterEventListener("loginComplete", this, FacebookLoginStatusChanged);
        }

        void OnEnable()
        {
            DisplayAppropriateTab();
        }

        public void FBLogin()
        {
            KoFacebookManager.Get.Login();
        }

        public void FBLogout()
        {
            KoFacebookManager.Get.Logout(true);
        }

        IEnumerator FillLeaderboard()
        {
            int requestId = ++fillRequestId;

            while (layoutGroup.transform.childCount > 0)
            {
                GameObject child = layoutGroup.transform.GetChild(0).gameObject;
                // Destroy takes effect only at the end of the frame, so detaching first is what
                // makes childCount drop and lets this loop finish.
                child.transform.parent = null;
                Destroy(child);
            }
            

            // Waits while logged out or while a score is still being sent, so the fetched board
            // includes the latest upload.
            while (UdPlayFabManager.Get.IsLoggedIn == false || UdScoreManager.Instance.IsSendingLeaderboardScore == true)
            {
                yield return new WaitForEndOfFrame();
            }

            bool isLoaded = false;

            if (isFriendBoard)
            {
                // The success flag is ignored: a failed request also ends the wait, and the stored
                // list is then read as it is.
                UdPlayFabManager.Get.GetFriendLeaderboard("Score", 0, 100, true, true, (bool successful) => {
                    isLoaded = true;
                });
            }
            else
            {
                UdPlayFabManager.Get.GetLeaderboard("Score", 0, 100, (bool successful) => {
                    isLoaded = true;
                });
            }    

            while (isLoaded == false)
            {
                yield return new WaitForEndOfFrame();
            }

            // This check comes after the wait because a newer fetch may have started in the
            // meantime, and the newer one owns the rows.
            if (requestId != fillRequestId)
            {
                yield break;
            }

            PlayerLeaderboardEntry[] entries = null;
            if (isFriendBoard)
            {
                entries = UdPlayFabManager.Get.FriendLeaderboard;
            }
            else
            {
                entries = UdPlayFabManager.Get.Leaderboard;
            }


            if (entries != null)
            {
                for (int i = 0; i < entries.Length; i++)
                {
                    var leaderBoardData = entries[i];
                    // The player's own row is flagged by comparing PlayFab IDs.
                    bool isMe = leaderBoardData.PlayFabId == UdPlayFabManager.Get.playfabID;
                    string displayName = leaderBoardData.DisplayName;
                    UdLeaderboardEntry entry = Instantiate(entryTemplate) as UdLeaderboardEntry;

                    entry.UpdateHighscore(leaderBoardData.Position, UdPlayFabManager.GetShortDisplayName(displayName), leaderBoardData.StatValue, isMe);
                    entry.transform.parent = layoutGroup.transform;
                    entry.transform.localScale = Vector3.one;

                    if (isFriendBoard == false && isMe)
                    {
                        // Only the global board records the rank, as the one-based index in the
                        // returned list; for example, the third entry stores 3.
                        KoSingletonPrefab<UdPlayerData>.Instance.LastLeaderboardRank = i + 1;
                    }
                }
            }

            RectTransform rt = layoutGroup.transform as RectTransform;
            if (rt != null)
            {
                // Height is spacing times row count, so 100 rows at spacing 80 give 8000, and the
                // width delta is set to zero.
                rt.sizeDelta = new Vector2(0f, layoutGroup.spacing * (entries != null ? entries.Length : 0));
            }
        }

        /// <summary>
        /// Orders friends by descending score: a higher score sorts first, and equal scores compare
        /// as equal.
        /// </summary>
        private class LeaderboardComparer : IComparer<FBFriend>
        {
            public int Compare(FBFriend lhs, FBFriend rhs)
            {
                if(lhs.score < rhs.score)
                {
                    return 1;
                }
                else if(lhs.score > rhs.score)
                {
                    return -1;
                }
                return 0;
            }
        }

        private void DisplayAppropriateTab ()
        {
            // Update Tab Appearance
            if (globalTab != null)
            {
                if (globalTab.background)
                {
                    globalTab.background.sprite = (isFriendBoard) ? inactiveTabSprite : activeTabSprite;
                }
                if (globalTab.label)
                {
                    globalTab.label.color = (isFriendBoard) ? inactiveTabColor : activeTabColor;
                }
            }

            if (friendTab != null)
            {
                if (friendTab.background)
                {
                    friendTab.background.sprite = (isFriendBoard) ? activeTabSprite : inactiveTabSprite;
                }
                if (friendTab.label)
                {
                    friendTab.label.color = (isFriendBoard) ? activeTabColor : inactiveTabColor;
                }
            }

            // When the player is not logged in, the login button is shown but the board area keeps
            // whatever state it had.
            if (UdPlayFabManager.Get.IsLoggedIn == true)
            {
                leaderboardArea.gameObject.SetActive(true);
                KongButton.gameObject.SetActive(false);

                // Run on the Facebook manager so the fetch keeps going if this object is disabled.
                // Each call starts a new fetch; only the most recent one adds rows.
                KoFacebookManager.Get.StartCoroutine(FillLeaderboard());
            }
            else
            {
                KongButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Any "loginComplete" event triggers a full refresh, which includes a new fetch when the
        /// player is logged in.
        /// </summary>
        void FacebookLoginStatusChanged(EventParamsInfo epi)
        {
            DisplayAppropriateTab();
        }

        void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }

        /// <summary>
        /// The tab buttons set the board mode and refresh, which restarts the fetch for the newly
        /// chosen board.
        /// </summary>
        public void showFriendScores()
        {
            isFriendBoard = true;
            DisplayAppropriateTab();
        }

        public void showGlobalScores()
        {
            isFriendBoard = false;
            DisplayAppropriateTab();
        }

    }
}
