/// <summary>
/// User attributes sent with a Remote Config fetch; the game targets none.
/// </summary>
public struct userAttributes
{
}
