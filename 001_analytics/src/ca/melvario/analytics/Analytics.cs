namespace ca.melvario.analytics {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Keeps the attributes and metrics common to every event. Before each event it raises
    /// OnUpdateCommonData so listeners refresh them, then hands the event on to Analytics_TALDAVIO.
    /// </summary>
    public class Analytics {
        static Analytics s_Instance;

        public static event Action OnUpdateCommonData;

        Dictionary<string, object> m_CommonAttributes = new Dictionary<string, object>();
        Dictionary<string, object> m_CommonMetrics = new Dictionary<string, object>();

        public static Analytics Instance {
            get {
                if (s_Instance == null) {
                    s_Instance = new Analytics();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// A later value for a key replaces the earlier one. A null key throws, as the Dictionary
        /// indexer does.
        /// </summary>
        public void UpdateCommonAttribute(string key, object value) {
            m_CommonAttributes[key] = value;
        }

        public void UpdateCommonMetric(string key, object value) {
            m_CommonMetrics[key] = value;
        }

        public void sendEvent(string eventName, Dictionary<string, object> data) {
            // Listeners run first, so the values they set with UpdateCommonAttribute or
            // UpdateCommonMetric go out with this event.
            OnUpdateCommonData?.Invoke();
            // The common dictionaries are copied for each event, so later updates do not change an
            // event already handed on.
            Analytics_TALDAVIO.Instance.sendEvent(eventName, data, new Dictionary<string, object>(m_CommonMetrics), new Dictionary<string, object>(m_CommonAttributes));
        }

        public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object> data, int reserved) {
            OnUpdateCommonData?.Invoke();
            Analytics_TALDAVIO.Instance.sendPaymentEvent(productName, productId, quantity, price, currency, transactionId, category, eventName, priceUSD, data, new Dictionary<string, object>(m_CommonMetrics), new Dictionary<string, object>(m_CommonAttributes));
        }
    }
}
