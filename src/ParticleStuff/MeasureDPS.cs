/*
 * Sums the damage GameobjectData reports through OnDamaged and every 3 seconds of physics time
 * shows the average, then starts a new window; for example, 45 damage in 3 seconds shows DPS: 15.
 */
using TMPro;
using UnityEngine;

public class MeasureDPS : MonoBehaviour
{
    public TextMeshProUGUI DPSIndicator;

    public GameobjectData data;

    float totalDamage;

    float elapsedTime;

    // Start is called before the first frame update
    void Start()
    {
        data.OnDamaged += Data_OnDamaged;
    }

    private void Data_OnDamaged(DamageCalculationEventArgs damageArguments)
    {
        totalDamage += damageArguments.Damage;
    }

    void FixedUpdate()
    {
        elapsedTime += Time.fixedDeltaTime;


        if(elapsedTime >= 3)
        {
            float dps = totalDamage / elapsedTime;
            DPSIndicator.text = "DPS: " + dps.ToString(); ;

            elapsedTime = 0;
            totalDamage = 0;
        }

    }
}
