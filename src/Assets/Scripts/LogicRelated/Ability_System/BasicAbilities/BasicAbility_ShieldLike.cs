/*
 * Keeps the sibling BasicAbility active while a button is held, or through the external activate
 * and deactivate calls. currentstate stops either hook from being called twice in a row, and the
 * ability's CanActivate and CanDeactivate can veto a change.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class BasicAbility_ShieldLike : MonoBehaviour, IUserControllable
{
    private bool currentstate;

    private BasicAbility ability;
    
    public GameobjectData owner;

    public bool UserControlled { get; set; }
    public string ActivationButton { get; set; }
    public PlayerInput InputSystem { get; set; }

    private void Awake()
    {
        ability = GetComponent<BasicAbility>();
    }

    private void Update()
    {
        // Polled every frame, so under user control an external call is undone on the next frame
        // unless the button agrees with it.
        if (UserControlled)
        {
            if (InputSystem.actions[ActivationButton].IsPressed())
            {
                _ActivateAbility();
            }
            else
            {
                _DeactivateAbility();
            }
        }
    }

    public void _ActivateAbility()
    {
        if (ability.CanActivate() && !currentstate)
        {
            currentstate = true;

            ability.ActivateAbility();
        }
    }

    public void _DeactivateAbility()
    {
        if (ability.CanDeactivate() && currentstate)
        {
            currentstate = false;

            ability.DeactivateAbility();
        }
    }
}
