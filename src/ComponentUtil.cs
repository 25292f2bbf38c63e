/*
 * Static helpers for Unity scenes. GetComponentList resizes a parent's children to a requested
 * count by cloning or destroying them. FindObjects resolves slash-separated name paths and ranks
 * the matches by closeness to a reference transform. GetRect and GetRectInternal compute
 * world-space bounds of UI or renderer hierarchies, and the screen helpers project points through
 * the main camera. None of the methods keeps state of its own; each works only on the Unity
 * objects passed in or on Camera.main.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class ComponentUtil
{
    /// <summary>
    /// The first child with a T becomes a deactivated template and is left out of the result, so
    /// the parent needs at least one such child or result[0] throws. Example: a template plus 4
    /// others with count 2 destroys the last 2; with count 6 the template is cloned twice.
    /// </summary>
    public static List<T> GetComponentList<T>(Transform parent, int count)
        where T : Component
    {
        List<T> result = new List<T>();
        
        foreach (Transform child in parent)
        {
            if (child.TryGetComponent(out T component))
            {
                result.Add(component);
            }
        }

        T pooledComponent = result[0];
        result.RemoveAt(0);
        pooledComponent.gameObject.SetActive(false);

        if (result.Count > count)
        {
            int toDestroyCount = result.Count - count;
            
            for (int i = 0; i < toDestroyCount; i++)
            {
                T comp = result[^1];
                if (Application.isPlaying)
                {
                    // Destroy is deferred to the end of the frame, so detaching first takes the
                    // object out of the parent's children at once.
                    comp.transform.SetParent(null);
                    Object.Destroy(comp.gameObject);
                }
                else
                {
                    // Object.Destroy cannot be used outside play mode, so the object is removed
                    // immediately instead.
                    Object.DestroyImmediate(comp.gameObject);
                }
                result.RemoveAt(result.Count - 1);
            }
        }

        if (result.Count < count)
        {
            int toCreateCount = count - result.Count;

            for (int i = 0; i < toCreateCount; i++)
            {
                T newComp = Object.Instantiate(pooledComponent, parent);
                // Clones made in the editor are hidden, not saved with the scene and not editable,
                // so refreshing the list leaves no stray objects in the scene file.
                if (!Application.isPlaying) newComp.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave | HideFlags.NotEditable;
                newComp.gameObject.SetActive(true);
                result.Add(newComp);
            }
        }

        // In play mode, clearing the flags makes every returned object visible in the Hierarchy,
        // including clones made earlier in the editor.
        if (Application.isPlaying)
        {
            foreach (var comp in result)
            {
                comp.gameObject.hideFlags = HideFlags.None;
            }
        }

        return result;
    }
    
    public static Transform FindObject(string namePath, Transform relativeTo = null)
    {
        return FindObject<Transform>(namePath, relativeTo);
    }
    
    public static T FindObject<T>(string namePath, Transform relativeTo = null)
        where T : Component
    {
        return FindObjects<T>(namePath, relativeTo).FirstOrDefault();
    }

    /// <summary>
    /// Path segments are matched from the component's own transform upward, so "A/B" finds objects
    /// named B whose parent is named A. Inactive objects are included. Matches are sorted by how
    /// many ancestors, counted from the scene root, the matched top transform shares with
    /// relativeTo's chain, then by fewer ancestors. The result is lazy, so the matching runs only
    /// when it is enumerated.
    /// </summary>
    public static IEnumerable<T> FindObjects<T>(string namePath, Transform relativeTo = null)
        where T : Component
    {
        if (string.IsNullOrEmpty(namePath)) return Enumerable.Empty<T>();

        IEnumerable<T> comps = Object.FindObjectsOfType<T>(true);

        var paths = namePath.Split('/').Reverse();

        List<Transform> ancestors = new List<Transform>();
        Transform t = relativeTo;
        while (t != null)
        {
            ancestors.Add(t);
            t = t.parent;
        }
            
        // Root first, so index i in both chains refers to the same depth.
        ancestors.Reverse();

        comps = comps
                .Select(comp =>
                {
                    t = comp.transform;
                    Transform matchTop = null;
                    foreach (string path in paths)
                    {
                        // A value of -1 marks a failed match, and the Where below drops it.
                        if (t == null) return (comp, count: -1, ancestorCount: -1);
                        if (t.name != path) return (comp, count: -1, ancestorCount: -1);
                        matchTop = t;
                        t = t.parent;
                    }
                    List<Transform> matchAncestors = new List<Transform>();
                    // matchTop is the topmost transform of the matched path, and its chain to the
                    // root is compared with relativeTo's chain.
                    t = matchTop;
                    while (t != null)
                    {
                        matchAncestors.Add(t);
                        t = t.parent;
                    }
                    matchAncestors.Reverse();
                    int ancestorsCount = matchAncestors.Count();
                    int count = 0;
                    for (int i = 0; i < Mathf.Min(ancestors.Count(), matchAncestors.Count()); i++)
                    {
                        // Equal transforms at one depth mean the parents above are equal too, so
                        // this counts the shared prefix from the root.
                        if (matchAncestors[i] == ancestors[i]) count++;
                    }
                    return (comp, count, ancestorCount: ancestorsCount);
                })
                .Where(tuple => tuple.ancestorCount >= 0)
                .OrderByDescending(tuple => tuple.count)
                .ThenBy(tuple => tuple.ancestorCount)
                .Select(tuple => tuple.comp);
        
        return comps;
    }

    public static Rect GetRect(this Transform trans, bool checkRecursive = false)
    {
        var minMax = GetRectInternal(trans, checkRecursive);
        Rect rect = new Rect();
        // Infinite corners mean no RectTransform or Renderer was found, and a zero Rect is
        // returned.
        if (!minMax.min.Equals(Vector2.positiveInfinity) && !minMax.max.Equals(Vector2.negativeInfinity))
        {
            rect.min = minMax.min;
            rect.max = minMax.max;
        }
        return rect;
    }

    public static (Vector2 min, Vector2 max) GetRectInternal(Transform trans, bool checkRecursive = false)
    {
        Vector2 min = Vector2.positiveInfinity, max = Vector2.negativeInfinity;
        
        var rend = trans.GetComponent<Renderer>();
        var rectTrans = trans.GetComponent<RectTransform>();
        if (rectTrans != null)
        {
            // These bounds cover the RectTransform and its children in its own space, so no
            // recursion is needed here; both corners are then moved into world space.
            var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(trans);
            min = trans.TransformPoint(bounds.min);
            max = trans.TransformPoint(bounds.max);
        }
        else
        {
            if (rend != null)
            {
                min = rend.bounds.min;
                max = rend.bounds.max;
            }

            if (checkRecursive)
            {
                foreach (Transform child in trans)
                {
                    if (child.gameObject.activeSelf)
                    {
                        var result = GetRectInternal(child, checkRecursive);
                        min = Vector2.Min(min, result.min);
                        max = Vector2.Max(max, result.max);
                    }
                }
            }
        }

        return (min, max);
    }

    public static Rect WorldRectToLocal(this Rect rect, RectTransform rectTransform)
    {
        return new ()
        {
            min = WorldPointToLocal(rect.min, rectTransform),
            max = WorldPointToLocal(rect.max, rectTransform),
        };
    }
    
    public static Vector3 WorldPointToLocal(Vector3 point, RectTransform rectTransform)
    {
        return rectTransform.worldToLocalMatrix.MultiplyPoint(point);
    }
    
    public static Vector3 ScreenToWorldPoint(Vector2 point)
    {
        // The z value of a screen point is its distance from the camera, so -z lands on the world
        // plane z = 0 when the camera sits on the negative z axis looking straight along +z.
        return Camera.main.ScreenToWorldPoint(new Vector3(point.x, point.y, -Camera.main.transform.position.z));
    }
    
    public static Vector3 ScreenToWorldVector(Vector2 point)
    {
        // Subtracting the projection of the screen origin turns a screen-space offset into a
        // world-space offset at that same depth.
        return Camera.main.ScreenToWorldPoint(new Vector3(point.x, point.y, -Camera.main.transform.position.z)) - 
               Camera.main.ScreenToWorldPoint(new Vector3(0, 0, -Camera.main.transform.position.z));
    }
}
