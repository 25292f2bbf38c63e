// Stand-in for Eflatun.SceneReference: a serialized reference to a scene, by its name.
using System;
using UnityEngine;

namespace Eflatun.SceneReference
{
    [Serializable]
    public class SceneReference
    {
        [SerializeField] string sceneName;
        public SceneReference() { }
        public string Name => sceneName;
    }
}
