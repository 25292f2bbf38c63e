/*
 * Plain-class implementation of ITest whose TestBool always returns true.
 */
using UnityEngine;

public class ImplementTest : ITest
{
    public bool TestBool()
    {
        return true;
    }
}
