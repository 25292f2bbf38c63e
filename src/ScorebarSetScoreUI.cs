/*
 * Drives a sibling ScorebarUI's progress as Value divided by the largest goal. It refreshes
 * whenever Value or Goals is set, on enable, and on inspector edits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ScorebarUI))]
public class ScorebarSetScoreUI : MonoBehaviour
{
    [SerializeField] private float _value;
    [SerializeField] private List<int> _goals;

    private ScorebarUI scorebar;

    public float Value
    {
        set
        {
            _value = value;
            RefreshUI();
        }
        get => _value;
    }

    public List<int> Goals
    {
        set
        {
            _goals = value;
            RefreshUI();
        }
        get => _goals;
    }

    public int MaxGoal => _goals.Max();

    private void Awake()
    {
        scorebar = GetComponent<ScorebarUI>();
    }

    private void OnEnable()
    {
        RefreshUI();
    }

    private void OnValidate()
    {
        // The reference is fetched again here because OnValidate can run in the editor before
        // Awake.
        scorebar = GetComponent<ScorebarUI>();
        RefreshUI();
    }

    public void RefreshUI()
    {
        // Example: Value 150 with goals 100, 200 and 300 gives 0.5. An empty goal list makes Max
        // throw.
        scorebar.Progress = _value / MaxGoal;
    }
}
