// Stand-in for UnityEngine.Networking.DownloadHandlerBuffer: keeps the received body in memory.
namespace UnityEngine.Networking
{
    public class DownloadHandlerBuffer : DownloadHandler { }
}
