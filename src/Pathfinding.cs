using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over a grid of cells centred on this object. A cell is blocked when its centre lies in one
/// of the obstacle rectangles (world units).
/// </summary>
public class Pathfinding : SingletonSceneMB<Pathfinding>
{
    public Vector2 gridWorldSize = new Vector2(20, 12);
    public float cellSize = 0.5f;
    public List<Rect> obstacles = new();

    class Node : IHeapItem<Node>
    {
        public int x, y, g, h;
        public bool walkable;
        public Vector2 position;
        public Node parent;
        public int HeapIndex { get; set; }

        /// <summary>
        /// The node with the lower cost (then the lower estimate) compares higher, so it rises to
        /// the top of the heap.
        /// </summary>
        public int CompareTo(Node other)
        {
            int compare = (g + h).CompareTo(other.g + other.h);
            return -(compare != 0 ? compare : h.CompareTo(other.h));
        }
    }

    class Heap<T> where T : IHeapItem<T>
    {
        readonly List<T> _items = new();

        public int Count => _items.Count;

        public bool Contains(T item)
        {
            return item.HeapIndex < _items.Count && Equals(_items[item.HeapIndex], item);
        }

        public void Add(T item)
        {
            item.HeapIndex = _items.Count;
            _items.Add(item);
            SortUp(item);
        }

        public T RemoveFirst()
        {
            T first = _items[0];
            T last = _items[^1];
            _items.RemoveAt(_items.Count - 1);
            if (_items.Count > 0)
            {
                last.HeapIndex = 0;
                _items[0] = last;
                SortDown(last);
            }
            return first;
        }

        public void UpdateItem(T item)
        {
            SortUp(item);
        }

        void SortUp(T item)
        {
            while (item.HeapIndex > 0)
            {
                T parent = _items[(item.HeapIndex - 1) / 2];
                if (item.CompareTo(parent) <= 0) return;
                Swap(item, parent);
            }
        }

        void SortDown(T item)
        {
            while (true)
            {
                int left = item.HeapIndex * 2 + 1, right = left + 1;
                if (left >= _items.Count) return;
                int child = right < _items.Count && _items[right].CompareTo(_items[left]) > 0 ? right : left;
                if (item.CompareTo(_items[child]) >= 0) return;
                Swap(item, _items[child]);
            }
        }

        void Swap(T a, T b)
        {
            _items[a.HeapIndex] = b;
            _items[b.HeapIndex] = a;
            (a.HeapIndex, b.HeapIndex) = (b.HeapIndex, a.HeapIndex);
        }
    }

    Node[,] _grid;

    protected override void SingletonAwakened()
    {
        base.SingletonAwakened();
        int sizeX = Mathf.RoundToInt(gridWorldSize.x / cellSize), sizeY = Mathf.RoundToInt(gridWorldSize.y / cellSize);
        Vector2 bottomLeft = (Vector2)transform.position - gridWorldSize / 2;
        _grid = new Node[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                var position = bottomLeft + new Vector2(x + 0.5f, y + 0.5f) * cellSize;
                _grid[x, y] = new Node { x = x, y = y, position = position, walkable = !obstacles.Exists(rect => rect.Contains(position)) };
            }
        }
    }

    Node NodeFromWorld(Vector2 world)
    {
        var local = (world - (Vector2)transform.position + gridWorldSize / 2) / cellSize;
        return _grid[Mathf.Clamp((int)local.x, 0, _grid.GetLength(0) - 1), Mathf.Clamp((int)local.y, 0, _grid.GetLength(1) - 1)];
    }

    /// <summary>
    /// The corners of the shortest path from one world point to another, the last one in the
    /// target's cell. Empty when both are in the same cell, the target cell is blocked or no path
    /// exists, so the caller walks straight.
    /// </summary>
    public Vector2[] FindPath(Vector3 from, Vector3 to)
    {
        Node start = NodeFromWorld(from), target = NodeFromWorld(to);
        if (start == target || !target.walkable) return Array.Empty<Vector2>();

        foreach (var node in _grid) node.g = int.MaxValue;
        start.g = 0;
        var open = new Heap<Node>();
        var closed = new HashSet<Node>();
        open.Add(start);
        while (open.Count > 0)
        {
            var current = open.RemoveFirst();
            closed.Add(current);
            if (current == target) return Retrace(start, target);

            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    int x = current.x + dx, y = current.y + dy;
                    if ((dx == 0 && dy == 0) || x < 0 || y < 0 || x >= _grid.GetLength(0) || y >= _grid.GetLength(1)) continue;
                    var neighbour = _grid[x, y];
                    if (!neighbour.walkable || closed.Contains(neighbour)) continue;
                    int g = current.g + Distance(current, neighbour);
                    if (g >= neighbour.g) continue;
                    neighbour.g = g;
                    neighbour.h = Distance(neighbour, target);
                    neighbour.parent = current;
                    if (open.Contains(neighbour)) open.UpdateItem(neighbour);
                    else open.Add(neighbour);
                }
            }
        }
        return Array.Empty<Vector2>();
    }

    /// <summary>
    /// 10 per straight step and 14 per diagonal one.
    /// </summary>
    static int Distance(Node a, Node b)
    {
        int dx = Mathf.Abs(a.x - b.x), dy = Mathf.Abs(a.y - b.y);
        return 14 * Mathf.Min(dx, dy) + 10 * Mathf.Abs(dx - dy);
    }

    /// <summary>
    /// Keeps only the cells where the path turns, plus the last one.
    /// </summary>
    static Vector2[] Retrace(Node start, Node target)
    {
        var path = new List<Vector2>();
        (int, int) lastDirection = default;
        for (var node = target; node != start; node = node.parent)
        {
            var direction = (node.x - node.parent.x, node.y - node.parent.y);
            if (node == target || direction != lastDirection) path.Add(node.position);
            lastDirection = direction;
        }
        path.Reverse();
        return path.ToArray();
    }
}
