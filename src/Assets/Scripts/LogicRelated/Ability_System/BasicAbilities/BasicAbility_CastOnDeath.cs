/*
 * Fires the sibling BasicAbility once when either the owner found above the parent or this
 * object's own GameobjectData raises OnKilled. Hooking up waits two seconds after each enable, and
 * wasCasted blocks any repeat until the next initialization.
 */
using UnityEngine;

public class BasicAbility_CastOnDeath : MonoBehaviour, IOwnable, IBasicAbilityController
{
    private BasicAbility ability;

    private bool wasCasted;

    private GameobjectData SelfOwner;

    public GameobjectData Owner { get; set; }

    void OnEnable()
    {
        // Setup is delayed by two seconds, so a kill before then is not heard.
        Invoke("Initialize", 2);
    }

    private void Initialize()
    {
        wasCasted = false;

        ability = GetComponent<BasicAbility>();

        if(transform.parent)
        {
            // The search starts at the parent, so this object's own GameobjectData is never taken
            // as Owner.
            Owner = transform.parent.GetComponentInParent<GameobjectData>();

            if(Owner)
            {
                Owner.OnKilled.RemoveListener(_ActivateAbility); // added by an earlier enable
                Owner.OnKilled.AddListener(_ActivateAbility);
            }
        }

        SelfOwner = GetComponent<GameobjectData>();

        SelfOwner.OnKilled.RemoveListener(_ActivateAbility);
        SelfOwner.OnKilled.AddListener(_ActivateAbility);
    }
    
    public bool _CanCast()
    {
        return !wasCasted;
    }

    public void _ActivateAbility()
    {
        if (wasCasted)
        {
            return;
        }

        wasCasted = true;

        ability.ActivateAbility();
    }

    public void _DeactivateAbility()
    {
    }
}
