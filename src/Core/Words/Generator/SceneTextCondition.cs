/*
 * True when the active scene's name equals the name of the referenced scene.
 */
using Eflatun.SceneReference;
using UnityEngine.SceneManagement;

namespace Core.Words.Generator
{
    public class SceneTextCondition : ITextCondition
    {
        public SceneReference isScene;

        public bool Evaluate()
        {
            return SceneManager.GetActiveScene().name == isScene.Name;
        }
    }
}
