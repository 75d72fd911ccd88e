using UnityEngine;

/// <summary>
/// Base of the game's managers. Instance finds the one already in a scene, or creates it on a new
/// GameObject named after the type (AppsFlyer calls back the object named "AppsFlyerManager"). Either
/// way it is kept across scene loads. Subclasses keep their own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<T>();
                }
                else
                {
                    DontDestroyOnLoad(s_Instance.gameObject);
                }
            }
            return s_Instance;
        }
    }
}
