// Stand-in for the AWS SDK for Unity's core (namespaces Amazon, Amazon.Runtime and
// Amazon.CognitoIdentity; not on this machine): UnityInitializer runs the clients' callbacks on the
// frame loop, as the SDK's main-thread dispatcher does; the configuration and credentials only keep
// what the game gives them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
    public class UnityInitializer : MonoBehaviour
    {
        static UnityInitializer s_Instance;

        readonly Queue<Action> m_Callbacks = new Queue<Action>();

        public static void AttachToGameObject(GameObject gameObject)
        {
            if (!s_Instance)
                s_Instance = gameObject.AddComponent<UnityInitializer>();
        }

        /// <summary>Runs the action in a later frame, on the frame loop.</summary>
        internal static void Post(Action action)
        {
            if (!s_Instance)
                throw new InvalidOperationException("Must call UnityInitializer.AttachToGameObject before using the AWS SDK");
            s_Instance.m_Callbacks.Enqueue(action);
        }

        void Update()
        {
            int count = m_Callbacks.Count;
            for (int i = 0; i < count; i++)
                m_Callbacks.Dequeue()();
        }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption
        {
            UnityWWW,
            UnityWebRequest,
        }

        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; private set; }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return new RegionEndpoint(systemName);
        }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TRequest Request { get; set; }
        public TResponse Response { get; set; }
        public Exception Exception { get; set; }
        public object state { get; set; }
    }
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
        }
    }
}
