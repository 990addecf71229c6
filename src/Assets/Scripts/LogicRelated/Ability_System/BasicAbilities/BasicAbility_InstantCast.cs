/*
 * Fires the sibling BasicAbility at most once per cooldown, paying mana from the owner when one is
 * set. Update counts the cooldown down with frame time and swaps the ready and cooldown indicator
 * objects. Under user control it fires on a press, or on every held frame when RapidFire is set.
 * _CanCast lets other code check mana and cooldown before calling _ActivateAbility.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class BasicAbility_InstantCast : MonoBehaviour, IOwnable, IUserControllable, IBasicAbilityController
{
    public GameObject CoolDownObject;
    public GameObject ReadyObject;

    /// <summary>
    /// Seconds between casts; currentTime is set to it on each successful cast.
    /// </summary>
    public float cooldown = 0.5f;

    public int ManaCost;

    public bool RapidFire;

    private float currentTime;

    private BasicAbility ability;

    public GameobjectData Owner { get; set; }
    public bool UserControlled { get; set; }
    public string ActivationButton { get; set; }
    public PlayerInput InputSystem { get; set; }

    private void Awake()
    {
        ability = GetComponent<BasicAbility>();
    }

    private void Update()
    {
        if (currentTime > 0)
        {
            currentTime -= Time.deltaTime;

            if (ReadyObject)
            {
                ReadyObject.SetActive(false);
            }

            if (CoolDownObject)
            {
                CoolDownObject.SetActive(true);
            }
        }
        else
        {
            if (ReadyObject)
            {
                ReadyObject.SetActive(true);
            }

            if (CoolDownObject)
            {
                CoolDownObject.SetActive(false);
            }

            // Input is read only once the cooldown has run out, so presses during cooldown are
            // ignored.
            if (UserControlled)
            {
                if (RapidFire)
                {
                    if (InputSystem.actions[ActivationButton].IsPressed())
                    {
                        _ActivateAbility();
                    }
                }
                else
                {
                    if (InputSystem.actions[ActivationButton].WasPressedThisFrame())
                    {
                        _ActivateAbility();
                    }
                }
            }
        }
    }
    

    public bool _CanCast()
    {
        // Without an Owner no mana is checked or spent.
        if(Owner && ManaCost > Owner.Mana)
        {
            return false;
        }

        if (currentTime > 0)
        {
            return false;
        }

        return true;
    }

    public void _ActivateAbility()
    {
        // A call during cooldown also shortens the remaining time by one frame's delta.
        if (currentTime > 0)
        {
            currentTime -= Time.deltaTime;

            return;
        }

        if (Owner)
        {
            if (Owner.Mana < ManaCost)
            {
                return;
            }

            Owner.Mana -= ManaCost;            
        }

        // Example: cooldown 0.5 and ManaCost 3 with 10 mana leaves 7 mana and blocks casts for the
        // next half second of frame time.
        currentTime = cooldown;

        ability.ActivateAbility();
    }

    public void _DeactivateAbility()
    {

    }
}
