/// <summary>
/// Implementers write their state into SaveData and read it back from it.
/// </summary>
public interface ISaveObject
{
    void CaptureState(SaveData saveData);
    void RestoreState(SaveData saveData);
}
