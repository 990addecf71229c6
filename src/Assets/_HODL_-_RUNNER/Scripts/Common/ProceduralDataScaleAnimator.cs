/*
 * Advances a value by fixed time multiplied by a speed drawn anew each step between SpeedMin and
 * SpeedMax, maps it through ValueCurve and pushes the result to every listed scaler via SetScale;
 * OnEnable restarts it at StartValue.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProceduralDataScaleAnimator : MonoBehaviour
{
    public float SpeedMin = 1;
    public float SpeedMax = 1;
    public List<ProceduralDataScaler> Scalers;
    public AnimationCurve ValueCurve;
    public float StartValue;
    float currentValue;
    private void OnEnable()
    {
        currentValue = StartValue;
    }
    private void FixedUpdate()
    {
        currentValue += Time.fixedDeltaTime * Random.Range(SpeedMin, SpeedMax);
        var val = ValueCurve.Evaluate(currentValue);
        for (int i = 0; i < Scalers.Count; i++) Scalers[i].SetScale(val);
    }
}
