namespace Fare
{
    /// <summary>
    ///   Strategy for lookup of automata.</summary>
    public interface IAutomatonProvider
    {
        /// <summary>
        ///   Gets automaton by @ reference.</summary>
        Automaton GetAutomaton(string name);
    }
}
