/// <summary>
/// Declares one parameterless method that returns a bool result.
/// </summary>
public interface ITest
{
    bool TestBool();
}
