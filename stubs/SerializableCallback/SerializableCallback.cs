// Stand-in for Siccity's SerializableCallback: the game only imports the namespace, so it holds just the callback type's name.
namespace Siccity.SerializableCallback
{
    [System.Serializable]
    public class SerializableCallback<TReturn> { }
}
