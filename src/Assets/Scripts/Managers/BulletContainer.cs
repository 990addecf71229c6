/*
 * Pools bullets of one type as a ScriptableObject. GenerateBullet reuses an inactive bullet from
 * the queue when one is there and creates a new one otherwise, then resets it from BulletPrefab.
 * New bullets are cloned from OriginalBulletPrefab, given this container as their owner and
 * parented under the pool manager's root. DebugMode, which is cleared outside the editor, makes
 * every call create a fresh bullet.
 */
using System.Collections.Generic;
using UnityEngine;

// A BulletContainer holds Bullets for one bulletTpye only.


[CreateAssetMenu(fileName = "BulletContainer", menuName = "BulletSystem/BulletContainer", order = 0)]
public class BulletContainer : ScriptableObject
{
    /// <summary>
    /// Hidden, and passed to ResetBulletParameters on every call. It is separate from
    /// OriginalBulletPrefab, which is used for instantiating.
    /// </summary>
    [HideInInspector]
    public BulletScript BulletPrefab;
    public BulletScript OriginalBulletPrefab;
    public int StackCount;
    public int LivingBullets;
    /// <summary>
    /// Unity does not serialize a Queue, so this starts empty each session.
    /// </summary>
    public Queue<BulletScript> InactiveBulletList = new Queue<BulletScript>();
    public bool DebugMode;

    private void Awake()
    {
        if (!Application.isEditor)
        {
            DebugMode = false;
        }

    }
    public BulletScript GenerateBullet()
    {
        BulletScript bulletScript;

        if (InactiveBulletList.Count < 1 || DebugMode)
        {
            bulletScript = CreateNewBullet();
        }
        else
        {
            bulletScript = InactiveBulletList.Dequeue();

            // A queued bullet may have been destroyed, so one more is tried before a new bullet is
            // created.
            if (bulletScript == null)
            {
                if (InactiveBulletList.Count != 0)
                {
                    bulletScript = InactiveBulletList.Dequeue();
                }

                if (bulletScript == null)
                {
                    bulletScript = CreateNewBullet();
                }
            }
        }
   

        bulletScript.ResetBulletParameters(BulletPrefab);
        // StackCount reflects the queue size after the take.
        StackCount = InactiveBulletList.Count;

        return bulletScript;
    }

    BulletScript CreateNewBullet()
    {
        BulletScript bulletScript = Instantiate(OriginalBulletPrefab.gameObject).GetComponent<BulletScript>();
        // The bullet is told which pool it belongs to.
        bulletScript.GetComponent<BulletScript>().Container = this;
        bulletScript.transform.parent = BulletPoolmanager.getSingleton.root.transform;
        return bulletScript;
    }
}
