/*
 * Component implementation of ITest whose TestBool always returns true.
 */
using UnityEngine;

public class ImplementTestMB : MonoBehaviour, ITest
{
    public bool TestBool()
    {
        return true;
    }
}
