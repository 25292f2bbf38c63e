// Stand-in for UnityEngine.Networking.UploadHandler: the body to send.
namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }
}
