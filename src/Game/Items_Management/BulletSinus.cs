/*
 * Adds a vertical wave to a bullet's path by writing its additionalmovement every fixed step. The
 * bullet's reset event restores the starting amplitude and frequency and restarts the clock.
 */
using UnityEngine;

[RequireComponent(typeof(BulletScript))]
public class BulletSinus : MonoBehaviour
{
    [SerializeField]
    private float InitialAmplitude;
    [SerializeField]
    private float InitialFrequency;
    public float Amplitude;
    public float Frequency;

    private float timeElapsed;

    private BulletScript bullet;

    private void Awake()
    {
        bullet = GetComponent<BulletScript>();
        if (bullet)
        {
            bullet.OnBulletReset += Bullet_OnBulletReset;
        }
    }

    private void Bullet_OnBulletReset()
    {
        Amplitude = InitialAmplitude;
        Frequency = InitialFrequency;
        timeElapsed = 0f;
    }

    private void FixedUpdate()
    {
        if (bullet)
        {
            timeElapsed += Time.fixedDeltaTime;
            // This value is a per-step displacement, not a position, so the bullet's height
            // follows its running sum; with Frequency 2π, one cycle takes one second.
            float newAmplitude = Amplitude * Mathf.Sin(Frequency * timeElapsed);
            // Uses the world y axis whatever way the bullet faces, and overwrites any other
            // additionalmovement.
            bullet.additionalmovement = new Vector3(0, newAmplitude, 0);
        }
    }

    private void OnDestroy()
    {
        if (bullet)
        {
            // Unsubscribing keeps the bullet's event from calling a destroyed component.
            bullet.OnBulletReset -= Bullet_OnBulletReset;
        }
    }
}
