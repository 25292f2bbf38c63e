/*
 * Combines the values of other bool controllers into one bool with And or Or, each link optionally
 * inverted, and refuses links that would make the graph cyclic. It subscribes to each linked
 * controller's onValueChanged, so a change in a linked controller re-runs CheckValue here.
 * Listeners are set up in TryAwake and removed in OnDestroy. OnValidate nulls cyclic references
 * set in the inspector, then refreshes the whole linked subtree through CompleteCheckValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Bool Controller which can refer to any other Bool Controller
/// <br/>
/// It should not refer directly if :
/// <br/>
/// - It is cyclically refers to itself
/// <br/>
/// - It is refers to any bool controller that refers to it
/// </summary>
public class BoolController : AbstractBoolController
{
    public enum Behaviour
    {
        Normal,
        Invert,
        AlwaysTrue,
        AlwaysFalse
    }

    public enum Combiner
    {
        And,
        Or
    }

    [Serializable]
    public class BoolControllerLink
    {
        public AbstractBoolController reference;
        public bool invert;
    }

    /// <summary>
    /// Copy of _links taken in OnLinksChanged, so listeners on the previous set can be removed
    /// before the current set is registered. The List constructor copies the list, not the link
    /// objects.
    /// </summary>
    [SerializeField, HideInInspector] private List<BoolControllerLink> _beforeLinks = new List<BoolControllerLink>();
    [SerializeField] private List<BoolControllerLink> _links = new List<BoolControllerLink>();

    [SerializeField] private Combiner _combiner;
    public Combiner combiner
    {
        get => _combiner;
        set
        {
            _combiner = value;
            CheckValue();
        }
    }

    #region Utilities

    private void OnLinksChanged()
    {
        UnregisterBeforeListeners();

        _beforeLinks = new List<BoolControllerLink>(_links);

        RegisterListeners();

        CheckValue();
    }

    public void AddLink(AbstractBoolController reference, bool invert = false)
    {
        if (reference == null)
            return;

        int index = _links.FindIndex(link => link.reference == reference);
        if (index != -1)
        {
            _links[index].invert = invert;
        } else
        {
            // Only new references are checked, since changing invert on an existing link cannot
            // add a cycle.
            if (!IsValidLink(reference))
            {
                Debug.LogWarning("Ey! The reference is cyclic!");
                return;
            }

            _links.Add(new() { reference = reference, invert = invert });
            reference.onValueChanged.AddListener(OnLinkValueChanged);
        }
        CheckValue();
    }

    public void RemoveLink(AbstractBoolController reference)
    {
        _links.RemoveAll(link => link.reference == reference);
        reference.onValueChanged.RemoveListener(OnLinkValueChanged);

        CheckValue();
    }

    public void SetLink(AbstractBoolController reference, bool invert = false)
    {
        foreach (var link in _links)
        {
            if (link.reference)
                link.reference.onValueChanged.RemoveListener(OnLinkValueChanged);
        }

        _links.Clear();

        AddLink(reference, invert);
    }

    #endregion

    #region Mono

    public override void TryAwake()
    {
        RegisterListeners();
        base.TryAwake();
    }

    private void OnDestroy()
    {
        UnregisterListeners();
    }

    /// <summary>
    /// Removing before adding keeps one listener per controller when this runs more than once. A
    /// UnityEvent would otherwise call OnLinkValueChanged once per AddListener.
    /// </summary>
    private void RegisterListeners()
    {
        foreach (var link in _links)
        {
            if (link.reference)
            {
                link.reference.onValueChanged.RemoveListener(OnLinkValueChanged);
                link.reference.onValueChanged.AddListener(OnLinkValueChanged);
            }
        }
    }

    private void UnregisterListeners()
    {
        foreach (var link in _links)
        {
            if (link.reference)
                link.reference.onValueChanged.RemoveListener(OnLinkValueChanged);
        }
    }

    private void UnregisterBeforeListeners()
    {
        foreach (var link in _beforeLinks)
        {
            if (link.reference)
                link.reference.onValueChanged.RemoveListener(OnLinkValueChanged);
        }
    }

    private void OnEnable()
    {
        CheckValue();
    }

    private void OnDisable()
    {
        CheckValue();
    }

    private void OnValidate()
    {
        // Cyclic entries are nulled rather than removed, so the list keeps its slots and
        // CalculateInternalValue skips them.
        var removeLinks = _links.FindAll(link => !IsValidLink(link.reference));
        foreach (var link in removeLinks)
        {
            link.reference = null;
        }

        if(removeLinks.Count > 0)
            Debug.LogWarning("Ey! Some references are cyclic! Auto remove yak :3");

        CompleteCheckValue();
    }

    #endregion

    private void OnLinkValueChanged(bool v)
    {
        CheckValue();
    }

    /// <summary>
    /// Depth-first walk from the candidate through the links of every BoolController it reaches.
    /// Reaching this controller means the link would close a loop. For example, if B already links
    /// to this and this tries to link B, the walk pops B, pushes this, pops it and returns false.
    /// Other AbstractBoolController types are treated as leaves, and a null candidate counts as
    /// valid.
    /// </summary>
    private bool IsValidLink(AbstractBoolController reference)
    {
        if (!reference)
            return true;

        var toVisit = new Stack<AbstractBoolController>();
        toVisit.Push(reference);

        while (toVisit.Count > 0)
        {
            var current = toVisit.Pop();
            if(current == this)
                return false;

            if(current is BoolController cController)
            {
                foreach (var link in cController._links)
                {
                    if(link.reference)
                        toVisit.Push(link.reference);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Refreshes linked controllers before this one, so this value is computed from children that
    /// were themselves just recomputed.
    /// </summary>
    public override void CompleteCheckValue()
    {
        foreach (var link in _links)
        {
            if (link.reference)
                link.reference.CompleteCheckValue();
        }
        CheckValue();
    }

    /// <summary>
    /// Each link contributes invert != value. And starts at true and Or at false, and null links
    /// are skipped, so an empty list gives true for And and false for Or.
    /// </summary>
    public override bool CalculateInternalValue()
    {
        bool result = true;
        switch (_combiner)
        {
            case Combiner.And:
                result = true;
                foreach (var link in _links)
                {
                    if (link.reference)
                        result &= link.invert != link.reference.value;
                }
                break;
            case Combiner.Or:
                result = false;
                foreach (var link in _links)
                {
                    if (link.reference)
                        result |= link.invert != link.reference.value;
                }
                break;
            default:
                break;
        }
        return result;
    }
}
