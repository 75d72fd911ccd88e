// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK; not on this machine): nothing is
// sent. The events the game raises are kept in Events, in order, for the host to read.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3,
    }

    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2,
    }

    /// <summary>One event raised through the SDK: its kind ("progression", "business", "resource") and its arguments.</summary>
    public sealed class GAEvent
    {
        public string Kind;
        public object[] Args;

        public override string ToString()
        {
            return Kind + "(" + string.Join(", ", Args) + ")";
        }
    }

    public class GameAnalytics : MonoBehaviour
    {
        static GameAnalytics()
        {
            EngineHost.Resetting += Reset;
        }

        public static bool Initialized { get; private set; }

        /// <summary>Every event raised since the last reset, for the host to read.</summary>
        public static readonly List<GAEvent> Events = new List<GAEvent>();

        public static void Initialize()
        {
            Initialized = true;
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Add("progression", progressionStatus, progression01);
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Add("business", currency, amount, itemType, itemId, cartType);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Add("resource", flowType, currency, amount, itemType, itemId);
        }

        static void Add(string kind, params object[] args)
        {
            Events.Add(new GAEvent { Kind = kind, Args = args });
        }

        static void Reset()
        {
            Initialized = false;
            Events.Clear();
        }
    }
}
