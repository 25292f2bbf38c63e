/// <summary>
/// Declares one method that implementers use to clear their cached state.
/// </summary>
public interface ICacheable
{
    void ResetCache();
}
