/*
 * Turns 3D and 2D collision and trigger contacts into UnityEvents, optionally filtered to listed
 * transforms or tags. Each contact is reduced to its rigidbody's transform, or the collider's own,
 * recorded in allColliders on enter and removed on exit. Enter, exit and stay events fire only for
 * transforms that pass IsValid. After each enter and exit, CheckEmpty counts recorded transforms
 * that pass the filter. It fires OnExistEvent or OnEmptyEvent when that count moves between zero
 * and non-zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ColliderEvent : MonoBehaviour
{
  public enum FilterType
  {
    NoFilter,
    Object,
    Tag
  }


  public List<Transform> filters = new List<Transform>();
  public bool checkAncestors;

  public List<string> tags = new List<string>();


  public FilterType type;

  public UnityEvent<Transform> OnEnterEvent = new UnityEvent<Transform>();

  public UnityEvent<Transform> OnExitEvent = new UnityEvent<Transform>();

  public UnityEvent<Transform> OnStayEvent = new UnityEvent<Transform>();

  public UnityEvent OnExistEvent = new UnityEvent();
  public UnityEvent OnEmptyEvent = new UnityEvent();
  List<Transform> allColliders = new List<Transform>();
  public bool isEmpty { get; private set; } = true;

  private void OnEnable()
  {
    CheckEmpty(true);
  }

  #region Collision
  private void OnCollisionEnter(Collision collision)
  {
    // Entries are keyed by the rigidbody's transform (the collider's without one), so all colliders
    // of one body map to the same entry.
    Enter(collision.transform);
  }

  private void OnCollisionExit(Collision collision)
  {
    Exit(collision.transform);
  }

  private void OnCollisionStay(Collision collision)
  {
    Stay(collision.transform);
  }

  private void OnTriggerEnter(Collider collider)
  {
    Enter(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }

  private void OnTriggerExit(Collider collider)
  {
    Exit(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }

  private void OnTriggerStay(Collider collider)
  {
    Stay(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }


  private void OnCollisionEnter2D(Collision2D collision)
  {
    Enter(collision.transform);
  }

  private void OnCollisionExit2D(Collision2D collision)
  {
    Exit(collision.transform);
  }

  private void OnCollisionStay2D(Collision2D collision)
  {
    Stay(collision.transform);
  }

  private void OnTriggerEnter2D(Collider2D collider)
  {
    Enter(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }

  private void OnTriggerExit2D(Collider2D collider)
  {
    Exit(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }

  private void OnTriggerStay2D(Collider2D collider)
  {
    Stay(collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform);
  }
  #endregion

  private void Enter(Transform tr)
  {
    // The list holds a body once per collider inside, and the enter event fires for every collider
    // that enters.
    allColliders.Add(tr);
    Run(tr, OnEnterEvent);
    CheckEmpty();
  }

  private void Exit(Transform tr)
  {
    // List.Remove drops one occurrence, so a body with two colliders inside stays counted until
    // both have left.
    allColliders.Remove(tr);
    Run(tr, OnExitEvent);
    CheckEmpty();
  }

  private void Stay(Transform tr)
  {
    Run(tr, OnStayEvent);
  }

  private void Run(Transform tr, UnityEvent<Transform> ev)
  {
    if (IsValid(tr))
      ev.Invoke(tr);
  }

  /// <summary>
  /// With checkAncestors the check climbs the parent chain until it finds a match or reaches the
  /// root, whose parent is null and fails. For example, with Player in filters and a contact on
  /// Player/Body, Body fails but its parent Player matches, so the contact is valid.
  /// </summary>
  private bool IsValid(Transform tr)
  {
    if (tr == null)
      return false;

    switch (type)
    {
      case FilterType.NoFilter:
        return true;
      case FilterType.Object:
        if (filters.Contains(tr))
          return true;
        return checkAncestors && IsValid(tr.parent);
      case FilterType.Tag:
        if (tags.Contains(tr.tag))
          return true;
        return checkAncestors && IsValid(tr.parent);
      default:
        return false;
    }
  }

  /// <summary>
  /// The filter is re-applied to every entry on each call, so edits to filters or tags take effect
  /// at the next enter or exit. forceEvent, passed from OnEnable, fires the event for the current
  /// state even when it has not changed.
  /// </summary>
  void CheckEmpty(bool forceEvent = false)
  {
    bool empty = allColliders.Count(IsValid) == 0;
    if (isEmpty != empty | forceEvent)
    {
      isEmpty = empty;
      if (isEmpty)
        OnEmptyEvent.Invoke();
      else
        OnExistEvent.Invoke();
    }
  }
}
