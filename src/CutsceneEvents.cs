using RS.Util;

/// <summary>
/// Raised by CutsceneHUD: the continue key and the typed skip word
/// </summary>
public struct CutsceneContinueEvent : IEvent
{
}

public struct CutsceneSkipEvent : IEvent
{
}
