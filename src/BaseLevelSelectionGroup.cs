using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One page layout of the level book: its level slots in order.
/// </summary>
public class BaseLevelSelectionGroup : MonoBehaviour
{
    public List<LevelUI2> levelUIs = new List<LevelUI2>();
}
