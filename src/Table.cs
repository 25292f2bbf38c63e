/*
 * Groups a table's left, right and chef points of interest for other code to read.
 */
using UnityEngine;

public class Table : MonoBehaviour
{
    public PointOfInterest left;
    public PointOfInterest right;
    public PointOfInterest chef;
}
