/// <summary>
/// Static bot credentials; InitiateClient reads botToken for the chat connection.
/// </summary>
public class TwitchSecret
{
    public static string botToken;
    public static string botRefreshToken;
    public static string botClientId;
}
