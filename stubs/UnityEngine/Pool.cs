// Stand-in for UnityEngine.Pool: ObjectPool<T> and CollectionPool, reusing released objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        readonly Stack<T> idle;
        readonly Func<T> create;
        readonly Action<T> onGet, onRelease, onDestroy;
        readonly bool collectionCheck;
        readonly int maxSize;

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null, bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
        {
            create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            onGet = actionOnGet; onRelease = actionOnRelease; onDestroy = actionOnDestroy;
            this.collectionCheck = collectionCheck;
            // No check on maxSize here: Unity's constructor throws an ArgumentException when
            // maxSize is zero or less, while here such a pool keeps nothing and destroys every
            // released item.
            this.maxSize = maxSize;
            idle = new Stack<T>(defaultCapacity);
        }

        public T Get()
        {
            T item;
            if (idle.Count == 0) item = create();
            else item = idle.Pop();
            onGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (collectionCheck && idle.Contains(element)) throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            onRelease?.Invoke(element);
            if (idle.Count < maxSize) idle.Push(element);
            else onDestroy?.Invoke(element);
        }
    }

    public static class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        static readonly ObjectPool<TCollection> pool = new ObjectPool<TCollection>(() => new TCollection(), null, c => c.Clear());
        public static TCollection Get() => pool.Get();
        public static void Release(TCollection toRelease) => pool.Release(toRelease);
    }
}
