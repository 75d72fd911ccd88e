// Stand-in for the AppsFlyer Unity plugin's legacy static API (global namespace; not on this
// machine): nothing is sent. It keeps the settings and the tracked events for the host to read, and
// delivers the conversion data that the host set in ConversionData (none by default) to the
// callback object, as the plugin sends didReceiveConversionData to it.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    static AppsFlyer()
    {
        EngineHost.Resetting += Reset;
    }

    /// <summary>The conversion data JSON the attribution service answers with (null: no answer), set by the host.</summary>
    public static string ConversionData { get; set; }

    /// <summary>The settings the game passed, for the host to read.</summary>
    public static bool IsDebug { get; private set; }
    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }

    /// <summary>The rich events the game tracked, for the host to read.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appleAppId)
    {
        AppId = appleAppId;
    }

    public static void init(string devKey)
    {
        DevKey = devKey;
    }

    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        loadConversionData(callbackObject);
    }

    public static void loadConversionData(string callbackObject)
    {
        GameObject target = GameObject.Find(callbackObject);
        if (ConversionData == null || target == null)
            return;
        foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
            Messages.Send(mb, "didReceiveConversionData", ConversionData);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
    }

    static void Reset()
    {
        ConversionData = null;
        IsDebug = false;
        DevKey = null;
        AppId = null;
        Events.Clear();
        AppsFlyerTrackerCallbacks.m_ConversionData = null;
    }
}

/// <summary>The plugin's callback component: keeps the conversion data it receives.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    public static string m_ConversionData;

    public void didReceiveConversionData(string conversionData)
    {
        m_ConversionData = conversionData;
    }
}
