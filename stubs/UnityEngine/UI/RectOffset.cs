// Stand-in for UnityEngine.RectOffset: layout padding on four sides.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RectOffset also has right and bottom accessors.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;
        public RectOffset() { }
        public int left { get => m_Left; set => m_Left = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}
