// Stand-in for the AWS SDK for Unity's Kinesis Firehose client (Amazon.KinesisFirehose; not on this
// machine): nothing reaches AWS. PutRecordBatchAsync delivers the batch's records, concatenated as
// the delivery stream stores them, to a new file in firehose/<stream name>/ under
// Application.persistentDataPath, and reports success through the callback in a later frame, with
// one response entry per record. Offline (Application.internetReachability NotReachable), or with
// more than 500 records, the callback reports an exception, as the service refuses such a call.
// Records past the host-set Throughput are refused one by one, as when a stream is over its limit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.KinesisFirehose
{
    public class AmazonKinesisFirehoseClient
    {
        const int MaxRecordsPerCall = 500;

        static AmazonKinesisFirehoseClient()
        {
            EngineHost.Resetting += () => Throughput = int.MaxValue;
        }

        /// <summary>For tests: the records a call may deliver; the stream refuses the rest.</summary>
        public static int Throughput { get; set; } = int.MaxValue;

        public AmazonKinesisFirehoseClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback)
        {
            byte[] data = request.Records.Take(Throughput).SelectMany(r => r.Data.ToArray()).ToArray();
            PutRecordBatchResponse response = new PutRecordBatchResponse();
            for (int i = 0; i < request.Records.Count; i++)
                response.RequestResponses.Add(new PutRecordBatchResponseEntry { ErrorCode = i < Throughput ? null : "ServiceUnavailableException" });
            bool refused = request.Records.Count > MaxRecordsPerCall;
            bool offline = Application.internetReachability == NetworkReachability.NotReachable;
            string folder = Path.Combine(Application.persistentDataPath, "firehose", request.DeliveryStreamName ?? "");
            UnityInitializer.Post(() =>
            {
                if (offline)
                {
                    callback?.Invoke(new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, null, new Exception("Network unreachable"), null));
                    return;
                }
                if (refused)
                {
                    callback?.Invoke(new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, null, new Exception("InvalidArgumentException: at most " + MaxRecordsPerCall + " records a call"), null));
                    return;
                }
                Directory.CreateDirectory(folder);
                int n = Directory.GetFiles(folder).Length + 1;
                File.WriteAllBytes(Path.Combine(folder, "batch-" + n.ToString("D4") + ".txt"), data);
                callback?.Invoke(new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, response, null, null));
            });
        }
    }
}

namespace Amazon.KinesisFirehose.Model
{
    public class Record
    {
        public MemoryStream Data { get; set; }
    }

    public class PutRecordBatchRequest
    {
        public string DeliveryStreamName { get; set; }
        public List<Record> Records { get; set; } = new List<Record>();
    }

    public class PutRecordBatchResponse
    {
        public List<PutRecordBatchResponseEntry> RequestResponses { get; set; } = new List<PutRecordBatchResponseEntry>();
    }

    /// <summary>A record's outcome: ErrorCode is null when the stream took it.</summary>
    public class PutRecordBatchResponseEntry
    {
        public string ErrorCode { get; set; }
    }
}
