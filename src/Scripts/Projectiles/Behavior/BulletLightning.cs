/*
 * Makes a bullet wobble: each FixedUpdate it sets additionalmovement to a random offset along the
 * local up axis, between -Jitter and Jitter. When the bullet resets, Jitter returns to
 * InitialJitter.
 */
using UnityEngine;

[RequireComponent(typeof(BulletScript))]
public class BulletLightning : MonoBehaviour
{
    BulletScript bullet;

    [SerializeField]
    float InitialJitter;

    public float Jitter=1;

    void Awake()
    {
        bullet = GetComponent<BulletScript>();
        if (bullet)
        {
            bullet.OnBulletReset += Bullet_OnBulletReset;
        }
    }

    private void Bullet_OnBulletReset()
    {
        Jitter = InitialJitter;
    }

    void FixedUpdate()
    {
        bullet.additionalmovement = transform.up * Random.Range(-Jitter, Jitter);
    }

    private void OnDestroy()
    {
        if (bullet)
        {
            bullet.OnBulletReset -= Bullet_OnBulletReset;
        }
    }
}
