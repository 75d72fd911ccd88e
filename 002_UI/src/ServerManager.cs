/*
 * Queues server messages and sends them one at a time from Update. The next message is dequeued
 * only after the current handler reports IsDone, and the handler is updated every frame while it
 * is in flight. Send returns the handler so that callers can track it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Core;

public class ServerManager : Singleton<ServerManager>
{
	public static readonly string SERVER = "https://coffee-server-1.example/";
	/// <summary>
	/// Sets only the queue's starting capacity; the queue can grow past it.
	/// </summary>
	public static readonly int MAX_QUEUE = 10;

	private BaseServerMessageHandler m_CurrentMessage; 

	private Queue<BaseServerMessageHandler> m_Queue = new Queue<BaseServerMessageHandler>(MAX_QUEUE);

	private void CreateUser()
	{
		WWWForm form = new WWWForm();
		form.AddField("cmd", "user.create");
	}

    public BaseServerMessageHandler Send(ServerMessage message, System.Action<BaseServerPayload> callback = null)
    {
        return Send<BaseServerPayload>(message, callback);
    }
	
	public BaseServerMessageHandler Send<T>(ServerMessage message, System.Action<T> callback = null) where T : BaseServerPayload
	{
		ServerMessageHandler<T> messageHandler = new ServerMessageHandler<T>(message, callback);
		Debug.Log(Str.Build("[Server] Queue: ", message.Command, " queue count ", m_Queue.Count.ToString(), "\n", message.ToString())); 
		m_Queue.Enqueue(messageHandler);
        return messageHandler;	
	}
	
	void Update ()
	{
		if(m_CurrentMessage == null)
		{
			if(m_Queue.Count > 0)
			{
				m_CurrentMessage = m_Queue.Dequeue();
				m_CurrentMessage.Send();
			}
			else
			{
				return;
			}
		}

		// A message is first updated in the same frame it is sent.
		m_CurrentMessage.Update();
		if(m_CurrentMessage.IsDone())
			m_CurrentMessage = null;
	}
}
