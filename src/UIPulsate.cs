using System;
using UnityEngine;

/// <summary>
/// While enabled, the object's scale swells and shrinks around the scale it had when enabled.
/// </summary>
public class UIPulsate : MonoBehaviour
{
    // Pulses per second and the largest part of the scale added.
    public float frequency = 1f;
    public float amplitude = 0.1f;

    private Vector3 baseScale;
    private float timer;

    void OnEnable()
    {
        baseScale = transform.localScale;
        timer = 0f;
    }

    void OnDisable()
    {
        transform.localScale = baseScale;
    }

    void Update()
    {
        timer += Time.deltaTime;
        float pulse = 1f + amplitude * (float)Math.Sin(timer * frequency * 2.0 * Math.PI);
        transform.localScale = baseScale * pulse;
    }
}
