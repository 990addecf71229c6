/*
 * Spends mana to charge a list of ChargeableElement objects while a controller keeps casting. Each
 * CastEffect charges only the first unfinished element the owner can afford, by one fixed step,
 * and pays that element's cost for the step. FinishCasting aborts every element that has not
 * finished.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasicChargedPurchase : BasicAbility
{
    private GameobjectData gameobjectData;

    public UnityEvent OnStartCharging;
    public UnityEvent OnStopCharging;

    public GameObject ChargeAbleElementsRoot;

    public ChargeableElement[] ChargeAbleElements;

    public float ManaCostMultiplier = 1f;


    private void Start()
    {
        // Setup runs only under a ShipController.
        if (!gameObject.GetComponentInParent<ShipController>())
        {
            return;
        }

        gameobjectData = GetComponentInParent<GameobjectData>();

        OnStopCharging?.Invoke();

        if (ChargeAbleElementsRoot)
        {
            // Includes inactive children and replaces any list set in the inspector.
            ChargeAbleElements = ChargeAbleElementsRoot.GetComponentsInChildren<ChargeableElement>(true);
        }
    }

    public override void CastEffect(ref float casttime)
    {

        for (int i = 0; i < ChargeAbleElements.Length; i++)
        {
            var charge = ChargeAbleElements[i];

            if(charge.Finished)
            {
                continue;
            }

            // An element that costs too much is skipped, so a cheaper one further down may charge
            // instead.
            if (charge.ManaCost * ManaCostMultiplier > gameobjectData.Mana)
            {
                continue;
            }

            gameobjectData.Mana -= charge.ManaCost * ManaCostMultiplier;

            charge.AddCharge(Time.fixedDeltaTime);

            break;
        }

    }

    public override void FinishCasting(ref float casttime)
    {
        for (int i = 0; i < ChargeAbleElements.Length; i++)
        {
            var charge = ChargeAbleElements[i];

            if (charge.Finished)
            {
                continue;
            }

            charge.AbortCharge();
        }
    }
}
