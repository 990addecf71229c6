/*
 * Drives a hold-to-charge ability on fixed steps. While casting, the elapsed time grows by
 * fixedDeltaTime and is handed to CastEffect by reference. When casting stops, FinishCasting gets
 * the total and the timer resets. Casting comes from the input action under user control,
 * otherwise from the activate and deactivate calls.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class BasicAbility_ChargeCast : MonoBehaviour, IOwnable, IUserControllable, IBasicAbilityController
{
    private BasicAbility ability;

    private float currentCastTime;

    private bool isCasting;

    public GameobjectData Owner { get; set; }
    public bool UserControlled { get; set; }
    public string ActivationButton { get; set; }
    public PlayerInput InputSystem { get; set; }

    private void Awake()
    {
        ability = GetComponent<BasicAbility>();
    }

    void FixedUpdate()
    {
        if (UserControlled)
        {
            // Input overwrites isCasting each step, so under user control the activate and
            // deactivate calls have no lasting effect.
            isCasting = InputSystem.actions[ActivationButton].IsPressed();
        }

        if (isCasting)
        {
            currentCastTime += Time.fixedDeltaTime;

            ability.CastEffect(ref currentCastTime);
        }
        else
        {
            if (currentCastTime > 0.01)
            {
                ability.FinishCasting(ref currentCastTime);

                currentCastTime = 0;
            }
        }
    }

    public void _ActivateAbility()
    {
        isCasting = true;
    }

    public void _DeactivateAbility()
    {
        isCasting = false;
    }

    public bool _CanCast()
    {
        return true;
    }
}
