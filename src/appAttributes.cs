/// <summary>
/// App attributes sent with a Remote Config fetch; the game targets none.
/// </summary>
public struct appAttributes
{
}
