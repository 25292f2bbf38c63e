using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ring split into segmentCount equal arcs that fill one after another as progress goes from 0
/// to 1. Zero segments shows no ring.
/// </summary>
public class CircularProgressBarUI : MonoBehaviour
{
    [SerializeField] private RadialWipeUI segmentTemplate;
    [SerializeField] private float gapAngle = 6f;
    [SerializeField] private int _segmentCount = 1;
    [Range(0, 1)]
    [SerializeField] private float _progress;
    [SerializeField] private Color _fillColor = Color.white;

    private readonly List<RadialWipeUI> _segments = new List<RadialWipeUI>();

    public int segmentCount
    {
        get => _segmentCount;
        set
        {
            _segmentCount = value;
            RefreshUI();
        }
    }

    public float progress
    {
        get => _progress;
        set
        {
            _progress = value;
            RefreshUI();
        }
    }

    public Color fillColor
    {
        get => _fillColor;
        set
        {
            _fillColor = value;
            RefreshUI();
        }
    }

    private void RefreshUI()
    {
        segmentTemplate.gameObject.SetActive(false);
        // Segments are made once and reused; extra ones are hidden.
        while (_segments.Count < _segmentCount)
        {
            _segments.Add(Instantiate(segmentTemplate, segmentTemplate.transform.parent));
        }

        float span = _segmentCount > 0 ? 360f / _segmentCount : 0f;
        // A single segment is a whole ring, so it gets no gap.
        float gap = _segmentCount > 1 ? gapAngle / 2 : 0f;
        for (int i = 0; i < _segments.Count; i++)
        {
            var segment = _segments[i];
            segment.gameObject.SetActive(i < _segmentCount);
            if (i >= _segmentCount) continue;
            segment.startAngle = i * span + gap;
            segment.endAngle = (i + 1) * span - gap;
            // With 4 segments a progress of 0.6 fills two segments and 40% of the third.
            segment.progress = Mathf.Clamp01(_progress * _segmentCount - i);
            segment.GetComponent<Image>().color = _fillColor;
        }
    }
}
