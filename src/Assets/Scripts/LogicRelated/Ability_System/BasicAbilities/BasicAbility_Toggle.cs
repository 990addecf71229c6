/*
 * Switches the sibling BasicAbility on and off. Each press of the activation button flips
 * currentstate and calls the matching hook. _ActivateAbility and _DeactivateAbility set a given
 * state and skip the call if that state already holds.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class BasicAbility_Toggle : MonoBehaviour, IUserControllable, IBasicAbilityController
{
    private bool currentstate;

    private BasicAbility ability;

    public bool UserControlled { get; set; }
    public string ActivationButton { get; set; }
    public PlayerInput InputSystem { get; set; }

    private void Awake()
    {
        ability = GetComponent<BasicAbility>();
    }

    private void Update()
    {
        if (UserControlled)
        {
            // A press flips the same currentstate that the external calls use, so both paths stay
            // in step.
            if (InputSystem.actions[ActivationButton].WasPressedThisFrame())
            {
                if (!currentstate)
                {
                    currentstate = true;

                    ability.ActivateAbility();
                }
                else
                {
                    currentstate = false;

                    ability.DeactivateAbility();
                }
            }
        }
    }

    public void _ActivateAbility()
    {
        if (!currentstate)
        {
            currentstate = true;

            ability.ActivateAbility();
        }
    }

    public void _DeactivateAbility()
    {
        if (currentstate)
        {
            currentstate = false;

            ability.DeactivateAbility();
        }
    }

    /// <summary>
    /// Reports castable whatever the current state is.
    /// </summary>
    public bool _CanCast()
    {
        return true;
    }
}
