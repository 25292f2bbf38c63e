public partial interface IAlwaysAwake
{
    /// <summary>
    /// Implementers must supply both methods, and the partial interface may gain members elsewhere.
    /// </summary>
    void Awake();
    void TryAwake();
}
