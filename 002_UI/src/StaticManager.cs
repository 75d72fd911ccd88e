using UnityEngine;

/// <summary>
/// Base of the managers that live for the whole session (MenuManager, ResetManager): one instance,
/// found or created on first use and kept across scene loads, as Singleton does.
/// </summary>
public class StaticManager<T> : Singleton<T> where T : MonoBehaviour
{
}
