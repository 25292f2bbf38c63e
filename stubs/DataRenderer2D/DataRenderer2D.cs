// Stand-in for geniikw DataRenderer2D: UILine keeps its spline's drawn range (nothing is drawn).
using System;

namespace geniikw.DataRenderer2D
{
    [Serializable]
    public struct LineOption
    {
        public float startRatio, endRatio;
    }

    [Serializable]
    public struct Spline
    {
        public LineOption option;
    }

    public class UILine : UnityEngine.MonoBehaviour
    {
        public Spline line = new Spline { option = new LineOption { startRatio = 0, endRatio = 1 } };
    }
}
