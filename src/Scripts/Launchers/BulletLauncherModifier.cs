/*
 * Base class for launcher modifiers; each hook is a no-op or returns its input unchanged, so
 * subclasses override only what they need. On each shot the controller calls the cost and cooldown
 * hooks first, then GenerateBullets, then ModifyBullets.
 */
using Sollevik.Utility.Curves;
using System.Collections.Generic;
using UnityEngine;

public class BulletLauncherModifier : MonoBehaviour
{
    public virtual float ModifyManacost(BulletLauncherController bulletLauncherController, float currentManaCost)
    {
        return currentManaCost;
    }

    public virtual float ModifyCooldown(BulletLauncherController bulletLauncherController, float currentCooldown)
    {
        return currentCooldown;
    }

    public virtual void ModifyBullets(List<BulletScript> launchedBullets)
    {

    }

    public virtual void GenerateBullets(List<BulletScript> launchedBullets, BulletLauncherController bulletLauncherController)
    {

    }
}
