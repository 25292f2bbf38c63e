/*
 * Three index handling modes, Failure, Clamp and Wrap, with values 0 to 2.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NodeCanvas.Tasks.Actions
{
    public enum IndexHandling
    {
        Failure,
        Clamp,
        Wrap,
    }
}
