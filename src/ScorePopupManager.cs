/// <summary>
/// Scene-scoped singleton component that declares no members beyond its base class.
/// </summary>
public class ScorePopupManager : SingletonSceneMB<ScorePopupManager>
{
}
