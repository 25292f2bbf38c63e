/*
 * Heap items compare through IComparable and expose a settable HeapIndex.
 */
using System;

public interface IHeapItem<T> : IComparable<T>
{
    public int HeapIndex
    {
        get;
        set;
    }
}
