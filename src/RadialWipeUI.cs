/*
 * Drives a filled Image as a radial wedge between two angles. It forces the Image into a
 * 360-degree radial fill starting from the right and rotates its own transform to the start angle
 * plus the offset. It then fills the fraction of the circle given by the swept angle times
 * progress. Every property setter stores its field and then reruns OnValidate, so inspector edits
 * and script assignments both reapply the whole setup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteAlways]
public class RadialWipeUI : MonoBehaviour
{
    [Range(-360, 360)]
    [SerializeField] private float _offsetAngle = 0f;
    [Range(-360, 360)]
    [SerializeField] private float _startAngle = 0f;
    [Range(-360, 360)]
    [SerializeField] private float _endAngle = 360f;
    [Range(0, 1)]
    [SerializeField] private float _progress = 0.5f;

    public float offsetAngle 
    {
        get
        {
            return _offsetAngle;
        }
        set
        {
            _offsetAngle = value;
            OnValidate();
        }
    }

    public float startAngle 
    {
        get
        {
            return _startAngle;
        }
        set
        {
            _startAngle = value;
            OnValidate();
        }
    }

    public float endAngle 
    {
        get
        {
            return _endAngle;
        }
        set
        {
            _endAngle = value;
            OnValidate();
        }
    }

    public float progress 
    {
        get
        {
            return _progress;
        }
        set
        {
            _progress = value;
            OnValidate();
        }
    }

    private void OnValidate()
    {
        var image = GetComponent<Image>();
        image.type = Image.Type.Filled;
        image.fillMethod = Image.FillMethod.Radial360;
        image.fillOrigin = (int)Image.Origin360.Right;
        transform.localEulerAngles = new Vector3(0, 0, startAngle + offsetAngle);
        // Signed fraction of a full turn. For example, start 0, end 360 and progress 0.5 give 0.5,
        // while start 90, end 0 and progress 1 give -0.25.
        float fillAmount = (endAngle - startAngle) / 360f * progress;
        // A negative sweep (end below start) fills clockwise, using the magnitude, so -0.25 shows
        // a quarter wedge going clockwise.
        image.fillClockwise = fillAmount < 0;
        image.fillAmount = Mathf.Abs(fillAmount);
    }
}
