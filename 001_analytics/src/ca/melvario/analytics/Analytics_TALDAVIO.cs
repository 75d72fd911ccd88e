/*
 * Collects analytics events, adds client, session and geo-IP fields to them, queues them as JSON
 * strings in files under persistentDataPath, and sends them in batches to a Kinesis Firehose
 * delivery stream. Awake loads cached geo data and starts a fresh lookup. init builds the Firehose
 * client and starts the process loop, which every three seconds first writes out events that were
 * held back for geo data and then calls sendData. sendEvent merges the caller's dictionaries and
 * passes the result through add and addRecordToRequest, which append to the main file, or to the
 * backup file while is_sending is set.
 */
namespace ca.melvario.analytics {
    using Amazon;
    using Amazon.CognitoIdentity;
    using Amazon.Runtime;
    using Amazon.KinesisFirehose;
    using Amazon.KinesisFirehose.Model;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using UnityEngine;
    using System;
    using Newtonsoft.Json;
    using UnityEngine.Networking;

    /// <summary>
    /// Events are queued as a JSON string list in a main file under persistentDataPath. While a
    /// batch send is in flight, new events go to a second backup file. After a successful send, the
    /// backup, behind the records the service refused and those past the batch, replaces the main
    /// file, which drops the records just delivered.
    /// </summary>
    public class Analytics_TALDAVIO : Singleton<Analytics_TALDAVIO> {
        string app_id = "id.not.set";
        string app_ver = "ver.not.set";
        string app_title = "title.not.set";
        string app_version_code = "version.code.not.set";

        string countryCode = "N/A";
        string session_start_timestamp = string.Empty;
        const string main_filename = "/taldavio_analytics.data";
        const string backup_filename = "/taldavio_analytics_2.data";

        string client_id;
        const float send_delay = 3.0f;
        const int max_batch_records = 500;
        string session_id;

        string firehose_name;
        /// <summary>
        /// Holds events raised before geo_done is set; process drains them through
        /// addRecordToRequest once geo finishes or the loop stops waiting for it.
        /// </summary>
        List<Dictionary<string, object>> waiting_on_geo_list = new List<Dictionary<string, object>>();

        AmazonKinesisFirehoseClient client = null;
        /// <summary>
        /// Created lazily by add or addRecordToRequest, so process and sendData send nothing until
        /// at least one event has arrived in this run. Its Records list is filled from disk only
        /// inside sendData and is cleared in the send callback.
        /// </summary>
        PutRecordBatchRequest req = null;

        //Geo-IP data
        bool geo_done = false;
        /// <summary>
        /// Counts process ticks spent waiting for geo data; after three ticks (about nine seconds
        /// at a send_delay of 3.0) the loop goes on without it, and events carry whatever geo
        /// fields are set, which are null or zero if none are.
        /// </summary>
        int geo_skip_wait_counter;
        string ip_address;
        string region;
        string regionName;
        string country;
        string city;
        string geo_as;
        string isp;
        double lon;
        double lat;
        string zip;
        string timezone;

        /// <summary>
        /// Set while a PutRecordBatchAsync call is outstanding; it blocks a second send and sends
        /// new events to the backup file, so the main file is not rewritten while its batch is in
        /// flight.
        /// </summary>
        bool is_sending = false;
        private void Awake() {
            // A lookup cached by an earlier run sets geo_done at once, so events need not wait for
            // the network.
            if (PlayerPrefs.HasKey("ecganalytics_geo")) {
                processGeoJSON(PlayerPrefs.GetString("ecganalytics_geo"));
            }

            // Hooks the AWS SDK's Unity initializer to this object and makes the SDK make its HTTP
            // calls through UnityWebRequest.
            UnityInitializer.AttachToGameObject(this.gameObject);

            AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

            // The fresh lookup runs even when a cached copy exists, and it overwrites the fields
            // if it succeeds.
            StartCoroutine(GetGeoLocation());
        }

        System.Collections.IEnumerator GetGeoLocation() {
            using (UnityWebRequest www = UnityWebRequest.Get("http://ip-api.com/json")) {
                yield return www.SendWebRequest();
                // geo_done is set on failure as well, so held events go ahead with the cached or
                // empty geo fields.
                if (www.isNetworkError || www.isHttpError) {
                    geo_done = true;
                    Debug.Log("error getting country code: " + www.error);
                }
                else {

                    processGeoJSON(www.downloadHandler.text);

                }
            }
        }

        /// <summary>
        /// Parses the geo-IP reply as a loose dictionary. Only a status of success updates the
        /// fields and caches the raw JSON in PlayerPrefs, but geo_done is set either way once
        /// parsing gets this far.
        /// </summary>
        private void processGeoJSON(string json) {            
            Dictionary<string, object> j = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);

            if ((string)j["status"]=="success") {
                countryCode = (string)j["countryCode"];
                ip_address = (string)j["query"];
                timezone = (string)j["timezone"];
                region = (string)j["region"];
                regionName = (string)j["regionName"];
                country = (string)j["country"];
                city = (string)j["city"];
                geo_as = (string)j["as"];
                isp = (string)j["isp"];
                lon = Convert.ToDouble(j["lon"]);
                lat = Convert.ToDouble(j["lat"]);
                zip = (string)j["zip"];
                PlayerPrefs.SetString("ecganalytics_geo", json);
            }

            geo_done = true;
        }

        /// <summary>
        /// region picks the endpoint for both the Cognito credentials and the Firehose client, and
        /// credentials is passed as the Cognito identity pool argument. Each call starts another
        /// process loop.
        /// </summary>
        public void init(string credentials, string region, string firehose_name, string version_code) {
            Debug.Log("[TALDAVIO Analytics] init");

            app_id = Application.identifier;
            app_ver = Application.version;
            app_title = Application.productName;
            app_version_code = version_code;

            this.firehose_name = firehose_name;

            var credentialsPool = new CognitoAWSCredentials(credentials, RegionEndpoint.GetBySystemName(region));
            client = new AmazonKinesisFirehoseClient(credentialsPool, RegionEndpoint.GetBySystemName(region));

            //start timer
            StartCoroutine(process());
        }

        void sendData() {
            if (is_sending || req==null || client==null) {
                return;
            }

            req.DeliveryStreamName = firehose_name;

            // Every send rebuilds its batch from the main file, so the file, not req, decides
            // which events are pending.
            List<string> data = getQueueFromDisk(false);

            if (data.Count<=0) {
                return;
            }

            // A batch request takes at most max_batch_records; the rest wait for the next send.
            List<string> unsent = data.Skip(max_batch_records).ToList();
            // With 650 queued strings, data keeps the first 500 and unsent holds the last 150.
            data = data.Take(max_batch_records).ToList();

            is_sending = true;

            foreach(string s in data) {
                Debug.Log("[TALDAVIO Analytics] " + s);
                // Each record ends in a newline so that records delivered back to back stay one
                // JSON object per line.
                MemoryStream m = new MemoryStream(UTF8Encoding.UTF8.GetBytes(s + "\n"));
                req.Records.Add(new Record {
                    Data = m
                });
            }

            // The callback clears the request's records whether the call failed or succeeded, so
            // the next send starts from an empty list.
            client.PutRecordBatchAsync(req, delegate (AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse> responseObject) {
                is_sending = false;
                responseObject.Request.Records.Clear();
                if (responseObject.Exception == null) {
                    Debug.Log("aws success");
                    req = new PutRecordBatchRequest();
                    req.DeliveryStreamName = firehose_name;
                    // The records the service refused and those past the batch go ahead of the
                    // backup, which then overwrites the main queue and is emptied. This only runs
                    // on success, so after a failure the main file still holds the events and the
                    // next tick rebuilds the batch from disk.
                    List<string> kept = data.Where((s, i) => responseObject.Response.RequestResponses[i].ErrorCode != null).ToList();
                    kept.AddRange(unsent);
                    // Read now, the backup holds the events added during the send. For example, 2
                    // refused, 150 unsent and 5 backup events give 157 strings, written to the
                    // backup and then moved to the main file.
                    kept.AddRange(getQueueFromDisk(true));
                    saveQueueToDisk(kept, true);
                    promoteBackup();
                }
            });
        }

        System.Collections.IEnumerator process() {

            while (true) {
                yield return new WaitForSeconds(send_delay);

                if (!geo_done && geo_skip_wait_counter<3) {
                    geo_skip_wait_counter++; //wait until it wakes up
                    continue;
                }

                // Held events go straight to addRecordToRequest here, so after a timeout they are
                // written with whatever geo fields exist.
                foreach (Dictionary<string, object> r in waiting_on_geo_list) {
                    addRecordToRequest(r);
                }
                waiting_on_geo_list.Clear();
                if (req == null) {
                    continue;
                }

                sendData();
            }
        }

        /// <summary>
        /// Creates req even when the event is held back, because process only calls sendData once
        /// req exists.
        /// </summary>
        void add(Dictionary<string, object> data) {
            if (req == null) {
                req = new PutRecordBatchRequest();
            }

            if (!geo_done) {
                waiting_on_geo_list.Add(data);
                return;
            }

            req.DeliveryStreamName = firehose_name;
            addRecordToRequest(data);
        }

        void addRecordToRequest(Dictionary<string, object> data) {
            if (req == null) {
                req = new PutRecordBatchRequest();
            }

            // Changes the caller's dictionary in place, and every record gets the geo values that
            // are current when it is written.
            data["application_version_code"] = app_version_code;

            data["country_code"] = countryCode;
            data["ip_address"] = ip_address;
            data["timezone"] = timezone;
            data["region"] = region;
            data["regionname"] = regionName;
            data["country"] = country;
            data["city"] = city;
            data["geo_as"] = geo_as;
            data["isp"] = isp;
            data["lon"] = lon;
            data["lat"] = lat;
            data["zip"] = zip;

            string json = JsonConvert.SerializeObject(data);
            Debug.Log(json);

            // Each add reads and rewrites the whole queue file: the backup while a batch is in
            // flight, otherwise the main file.
            List<string> q = getQueueFromDisk(is_sending);
            q.Add(json);
            saveQueueToDisk(q, is_sending);

        }

        void saveQueueToDisk(List<string> q, bool useBackup) {

            string filename = useBackup ? backup_filename : main_filename;
            var path = Application.persistentDataPath + filename;

            // FileMode.Create truncates an existing file, so the full queue replaces what was on
            // disk.
            FileStream fStream = new FileStream(path, FileMode.Create);

            try {
                // UTF8Encoding(false) writes no byte order mark.
                StreamWriter w = new StreamWriter(fStream, new UTF8Encoding(false));
                w.Write(JsonConvert.SerializeObject(q));
                w.Flush();
            }
            catch (System.Exception) {
                Debug.LogError("error writing queue");
            }
            finally {
                fStream.Close();
            }
        }

        /// <summary>
        /// A missing file, or a read that throws, gives a new empty list.
        /// </summary>
        List<string> getQueueFromDisk(bool useBackup) {

            string filename = useBackup ? backup_filename : main_filename;
            var path = Application.persistentDataPath + filename;
            if (File.Exists(path)) {
                FileStream fStream = new FileStream(path, FileMode.Open);

                try {
                    StreamReader r = new StreamReader(fStream, Encoding.UTF8);
                    List<string> container = JsonConvert.DeserializeObject<List<string>>(r.ReadToEnd());

                    return container;

                }
                catch (Exception) {
                    Debug.LogError("can't read data");
                }
                finally {
                    if (fStream != null)
                        fStream.Close();
                }
            }

            return new List<string>();
        }

        /// <summary>
        /// Copies the backup queue over the main file and then empties the backup; sendData calls
        /// it after writing its merged list into the backup.
        /// </summary>
        public void promoteBackup() {
            List<string> backup_queue = getQueueFromDisk(true);
            saveQueueToDisk(backup_queue, false);
            List<string> new_backup = new List<string>();
            saveQueueToDisk(new_backup, true);
        }

        #region public functions
        public void sendPaymentEvent(string productName, string productId, int quantity, double price, string currency, string transactionId, string category, string eventName, float priceUSD, Dictionary<string, object>data, Dictionary<string, object>commonMetrics, Dictionary<string,object>commonData) {
            sendEvent(eventName, data, commonMetrics, commonData);
        }

        /// <summary>
        /// Later sources win when keys clash: commonData overrides the fixed application fields,
        /// data overrides commonData, and metrics override both. Null values are skipped so they
        /// never erase an earlier value. All three dictionaries must be non-null, and data gains
        /// client_id and session_id.
        /// </summary>
        public void sendEvent(string eventName, Dictionary<string, object>data, Dictionary<string,object>metrics, Dictionary<string,object>commonData) {

            Dictionary<string, object> aggregatedData = new Dictionary<string, object>();

            set_client_and_session_id(data);
            
            aggregatedData["event_type"] = eventName;
            // Timestamps are UTC with second precision.
            aggregatedData["event_timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            aggregatedData["session_start_timestamp"] = session_start_timestamp;
            aggregatedData["application_app_id"] = app_id;
            aggregatedData["application_title"] = app_title;
            aggregatedData["application_version_name"] = app_ver;

            foreach (string k in commonData.Keys) {
                if (commonData[k] == null) {
                    continue;
                }

                aggregatedData[k] = commonData[k];
            }

            foreach (string k in data.Keys) {
                if (data[k] == null) {
                    continue;
                }
                aggregatedData[k] = data[k];
            }

            foreach (string k in metrics.Keys) {
                if (metrics[k] == null) {
                    continue;
                }
                aggregatedData[k] = metrics[k];
            }

            add(aggregatedData);
        }
        #endregion

        /// <summary>
        /// session_id and its start time are made once for this object, on the first event.
        /// client_id lasts across runs in PlayerPrefs, and a new GUID is used only when none is
        /// stored.
        /// </summary>
        private void set_client_and_session_id(Dictionary<string, object>data) {
            if (session_id == null) {
                session_start_timestamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                session_id = Guid.NewGuid().ToString();
            }
            if (client_id == null) {
                client_id = PlayerPrefs.GetString("aws_client_id", Guid.NewGuid().ToString());
                PlayerPrefs.SetString("aws_client_id", client_id);
            }
            data["client_id"] = client_id;
            data["session_id"] = session_id;
        }

        /// <summary>
        /// Pause, quit and disable each try a flush. sendData returns at once if a send is running,
        /// no event has created req, or init has not built the client.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus) {
            sendData();
        }

        private void OnApplicationQuit() {
            sendData();
        }

        private void OnDisable() {
            sendData();
        }

    }
}
