/// <summary>
/// Holds one line of story text as given, and returns it unchanged from ToString.
/// </summary>
public class BaseStoryLine
{
    public string rawText;

    public static BaseStoryLine Parse(string rawText)
    {
        return new BaseStoryLine
        {
            rawText = rawText
        };
    }

    public override string ToString()
    {
        return rawText;
    }
}
