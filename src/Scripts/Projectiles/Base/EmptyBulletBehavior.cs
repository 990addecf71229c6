/*
 * A behavior whose two hooks do nothing; the static Instance lets callers share one object instead
 * of allocating new ones.
 */
using UnityEngine;

public class EmptyBulletBehavior : IBulletBehavior
{
    public static EmptyBulletBehavior Instance = new EmptyBulletBehavior();

    public void ProcessBehavior(BulletScript bullet)
    {

    }

    public void OnBulletDisableBehavior(BulletScript bullet)
    {

    }
}
