// Stand-in for Unity's UnityEngine.Networking.DownloadHandler (the engine is not on this machine):
// holds the body of a finished web request.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
