using System.Collections.Generic;
using System.Linq;
using XNode;

/// <summary>
/// A restaurant's recipes: item, combiner, minigame and dish nodes wired together. Its dishes are
/// its final nodes.
/// </summary>
public class RecipeSceneGraph : NodeGraph
{
    public IEnumerable<FinalNode> finalNodes => nodes.OfType<FinalNode>();
}
