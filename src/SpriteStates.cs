/// <summary>
/// State numbers of two-sprite SpriteStates, usable as a SpriteState's int State.
/// </summary>
public static class SpriteStates
{
    public static class State
    {
        public const int Normal = 0;
        public const int Selected = 1;
    }
}
