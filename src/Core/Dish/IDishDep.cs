using System.Collections.Generic;

namespace Core.Dish
{
    /// <summary>
    /// Interface for dish that have implicit dependency to each other.
    /// </summary>
    public interface IDishDep
    {
        /// <summary>
        /// Inform this dish that whole of dish possibility might be different.
        /// </summary>
        /// <param name="possibleItems">Super set of possible items</param>
        void UpdatePossibleItem(HashSet<FinalNode> possibleItems);
    }
}
