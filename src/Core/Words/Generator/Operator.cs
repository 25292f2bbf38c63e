/*
 * Declares two combining modes, All and Any, with implicit values 0 and 1.
 */
namespace Core.Words.Generator
{
    public enum Operator
    {
        All,
        Any
    }
}
