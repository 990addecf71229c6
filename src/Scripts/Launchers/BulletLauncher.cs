/*
 * Spawns one bullet through the pool manager and stamps it with power, owner, origin and the
 * owner's layer. When requiresowner is set, a missing Owner is looked up among the parents on each
 * launch, and the call returns null if none is found. The parameterless overload chooses the spawn
 * pose itself. The other overload takes power, position and rotation from the caller, as the
 * multi-projectile modifier does.
 */
using UnityEngine;

public class BulletLauncher : MonoBehaviour,IOwnable
{
    public BulletScript Bullet;
    public float power = 1;
    public BulletContainer BulletContainer;  
    public Transform maincamera;
    public Vector3 offset;
    public bool ForceZPosition=true;
    public bool requiresowner=true;

    /// <summary>
    /// Looked up once in Start; shots use it only when no camera is set.
    /// </summary>
    BulletLauncherProxy proxy;

    public GameobjectData Owner
    {
        get;
        set;
    }

    // Start is called before the first frame update
    void Start()
    {
        proxy = GetComponentInParent<BulletLauncherProxy>();
    }

    /// <summary>
    /// This also copies the container's original prefab into Bullet, so in the editor Bullet
    /// follows BulletContainer whenever the launcher is selected.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawLine(transform.position + offset, transform.position + offset + transform.right);
        if (BulletContainer) {
            Bullet = BulletContainer.OriginalBulletPrefab;
        }
    }

    public BulletScript _LaunchBullet()
    {
        if (requiresowner)
        {
            if (!Owner)
            {
                Owner = GetComponentInParent<GameobjectData>();
                if(!Owner)
                {
                    return null;
                }
            }
        }

        BulletScript bullet;
        // The pose is chosen in this order: the camera's rotation at the launcher's position, then
        // the proxy's pose, then the launcher's own pose. The offset is added in world space and
        // is never rotated.
        if (maincamera) {
            bullet = BulletPoolmanager.getSingleton.GenerateBullet(Bullet, transform.position + offset, maincamera.rotation);
        }else if (proxy) {
            bullet = BulletPoolmanager.getSingleton.GenerateBullet(Bullet, proxy.transform.position + offset, proxy.transform.rotation);
        } else {
            bullet = BulletPoolmanager.getSingleton.GenerateBullet(Bullet, transform.position + offset, transform.rotation);
        }
        // Flattens the spawn position onto z = 0.
        if (ForceZPosition) {
            var position = bullet.transform.position;
            bullet.transform.position = new Vector3(position.x, position.y, 0);
        }
        bullet.Power = power;
        bullet.Owner = Owner;
        bullet.Origin = Owner;

        if (Owner) // no owner required: the bullet keeps its own layer
            bullet.gameObject.layer = Owner.gameObject.layer;

        return bullet;
    }

    public BulletScript _LaunchBullet(float Power, Vector3 position, Quaternion rotation)
    {
        if (requiresowner)
        {
            if (!Owner)
            {
                Owner = GetComponentInParent<GameobjectData>();
                if (!Owner)
                {
                    return null;
                }
            }
        }

        BulletScript bullet;
       
        bullet = BulletPoolmanager.getSingleton.GenerateBullet(Bullet, position, rotation);
        if (ForceZPosition) 
        {
            var position2 = bullet.transform.position;
            bullet.transform.position = new Vector3(position2.x, position2.y, 0);
        }

        bullet.Power = Power;
        bullet.Owner = Owner;
        bullet.Origin = Owner;

        // This overload sets the layer through SetLayer, whereas the parameterless one assigns
        // gameObject.layer directly.
        if (Owner)
            bullet.SetLayer(Owner.gameObject.layer);

        return bullet;
    }
}
