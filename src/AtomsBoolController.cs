/*
 * Combines a list of Unity Atoms BoolVariables into one bool: And needs every link true, Or needs
 * any. Each link can invert its variable. Each linked variable's BoolEvent is registered to
 * OnLinkValueChanged. Variable changes, link edits, combiner changes and enabling or disabling all
 * lead back to CheckValue. Serialized links are registered in TryAwake and unregistered in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityAtoms.BaseAtoms;

public class AtomsBoolController : AbstractBoolController
{
    [SerializeField] private BoolController.Combiner _combiner;
    public BoolController.Combiner combiner
    {
        get => _combiner;
        set
        {
            _combiner = value;
            CheckValue();
        }
    }

    [Serializable]
    public class AtomsBoolControllerLink
    {
        public BoolVariable reference;
        public bool invert;
    }
    [SerializeField] private List<AtomsBoolControllerLink> _links = new List<AtomsBoolControllerLink>();

    public void AddLink(BoolVariable reference, bool invert = false)
    {
        if (reference == null)
            return;

        // Links are unique per variable. Adding a variable that is already linked only updates its
        // invert flag and does not register a second listener.
        int index = _links.FindIndex(link => link.reference == reference);
        if (index != -1)
        {
            _links[index].invert = invert;
        }
        else
        {
            _links.Add(new() { reference = reference, invert = invert});
            reference.GetEvent<BoolEvent>().Register(OnLinkValueChanged);
        }
        CheckValue();
    }

    public void RemoveLink(BoolVariable reference)
    {
        _links.RemoveAll(link => link.reference == reference);
        reference.GetEvent<BoolEvent>().Unregister(OnLinkValueChanged);

        CheckValue();
    }

    public void SetLink(BoolVariable reference, bool invert = false)
    {
        foreach (var link in _links)
        {
            // Null entries never got a listener in TryAwake, so they are skipped here.
            if (link.reference)
                link.reference.GetEvent<BoolEvent>().Unregister(OnLinkValueChanged);
        }

        _links.Clear();

        AddLink(reference, invert);
    }

    #region Mono

    public override void TryAwake()
    {
        foreach (var link in _links)
        {
            if (link.reference)
                link.reference.GetEvent<BoolEvent>().Register(OnLinkValueChanged);
        }
        base.TryAwake();
    }

    private void OnDestroy()
    {
        foreach (var link in _links)
        {
            if (link.reference)
                link.reference.GetEvent<BoolEvent>().Unregister(OnLinkValueChanged);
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

    #endregion

    private void OnLinkValueChanged(bool v)
    {
        CheckValue();
    }

    /// <summary>
    /// Each link contributes invert != Value, which acts as XOR: invert true flips the variable.
    /// For example, with And, A.Value true (invert false) and B.Value false (invert true) gives
    /// true and true, so the result is true. Null references are skipped, so an empty list yields
    /// true for And and false for Or. A combiner outside the two cases returns true.
    /// </summary>
    public override bool CalculateInternalValue()
    {
        bool result = true;
        switch (_combiner)
        {
            case BoolController.Combiner.And:
                result = true;
                foreach (var link in _links)
                {
                    if(link.reference)
                        result &= link.invert != link.reference.Value;
                }
                break;
            case BoolController.Combiner.Or:
                result = false;
                foreach (var link in _links)
                {
                    if(link.reference)
                        result |= link.invert != link.reference.Value;
                }
                break;
            default:
                break;
        }
        return result;
    }
}
