using System.Collections.Generic;
using UnityAtoms.BaseAtoms;
using UnityEngine;

/// <summary>
/// A bar filled to Progress (0..1) with a marker at each goal, placed at goal / MaxGoal and lit
/// once the fill reaches it. With a score variable set (the HUD's sales), Progress follows
/// score / MaxGoal.
/// </summary>
public class ScorebarUI : MonoBehaviour
{
    public RectTransform fill;
    public List<UIState> goalMarkers = new();
    public IntVariable score;

    float _progress;

    public List<int> Goals { get; set; } = new();
    public int MaxGoal { get; set; }

    public float Progress
    {
        get => _progress;
        set
        {
            _progress = value;
            RefreshUI();
        }
    }

    private void OnEnable()
    {
        if (score) score.Changed.Register(RefreshUI);
    }

    private void OnDisable()
    {
        if (score) score.Changed.Unregister(RefreshUI);
    }

    public void RefreshUI()
    {
        if (score) _progress = MaxGoal > 0 ? (float)score.Value / MaxGoal : 0;
        fill.anchorMax = new Vector2(Mathf.Clamp01(_progress), fill.anchorMax.y);
        for (int i = 0; i < goalMarkers.Count; i++)
        {
            var marker = goalMarkers[i];
            marker.gameObject.SetActive(i < Goals.Count && MaxGoal > 0);
            if (!marker.gameObject.activeSelf) continue;
            float at = (float)Goals[i] / MaxGoal;
            var rect = (RectTransform)marker.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(at, rect.anchorMin.y);
            marker.State = _progress >= at ? 1 : 0;
        }
    }
}
