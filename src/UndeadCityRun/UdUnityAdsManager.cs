/*
 * Wraps the Supersonic ad agent for rewarded videos and interstitials. Start initializes both ad
 * types with a platform key and the device identifier and subscribes to the SDK events; OnDestroy
 * removes those subscriptions. When an ad opens, music and sound effects are saved and muted, and
 * the started callback runs. When it closes, audio is restored and either the succeeded or the
 * failed callback runs, depending on whether a reward event arrived. The callbacks are read when
 * the events fire, so they must be set before an ad is shown.
 */
using UnityEngine;
using Quavarel.Managers;
using PrideLin;

namespace UndeadCityRun
{
    public class UdUnityAdsManager : KoSingletonComponent<UdUnityAdsManager>
    {
        /// <summary>
        /// rewardCompleted is set by the reward event and reset on every close path; the saved
        /// audio flags hold the state from the moment an ad opened.
        /// </summary>
        private bool rewardCompleted, videoReady, interstitialReady, previousSFXState, previousMusicState;

        #region Properties
        private System.Action _adStartedCallback;
        public System.Action adStartedCallback
        {
            get
            {
                return _adStartedCallback;
            }
            set
            {
                _adStartedCallback = value;
            }
        }

        private System.Action _adSucceededCallback;
        public System.Action adSucceededCallback
        {
            get
            {
                return _adSucceededCallback;
            }
            set
            {
                _adSucceededCallback = value;
            }
        }

        private System.Action _adFailedCallback;
        public System.Action adFailedCallback
        {
            get
            {
                return _adFailedCallback;
            }
            set
            {
                _adFailedCallback = value;
            }
        }

        private System.Action _adSkippedCallback;
        public System.Action adSkippedCallback
        {
            get
            {
                return _adSkippedCallback;
            }
            set
            {
                _adSkippedCallback = value;
            }
        }
        #endregion

#region Keys Settings
		[SerializeField]
		private string _supersonicID_iOS = string.Empty;

		[SerializeField]
		private string _supersonicID_Android = string.Empty;
		#endregion

		protected override void Start()
        {
            base.Start();

            Debug.Log("Initializing Supersonic");
            Supersonic.Agent.start();

            string appKey = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                appKey = _supersonicID_iOS;
            else if (Application.platform == RuntimePlatform.Android)
                appKey = _supersonicID_Android;

            var uniqueUserId = SystemInfo.deviceUniqueIdentifier;

            Debug.Log("Initializing Supersonic Backend");
            Supersonic.Agent.initRewardedVideo(appKey, uniqueUserId);
            Supersonic.Agent.initInterstitial(appKey, uniqueUserId);

			Debug.Log("Initializing Supersonic Events");
			// Interstitials reuse the video handlers: a successful show counts as opening, and a
			// click or a close counts as closing.
			SupersonicEvents.onRewardedVideoAdRewardedEvent += SupersonicRewardedVideoEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent += SupersonicStartedVideoEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent += SupersonicClosedVideoEvent;
            SupersonicEvents.onInterstitialShowSuccessEvent += SupersonicStartedVideoEvent;
            SupersonicEvents.onInterstitialClickEvent += SupersonicClosedVideoEvent;
			SupersonicEvents.onInterstitialCloseEvent += SupersonicClosedVideoEvent;
		}

		protected override void OnDestroy()
        {
            base.OnDestroy();
            SupersonicEvents.onRewardedVideoAdRewardedEvent -= SupersonicRewardedVideoEvent;
            SupersonicEvents.onRewardedVideoAdOpenedEvent -= SupersonicStartedVideoEvent;
            SupersonicEvents.onRewardedVideoAdClosedEvent -= SupersonicClosedVideoEvent;
            SupersonicEvents.onInterstitialShowSuccessEvent -= SupersonicStartedVideoEvent;
            SupersonicEvents.onInterstitialClickEvent -= SupersonicClosedVideoEvent;
            SupersonicEvents.onInterstitialCloseEvent -= SupersonicClosedVideoEvent;
        }

        public bool IsRewardAdReady()
        {
            bool isReady = Supersonic.Agent.isRewardedVideoAvailable();

			return isReady;
        }

        public bool IsInterstitialAdReady()
        {
            bool isReady = Supersonic.Agent.isInterstitialReady();

            return isReady;
        }

        public bool IsAdReady()
        {
			// Only the rewarded video is checked here; interstitial readiness has its own method.
			return IsRewardAdReady();
        }

		public void ShowAd(string placementName = null)
	    {
			// A null or empty placement calls the overload that takes no placement name.
			if (string.IsNullOrEmpty(placementName))
			{
				Supersonic.Agent.showRewardedVideo();
			}
			else
			{
				Supersonic.Agent.showRewardedVideo(placementName);
			}
	    }

	    public void ShowInterstitialAd()
	    {
			Supersonic.Agent.showInterstitial();
	    }

        private void SupersonicStartedVideoEvent()
        {
            Debug.Log("Supersonic Ad STARTED");
            // The state is saved before muting, so the close handler restores the player's own
            // settings instead of forcing audio on.
            previousSFXState = KoAudioManager.Instance.isSFXOn;
            previousMusicState = KoAudioManager.Instance.isMusicOn;
            KoAudioManager.Instance.setMusicState(false);
            KoAudioManager.Instance.setSFXState(false);
            if (_adStartedCallback != null)
                _adStartedCallback();
        }

        //Callback that fires when an ad is ready
        void SupersonicRewardVideoReady(bool isReady)
        {
            videoReady = isReady;
        }

        void SupersonicInterstitialReady(bool isReady)
        {
            interstitialReady = isReady;
        }

        private void SupersonicClosedVideoEvent()
        {
			Debug.Log("SuperSonicClosedVideoEvent");
            // When the reward event arrived before the close, success is reported at once.
            if (rewardCompleted)
            {
                KoAudioManager.Instance.setSFXState(previousSFXState);
                KoAudioManager.Instance.setMusicState(previousMusicState);
                if (_adSucceededCallback != null)
                {
                    Debug.Log("Calling Ad Succeeded");
                    // The flag is reset before the callback runs, so a new ad started from inside
                    // the callback begins with a clean flag.
                    rewardCompleted = false;
                    _adSucceededCallback();
                }
				else
				{
					Debug.LogError("Ad Succeeded callback is null");
					rewardCompleted = false;
				}
            }
            else
            {
                // Otherwise the result waits one second, so a reward event arriving shortly after
                // the close still counts as success; with no reward by then, the failed callback
                // runs. An interstitial never sets the reward, so its close ends on the failed
                // path.
                KoLoader.Get.StartCoroutine(KoLoader.InvokeInSeconds(1, () => {
                    KoAudioManager.Instance.setSFXState(previousSFXState);
                    KoAudioManager.Instance.setMusicState(previousMusicState);
					if (rewardCompleted)
					{
						if (_adSucceededCallback != null)
						{
							Debug.Log("Calling Ad Succeeded");
							rewardCompleted = false;
							_adSucceededCallback();
						}
						else
						{
							Debug.LogError("Ad Succeeded callback is null");
							rewardCompleted = false;
						}
					}
					else if (_adFailedCallback != null)
					{
                        Debug.LogError("Calling Ad Failed");
						rewardCompleted = false;
						_adFailedCallback();
					}
					else
					{
						Debug.LogError("Ad Failed callback is null");
						rewardCompleted = false;
					}
                }));
			}
        }

        private void OnApplicationPause(bool isPaused)
        {
			// Forwards application pause and resume to the agent when the agent exists.
			if (Supersonic.Agent != null)
			{
				if (isPaused)
				{
					Supersonic.Agent.onPause();
				}
				else
				{
					Supersonic.Agent.onResume();
				}
			}
        }

        private void SupersonicRewardedVideoEvent(SupersonicPlacement ssp)
        {
            string placementName = ssp.getPlacementName();
            string rewardName = ssp.getRewardName();
            int rewardAmount = ssp.getRewardAmount();
            Debug.LogError("REWARD.  placement: " + placementName + " , reward name: " + rewardName + " , amount: " + rewardAmount);

            // Only the flag affects the callbacks; the placement, reward name and amount are only
            // logged.
            rewardCompleted = true;
        }
    }
}
