/*
 * Interpolates local scale between StartScale and EndScale by a 0–1 Value that moves by GrowSpeed
 * each physics tick while Active. With Pulse set, reaching either end fires OnMax or OnMin and
 * reverses direction. Grow and Shrink set the sign of GrowSpeed and activate the effect.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScaleGrow : MonoBehaviour
{
    public Vector3 StartScale;
    public Vector3 EndScale;
    [Range(0, 1)]
    public float Value;
    public float GrowSpeed;
    public bool Pulse;
    public UnityEvent OnMin;
    public UnityEvent OnMax;
    public bool Active;
    // Start is called before the first frame update
    void Start()
    {

    }

    void OnDrawGizmosSelected()
    {
        Vector3 newScale = Vector3.LerpUnclamped(StartScale, EndScale, Value);
        transform.localScale = newScale;
    }

    void FixedUpdate()
    {
        if (!Active)
            return;
        // The scale uses Value from before this tick's change, so the shown scale lags one step
        // behind.
        Vector3 newScale = Vector3.LerpUnclamped(StartScale, EndScale, Value);
        transform.localScale = newScale;
        Value += GrowSpeed;
        // Clamping makes Value land exactly on 0 or 1, which the equality checks below rely on;
        // with GrowSpeed 0.3 it goes 0.3, 0.6, 0.9, then 1.
        Value = Mathf.Clamp(Value, 0, 1);
        if (Pulse)
        {
            if (Value == 1)
            {
                OnMax.Invoke();
                GrowSpeed *= -1;
            }
            if (Value == 0)
            {
                OnMin.Invoke();
                GrowSpeed *= -1;
            }
        }
    }

    public void Activate(bool state)
    {
        Active = state;
    }
    public void Grow()
    {
        GrowSpeed = Mathf.Abs(GrowSpeed);
        Active = true;
    }
    public void Shrink()
    {
        GrowSpeed = -Mathf.Abs(GrowSpeed);
        Active = true;
    }
}
