/*
 * Keeps one persistent instance that chooses, shows and hides a named loading screen from its
 * serialized list and forwards progress to it. SetLoadActive with true and a name makes the
 * matching entry m_CurrentScreen and turns the other entries off. The remaining methods act only
 * on that current entry, so they do nothing until one has been chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

public class LoadingManager : MonoBehaviour
{
	private static LoadingManager _instance;

	private LoadingItem m_CurrentScreen;
	private bool m_ScreenOpen;

	[SerializeField]
	private List<LoadingItem> m_LoadingScreens = new List<LoadingItem>();

	/// <summary>
	/// Finds an existing LoadingManager or creates one on first use, and marks its object to
	/// survive scene loads. That matters because ChangeScene loads an empty scene in single mode in
	/// the middle of a load.
	/// </summary>
	public static LoadingManager Instance
	{
		get
		{
			if (_instance == null) {
				// Check if an instance is already loaded.
				_instance = (LoadingManager)FindObjectOfType(typeof(LoadingManager));

				// If we still didn't find an instance, spawn it.
				if (_instance == null) {
					GameObject go = new GameObject();
					_instance = go.AddComponent<LoadingManager>();

					go.name = "(singleton) " + typeof(LoadingManager).ToString();
					DontDestroyOnLoad(go);
				} else {
					GameObject goObject = _instance.gameObject;
					DontDestroyOnLoad(goObject);
				}
			}
			return _instance;
		}
	}

	protected virtual void OnDestroy()
	{
		// Clearing the reference lets the next Instance read find or create a new one.
		_instance = null;
	}

	public void SetLoadActive(bool state, string screenName = "Default")
	{
		Debug.Log(Str.Build(screenName, " load screen turning ", state ? "on" : "off"));
		// Recorded even when there is no screen list, so Loading() reflects the last request.
		m_ScreenOpen = state;

		if (m_LoadingScreens != null && m_LoadingScreens.Count > 0)
		{
			if (state && !string.IsNullOrEmpty(screenName))
			{
				for (int count = 0; count < m_LoadingScreens.Count; count++)
				{
					// If several entries share the name, the last one wins; with no match,
					// m_CurrentScreen keeps its earlier value.
					if (m_LoadingScreens[count].m_ScreenName == screenName) m_CurrentScreen = m_LoadingScreens[count];
					else m_LoadingScreens[count].TurnOff();
				}
			}

			if (m_CurrentScreen != null)
			{
				// Turning off hides the current screen whatever name is passed; turning on shows
				// it only if its name matches.
				if (m_CurrentScreen.m_ScreenName == screenName || !state)
				{
					if (state)
					{
						m_CurrentScreen.Show();
						CoffeeAdManager.SetBannerAdState(false);
						CoffeeAdManager.SetSquareBannerAdState(false);
					}
					else 
						m_CurrentScreen.Hide();
				}
			}
		}
	}

	public void SetLoadPercent(float perc)
	{
		if (m_CurrentScreen != null) m_CurrentScreen.SetLoadPercent(perc);
	}

	public bool Loading()
	{
		return m_ScreenOpen;
	}

	public void ClearCurrentLoadScreen(string name)
	{
		// Forgets the screen only if it is the named one, so a call with another name leaves a
		// newer screen in place.
		if (m_CurrentScreen != null && m_CurrentScreen.m_ScreenName == name) m_CurrentScreen = null;
	}

	public bool PlayingOpen()
	{
		return m_CurrentScreen != null ? m_CurrentScreen.PlayingOpen() : false;
	}

	public bool LoadOpen()
	{
		return m_CurrentScreen != null;
	}
}
