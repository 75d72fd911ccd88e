/*
 * Sets up the AppsFlyer SDK when the object wakes and keeps the object alive across scenes. It
 * receives attribution results through named callback methods and parses the conversion JSON into
 * conversionData, whose media source and campaign AnalyticsManager sends as common attributes. It
 * also offers an Android back-button helper and a static pass-through for rich events.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class AppsFlyerManager : Singleton<AppsFlyerManager>
{
    private bool tokenSent = false;

    /// <summary>
    /// Stays null until a callback parses usable JSON; AnalyticsManager checks it for null before
    /// reading it.
    /// </summary>
    public ConversionData conversionData;

    public static string S_APPSFLYER_OFFERWALL_SHORT = "af offerwall short battle to complete";
    public static string S_APSSFLYER_OFFERWALL_TALL = "af offerwall long player level to reach";

    /// <summary>
    /// Only these two keys are read from the conversion JSON; Json.NET skips any others.
    /// </summary>
    public class ConversionData
    {
        public string media_source;
        public string campaign;
    }

	// AppsFlyer instance delegate - Used in iOS
    public void ios_receiver()
	{
        // Turns a null value into an empty string so that the Contains call in
        // didReceiveConversionData cannot throw.
        string conversionData = AppsFlyerTrackerCallbacks.m_ConversionData;
        if (conversionData == null)
            conversionData = string.Empty;
        this.didReceiveConversionData(conversionData);
    }

	private void Awake() {
        // Keeps the player running when the app loses focus.
        Application.runInBackground = true;
        DontDestroyOnLoad(this);
        AppsFlyer.setIsDebug(true);
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");
        // Passes this object's name as the target for the conversion callbacks.
        AppsFlyer.loadConversionData("AppsFlyerManager");
	}
	
	public void back_button_pressed_send_to_background(){
		// GetKeyDown is true only in the frame the key goes down, so this has an effect only when
		// called each frame. On Android it asks the current activity to move the task to the back
		// instead of quitting.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			//send app to background
			using (AndroidJavaClass androidObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject pluginClass = androidObject.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				pluginClass.Call<bool>("moveTaskToBack", true);
			}
		}
	}

	private void Update()
	{
	}
	
	// Mark AppsFlyer CallBacks
    public void didReceiveConversionData(string conversionDataJson)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionDataJson);
        // A plain substring test, used only to choose the log line below.
        if( conversionDataJson.Contains("Non") )
        {
            Debug.Log("Non-Organic Install");
        }
        else
        {
            Debug.Log("Organic Install");
        }

        JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            try
            {
                 // Empty input or the text "null" deserializes to null, so ?? keeps the previous
                 // value; because nulls are ignored, a missing key also leaves that field null.
                 conversionData = JsonConvert.DeserializeObject<ConversionData>(conversionDataJson, settings) ?? conversionData;
            }
            catch (System.Exception ex)
            {
                // On failure, as on empty data, conversionData keeps its previous value, null if
                // none.
                Debug.LogWarning("Couldn't parse the conversion data into an object: " + ex.Message);
            }
    }

    public void didReceiveConversionDataWithError(string error)
    {
        Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }

	public void onAppOpenAttribution(string validateResult){
		Debug.Log ("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
	}
	
	public void onAppOpenAttributionFailure(string error){
		Debug.Log ("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
	}

    //make your custom event "value" entry well formed JSON
	public static void SendRichEvent(string eventName, Dictionary<string, string> eventInfo)
	{
        // Static, so callers don't need the singleton instance.
        AppsFlyer.trackRichEvent(eventName, eventInfo);
	}

    public static void AddGenericPlayerInfoToEvent(ref Dictionary<string, string> Dict)
    {
    }
}
