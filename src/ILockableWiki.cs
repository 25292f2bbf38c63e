/// <summary>
/// Requires implementers to expose a read-only string identifier named Guid.
/// </summary>
public interface ILockableWiki
{
    string Guid
    {
        get;
    }
}
