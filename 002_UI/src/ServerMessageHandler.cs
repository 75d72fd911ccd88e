/*
 * Runs one POST request for a ServerMessage and reports the outcome. The caller calls Send, then
 * polls Update until IsDone. Update routes network or HTTP errors and a failed OnComplete to
 * OnError, then disposes the request. The generic handler parses the body as ServerResponse<T>,
 * requires a payload whose success flag is true, and hands that payload to the callback. Every
 * failure instead invokes the callback with null, which is how ServerData tells a failed send from
 * a good one.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using Core;

public class BaseServerMessageHandler {

	/// <summary>
	/// Nulls in the response JSON are skipped, leaving those members at their defaults.
	/// </summary>
	public static readonly JsonSerializerSettings DESERIALIZE_SETTINGS = new JsonSerializerSettings {
		NullValueHandling = NullValueHandling.Ignore,
	};

	protected ServerMessage					m_Message;
	protected UnityWebRequest				m_WWW;
	private bool							m_Done = false;

	//============================================================================================ PUBLIC
	public BaseServerMessageHandler(ServerMessage msg) {
		m_Message = msg;
	}

	//============================================================================================ PUBLIC
	public bool IsDone() {
		return m_Done;
	}

	//============================================================================================ PUBLIC
	public void Send() {
		// Send must run before Update; the request goes to ServerManager.SERVER with the message's
		// cached form.
		m_WWW = UnityWebRequest.Post(ServerManager.SERVER, m_Message.GetForm());
		m_WWW.SendWebRequest();

		Debug.Log(Str.Build("[Server] Send: ", m_Message.Command));
	}

	//============================================================================================ PUBLIC
	public void Update() {
		if (m_WWW == null) {
			Debug.Log(Str.Build("BaseServerMessageHandler.Update() Should never be called without calling Send() first"));
			return;
		}

		if (m_Done) {
			Debug.Log(Str.Build("BaseServerMessageHandler.Update() No one should call this when handler is done"));
			return;
		}

		if (!m_WWW.isDone) {
			return;
		}

		// Marked done before handling, so any later Update call logs and returns without touching
		// the disposed request.
		m_Done = true;

		//---- we're done (request finished or failed)
		if (m_WWW.isNetworkError || m_WWW.isHttpError) {
			Debug.LogError(Str.Build("[Server] Web Error: ", m_Message.Command, " error: ", m_WWW.error));
			OnError();
		}
		else {
			if (!OnComplete(m_WWW.downloadHandler.text)) {
				Debug.LogError(Str.Build("[Server] Failed: ", m_Message.Command, " did not complete"));
				OnError();
			}
		}
		// Disposed only after OnComplete has read downloadHandler.text.
		m_WWW.Dispose();
	}

	//============================================================================================ PUBLIC
	protected virtual bool OnComplete(string text) {
		// The base class treats any response body as success.
		return true;
	}

	//============================================================================================ PUBLIC
	protected virtual void OnError() {
	}
} // class BaseServerMessageHandler

//================================================================================================ SERVER MESSAGE HANDLER
public class ServerMessageHandler<T> : BaseServerMessageHandler where T : BaseServerPayload {
	private Action<T>			m_Callback;

	public ServerMessageHandler(ServerMessage message, Action<T> callback)
		: base(message) {
		m_Callback = callback;
	}

	//============================================================================================ LOCAL
	override protected bool OnComplete(string text) {
		ServerResponse<T> response = null;

		try {
			// A parse exception is logged and leaves response null, so the null check below
			// returns false and Update calls OnError.
			response = JsonConvert.DeserializeObject<ServerResponse<T>>(text, BaseServerMessageHandler.DESERIALIZE_SETTINGS);
		} catch (Exception exc) {
			Debug.LogError(Str.Build("[Server] Failed: ", m_Message.Command, " deserialization exception ", exc.ToString(), "\n", text));
		}

		if (response == null) {
			Debug.LogError(Str.Build("[Server] Failed: ", m_Message.Command, " response is null\n", text));
			return false;
		}

		if (response.payload == null) {
			Debug.LogError(Str.Build("[Server] Failed: ", m_Message.Command, " payload is null\n", text));
			return false;
		}

		if (!response.payload.success) {
			Debug.LogError(Str.Build("[Server] Failed: ", m_Message.Command, " message failed on server\n", text));
			return false;
		}

		Debug.Log(Str.Build("[Server] Sucess: ", m_Message.Command, "\n", text));

		if (m_Callback != null) {
			m_Callback(response.payload);
		}

		return true;
	} // OnComplete()

	//============================================================================================ LOCAL
	override protected void OnError() {
		if (m_Callback != null) {
			// Null tells the callback that the request failed, so callbacks must handle a null
			// payload.
			m_Callback(null);
		}
	} // OnError()
} // class ServerMessageHandler<T>
