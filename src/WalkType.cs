/// <summary>
/// Three walk styles, where Normal has value zero and is the default.
/// </summary>
public enum WalkType
{
    Normal,
    Moonwalk,
    Strafe
}
