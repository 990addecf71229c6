/*
 * Base for abilities whose hooks do nothing by default; controller components call them and
 * subclasses override only what they need.
 */
using UnityEngine;

public class BasicAbility : MonoBehaviour
{
    public virtual void ActivateAbility()
    {
    }

    public virtual void DeactivateAbility()
    {
    }

    /// <summary>
    /// Passed by ref so an override can reset the caller's running timer.
    /// </summary>
    public virtual void CastEffect(ref float casttime)
    {
    }

    public virtual void FinishCasting(ref float casttime)
    {
    }

    public virtual bool CanActivate()
    {
        return true;
    }

    public virtual bool CanDeactivate()
    {
        return true;
    }
}
