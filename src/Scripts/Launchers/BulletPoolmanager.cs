/*
 * Provides the global bullet spawner as a lazily found singleton. The first access searches the
 * scene; if nothing is found, it instantiates the BulletManager resource and keeps it across scene
 * loads. GenerateBullet gets a bullet from the prefab's container, then sets its position and
 * rotation before activating it, so components enabled on activation see the final pose.
 */
using UnityEngine;

public class BulletPoolmanager : MonoBehaviour
{
    static BulletPoolmanager instance;

    public GameObject root;
    public GameObject expirationroot;

    public static BulletPoolmanager getSingleton
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<BulletPoolmanager>();

                if (instance == null)
                {
                    instance = Instantiate((GameObject)Resources.Load("BulletManager")).GetComponent<BulletPoolmanager>();
                    DontDestroyOnLoad(instance.gameObject);
                }
            }

            return instance;
        }
    }

    public BulletScript GenerateBullet(BulletScript BulletPrefab, Vector3 position, Quaternion rotation)
    {
        var container = BulletPrefab.Container;
        container.BulletPrefab = BulletPrefab;

        var bullet = container.GenerateBullet();

        bullet.transform.position = position;
        bullet.transform.rotation = rotation;

        bullet.gameObject.SetActive(true);
        return bullet;
    }

    public void KillAllBullets()
    {
        // FindObjectsOfType returns only active objects, so inactive bullets keep their lifetime.
        BulletScript[] allbullets = FindObjectsOfType<BulletScript>();

        for (int i = 0; i < allbullets.Length; i++)
        {
            allbullets[i].GetComponent<BulletScript>().currentLifetime = 0;
        }
    }
}
