/*
 * Makes a SpriteRenderer or UI Image blink by swapping between a flash material and the material
 * captured in Awake. Flash runs a coroutine of blinkCount on/off cycles spread over waitDuration,
 * holding while the game is paused. It ignores new requests while one is running. ManualTickFlash
 * maps a normalized time onto the same pattern for callers that drive it themselves. StopFlash,
 * also run on disable, cancels the blink and restores the original material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class SpriteBlinkBlink : MonoBehaviour
{
    [SerializeField] private Material flashMaterial;
    
    [SerializeField] private int blinkCount;
    [SerializeField] private float waitDuration;

    public SpriteRenderer spriteRenderer;
    public UnityEngine.UI.Image image;
    
    private Material _originalMat;
    private bool _isFlashing = false;
    private int _currentBlinkCount = 0;
    
    private void Awake()
    {
        if (spriteRenderer != null)
        {
            // When both targets are assigned, only the renderer's material is captured, and
            // restoring writes it to both.
            _originalMat = spriteRenderer.material;
        }
        else if (image != null)
        {
            _originalMat = image.material;
        }
    }

    public void ManualTickFlash(float t)
    {
        // Splits t into 2 * blinkCount halves, with even halves flashing. With blinkCount 3, t 0.1
        // gives 0 (flash), 0.2 gives 1 (original), and 0.35 gives 2 (flash).
        if (Mathf.FloorToInt((t * blinkCount * 2)) % 2 == 0)
        {
            ChangeToFlashMaterial();
        }
        else
        {
            ChangeToOriginalMaterial();
        }
    }

    public void Flash(float duration)
    {
        // Overwrites the serialized duration, so later parameterless calls use it too.
        waitDuration = duration;
        Flash();
    }

    public void StopFlash()
    {
        _isFlashing = false;
        _currentBlinkCount = 0;
        StopAllCoroutines();
        if (spriteRenderer)
        {
            spriteRenderer.material = _originalMat;
        }
        if (image)
        {
            image.material = _originalMat;
        }
    }

    public void Flash()
    {
        // Unity cannot start a coroutine on an inactive object, and a running blink is not
        // restarted.
        if (!isActiveAndEnabled || _isFlashing)
            return;
        StartCoroutine(FlashOnHit());
    }
    
    IEnumerator FlashOnHit()
    {
        _isFlashing = true;
        while (_currentBlinkCount < blinkCount)
        {
            yield return new WaitUntil(() => !SingletonSO<GlobalRef>.I.isPaused.Value);
            ChangeToFlashMaterial();
            // Each half lasts waitDuration * 0.5 / blinkCount. For example, 1 second and 2 blinks
            // give 0.25 s flashed and 0.25 s normal per blink; pauses only delay the swaps.
            yield return new WaitForSeconds(waitDuration * 0.5f / blinkCount);
            
            yield return new WaitUntil(() => !SingletonSO<GlobalRef>.I.isPaused.Value);
            ChangeToOriginalMaterial();
            _currentBlinkCount++;
            yield return new WaitForSeconds(waitDuration * 0.5f / blinkCount);
        }
        // Reset so the next Flash plays the full sequence; StopFlash does the same when
        // interrupted.
        _currentBlinkCount = 0;
        _isFlashing = false;
    }

    public void ChangeMaterial(Material mat)
    {
        if (spriteRenderer)
        {
            spriteRenderer.material = mat;
        }
        if (image)
        {
            image.material = mat;
        }
    }

    public void ChangeToOriginalMaterial()
    {
        ChangeMaterial(_originalMat);
    }
    
    public void ChangeToFlashMaterial()
    {
        ChangeMaterial(flashMaterial);
    }

    private void OnDisable()
    {
        StopFlash();
    }
}
