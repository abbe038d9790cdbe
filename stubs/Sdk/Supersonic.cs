// Stand-in for the Supersonic ads SDK: no ad is available unless a test or the setting SUPERSONIC_AD_AVAILABLE=1 makes one so; showing one raises the ad events.
using System;
using Sdk;

public class SupersonicPlacement
{
    private readonly string placementName;
    private readonly string rewardName;
    private readonly int rewardAmount;

    internal SupersonicPlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName;
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return placementName;
    }

    public string getRewardName()
    {
        return rewardName;
    }

    public int getRewardAmount()
    {
        return rewardAmount;
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action onInterstitialClickEvent;
    public static event Action onInterstitialCloseEvent;

    /// <summary>
    /// A watched rewarded video: opened, rewarded, closed, each on a later frame.
    /// </summary>
    internal static void PlayRewardedVideo(SupersonicPlacement placement)
    {
        StandInDispatcher.Post(() => onRewardedVideoAdOpenedEvent?.Invoke());
        StandInDispatcher.Post(() => onRewardedVideoAdRewardedEvent?.Invoke(placement));
        StandInDispatcher.Post(() => onRewardedVideoAdClosedEvent?.Invoke());
    }

    internal static void PlayInterstitial()
    {
        StandInDispatcher.Post(() => onInterstitialShowSuccessEvent?.Invoke());
        StandInDispatcher.Post(() => onInterstitialCloseEvent?.Invoke());
    }
}

public class Supersonic
{
    internal const string DEFAULT_PLACEMENT = "DefaultRewardedVideo";

    private static bool available = Environment.GetEnvironmentVariable("SUPERSONIC_AD_AVAILABLE") == "1";

    public static Supersonic Agent { get; } = new Supersonic();

    /// <summary>
    /// Test hook: makes rewarded videos and interstitials available (or not).
    /// </summary>
    public static void StandInSetAvailable(bool isAvailable)
    {
        available = isAvailable;
    }

    public void start()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
    }

    public void initInterstitial(string appKey, string userId)
    {
    }

    public void onPause()
    {
    }

    public void onResume()
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return available;
    }

    public bool isInterstitialReady()
    {
        return available;
    }

    /// <summary>
    /// Plays only when an ad is available; the reward is one "Reward" for the placement.
    /// </summary>
    public void showRewardedVideo(string placementName = DEFAULT_PLACEMENT)
    {
        if (available)
        {
            SupersonicEvents.PlayRewardedVideo(new SupersonicPlacement(placementName, "Reward", 1));
        }
    }

    public void showInterstitial()
    {
        if (available)
        {
            SupersonicEvents.PlayInterstitial();
        }
    }
}
