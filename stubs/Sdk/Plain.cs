// Stand-ins for plug-ins the game only reports to (Crittercism: breadcrumbs and values go to the analytics log, AnalyticsLog.cs; RateMyApp) and
// for DOTween, which it imports without starting any tween.
using System;

public static class CrittercismAndroid
{
    public static void Init(string appId)
    {
    }

    public static void LogHandledException(Exception exception)
    {
    }

    public static void SetUsername(string username)
    {
    }

    public static void SetValue(string value, string key)
    {
        Sdk.AnalyticsLog.Append("crittercism", "SetValue", value, key);
    }

    public static void LeaveBreadcrumb(string breadcrumb)
    {
        Sdk.AnalyticsLog.Append("crittercism", "LeaveBreadcrumb", breadcrumb);
    }
}

public static class RateMyApp
{
    public static void SetShowAlertThreshold(int threshold)
    {
    }

    public static void Setup(string appId, string title, string message, string okText, string cancelText, string neverText)
    {
    }

    public static void ShowRateAppAlert(bool force)
    {
    }
}

namespace DG.Tweening
{
    internal static class DOTween
    {
    }
}
