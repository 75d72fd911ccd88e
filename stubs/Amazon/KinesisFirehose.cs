// Stand-in for the AWS SDK for Unity's Kinesis Firehose client (Amazon.KinesisFirehose; not on this
// machine): nothing reaches AWS. PutRecordBatchAsync delivers the batch's records, concatenated as
// the delivery stream stores them, to a new file in firehose/<stream name>/ under
// Application.persistentDataPath, and reports success through the callback in a later frame.
// Offline (Application.internetReachability NotReachable) the callback reports an exception.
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
        public AmazonKinesisFirehoseClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void PutRecordBatchAsync(PutRecordBatchRequest request, AmazonServiceCallback<PutRecordBatchRequest, PutRecordBatchResponse> callback)
        {
            byte[] data = request.Records.SelectMany(r => r.Data.ToArray()).ToArray();
            bool offline = Application.internetReachability == NetworkReachability.NotReachable;
            string folder = Path.Combine(Application.persistentDataPath, "firehose", request.DeliveryStreamName ?? "");
            UnityInitializer.Post(() =>
            {
                if (offline)
                {
                    callback?.Invoke(new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, null, new Exception("Network unreachable"), null));
                    return;
                }
                Directory.CreateDirectory(folder);
                int n = Directory.GetFiles(folder).Length + 1;
                File.WriteAllBytes(Path.Combine(folder, "batch-" + n.ToString("D4") + ".txt"), data);
                callback?.Invoke(new AmazonServiceResult<PutRecordBatchRequest, PutRecordBatchResponse>(request, new PutRecordBatchResponse(), null, null));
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
    }
}
