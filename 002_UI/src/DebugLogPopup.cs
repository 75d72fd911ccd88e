/*
 * Shows a window with the message and stack trace of a logged error, exception or assert, and the
 * object survives scene loads. The handler unsubscribes itself when it fires, so the first error
 * stays on screen. Escape hides the window and subscribes again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLogPopup : MonoBehaviour
{
	[SerializeField] GameObject m_Window;
	[SerializeField] Text m_Title;
	[SerializeField] Text m_LogOutput;

	void Start()
	{
		DontDestroyOnLoad(this.gameObject);
		m_Window.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		Application.logMessageReceived += new Application.LogCallback(Application_logMessageReceived);
	}

	void OnDisable()
	{
		Application.logMessageReceived -= new Application.LogCallback(Application_logMessageReceived);
	}

	void Application_logMessageReceived(string condition, string stackTrace, LogType type)
	{
		if(type == LogType.Error ||
			type == LogType.Exception ||
			type == LogType.Assert)
		{
			// Later errors are ignored until Escape resubscribes in Update.
			Application.logMessageReceived -= Application_logMessageReceived;

			m_Window.SetActive(true);
			m_Title.text = condition;
			m_LogOutput.text = stackTrace;
		}
	}

	void Update()
	{
		if (m_Window.activeInHierarchy && Input.GetKeyDown(KeyCode.Escape))
		{
			m_Window.gameObject.SetActive(false);
			Application.logMessageReceived += Application_logMessageReceived;
		}
	}
}
