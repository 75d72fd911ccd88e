using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class StartSceneManager : MonoBehaviour
{
    private bool m_WaitingOnGDPR;

    [SerializeField] private DebugLogPopup m_DebugPopup;
    private float m_Seconds;
    private bool m_HasForcedUpdate;

    private string m_Country;
    private bool m_GeoDone;

    private void Awake()
    {
        MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
        LoadingManager.Instance.SetLoadActive(true, "Splash");
        BuildSettings settings = Resources.Load<BuildSettings>("build_settings");
    }

    IEnumerator Start()
    {
        QualityManager.Apply();
        yield return null;
        while (LoadingManager.Instance.PlayingOpen())
        {
            yield return null;
        }

        LocalizationManager.CurrentLanguage = Player.CurrentUser.Settings.m_Language;

        m_Seconds = Time.realtimeSinceStartup;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            //check if the app version is outdated
            yield return StartCoroutine(getEndpoint()); //get endpoints

        }

        if (m_HasForcedUpdate)
        {
            yield break;
        }

        // GDPR
        yield return CheckGDPR();

    #if UNITY_IOS
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");	//your af key
        AppsFlyer.setAppID ("YOUR_APP_ID");	//your app specific appId 
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");	//[unity game object name that listen for the callback)  
    #elif UNITY_ANDROID
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");	//your af key
        AppsFlyer.setAppID ("YOUR_APP_ID");	//your app specific appId 
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");	//[unity game object name that listen for the callback)  
    #endif

        AccountManager accountManager = AccountManager.Instance;
        accountManager.Initialize();
        while (!accountManager.IsInitialized())
        {
            yield return null;
        }
        DailyResetManager.Instance.GetTime();

        //Ads
        SetupAds();

        GameObject ls = (GameObject)Instantiate(Resources.Load<GameObject>("LanguageSource"));
        DontDestroyOnLoad(ls);

        // init notifications
        NotificationManager.Instance.Init(new Color32(107, 203, 255, 255), (int)FloatPropertyDB.GetFloat("NotificationRestrictedStart"), (int)FloatPropertyDB.GetFloat("NotificationRestrictedEnd"), 0, "WMC","WMC Notifications", new CoffeeScheduler());
        // init iap
        TALDAVIO.IAPPurchaseManager.Instance.Init(IAPDataDB.GetIAPSForManager());

        // set up safe zone data for menus
        SafeZoneData safeZoneData = Resources.Load<SafeZoneData>("Data/SafeZoneData");
        MenuManager.Instance.SetSafeZones(safeZoneData);

        AnalyticsManager.Instance.Initialize();

        // load current game state velcro save
        GameStateManager.Instance.LoadVelcro();
    }

    private IEnumerator getEndpoint()
    {
        BuildSettings bs = Resources.Load<BuildSettings>("build_settings");

        var buildType = string.Empty;
#if UNITY_IOS
        buildType = "ios_";
#elif UNITY_ANDROID
        buildType = "android_";
#elif UNITY_STANDALONE_WIN
        buildType = "win_";
#endif

        string subFolder = bs.build_env + "_" + buildType + bs.build_type;
        string url = "http://cdn-endpoints.example/coffee";
        string uri = url + "/v" + bs.build_num + "/" + subFolder + "/" + "endpoint.json";
        Debug.Log("full url: " + uri);

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the endpoint.json
            yield return webRequest.SendWebRequest();
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("Error: " + webRequest.error);
            }
            else
            {
                // Show results as text
                Debug.Log("Received: " + webRequest.downloadHandler.text);
                JObject data = JsonConvert.DeserializeObject<JObject>(webRequest.downloadHandler.text);
                bool update = false;
                Debug.Log("update required: " + update);
                if (update)
                {
                    MenuManager.Instance.OpenMenu<MenuForceUpdate, NullMenuData>(new NullMenuData());
                    m_HasForcedUpdate = true;
                }
            }
        }
    }

    private void SetupAds()
    {
        string appId = string.Empty;
        string bannerId = string.Empty;
        string interstitialId = string.Empty;
        string rewardedId = string.Empty;

#if UNITY_IOS || UNITY_ANDROID
        appId = "YOUR_ADMOB_APP_ID";
        bannerId = "YOUR_ADMOB_BANNER_ID";
        interstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";
        rewardedId = "YOUR_ADMOB_REWARDED_ID";
#endif

        AdManager adManager = AdManager.Instance;
        adManager.Init(appId, bannerId, interstitialId, rewardedId);
        adManager.InitBanner(GoogleMobileAds.Api.AdPosition.Bottom);
        adManager.InitInterstitial();
        adManager.InitRewardedVideo();

        adManager.m_AdEndCallback = () =>
        {
            var settings = Player.CurrentUser.Settings;
            var audioManager = AudioManager.Instance;
            audioManager.SetMusicEnabled(settings.m_MusicOn);
            audioManager.SetSFXEnabled(settings.m_FXOn);
        };
    }

    IEnumerator CheckGDPR()
    {
        bool acceptedGDPR = PlayerPrefs.HasKey("acceptedGDPR");

        if (!acceptedGDPR)
        {
            using (UnityWebRequest www = UnityWebRequest.Get("http://ip-api.com/json"))
            {
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    //Handle it as if it had accepted it for now.
                    m_GeoDone = true;
                    Debug.Log("error getting country code: " + www.error);
                }
                else
                {
                    processGeoJSON(www.downloadHandler.text);
                }
            }

            if (!string.IsNullOrEmpty(m_Country) && ListPropertyDB.GetList("GDPRCountries").Contains(m_Country))
            {
                GDPRMenuData gdprData = new GDPRMenuData();
                gdprData.OnAccepted = () =>
                {
                    acceptedGDPR = true;
                };

                //Open It
                MenuManager.Instance.OpenMenu<GDPRMenu, GDPRMenuData>(gdprData);
                while (!acceptedGDPR)
                {
                    yield return null;
                }

                MenuManager.Instance.CloseMenu(typeof(GDPRMenu));

            }

            PlayerPrefs.SetString("acceptedGDPR", "TRUE");
        }
    }

    private void processGeoJSON(string json)
    {
        Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

        if ((string)data["status"] == "success")
        {
            m_Country = (string)data["countryCode"];

            PlayerPrefs.SetString("ecganalytics_geo", json);
            Debug.Log("country code: " + data["countryCode"]);
        }

        m_GeoDone = true;
    }
}
