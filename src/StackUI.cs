/*
 * Shows a number and draws that many evenly spaced line segments, each segment taking 1/maxValue
 * of a 0 to 1 line.
 */
using System.Collections.Generic;
using geniikw.DataRenderer2D;
using TMPro;
using UnityEngine;

public class StackUI : MonoBehaviour
{
    public TMP_Text text;
    public Transform stackIndicator;
    public float gap = 0.1f;

    public void SetValue(int value, int maxValue) {
        text.text = value.ToString();
        UpdateStackBar(value, maxValue);
    }

    private void UpdateStackBar(int value, int maxValue) {
        // At least value UILine components must come back, because the loop indexes the list up to
        // value − 1.
        List<UILine> lines = ComponentUtil.GetComponentList<UILine>(stackIndicator, value);
        /* assume all lines are the same length between 0-1 */
        float halfGap = gap / 2 / maxValue;
        for (int i = 0; i < value; i++) {
            UILine line = lines[i];
            line.line.option.startRatio = ((float)i / maxValue) + halfGap;
            line.line.option.endRatio = ((float)(i + 1) / maxValue) - halfGap;
        }
    }
}
