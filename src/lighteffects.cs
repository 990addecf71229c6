/*
 * Animates the Light's range in one of four modes. Start takes the authored range as the final
 * range and replaces it with initialRange. Activate then seeds the working range for the chosen
 * mode. FixedUpdate grows it to the final range, shrinks it to zero, pulses it between the final
 * range minus flickerrange and the final range, or snaps it to random values around the final
 * range every flickerspeed ticks. Grow and Shrink switch themselves off when they reach their end.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class lighteffects : MonoBehaviour
{
    public enum Effect
    {
        Grow,
        Shrink,
        Pulse,
        Flicker
    }
    public Effect effect;
    /// <summary>
    /// Start replaces this with the light's range as set in the editor, so the 50 only holds until
    /// then.
    /// </summary>
    float finalRange = 50;
    public float initialRange;
    public float growSpeed = 1;

    public float flickerrange = 10;
    public int flickerspeed = 10;

    public bool startactive;
    bool active;
    float actrange;
    bool grow;
    int flickertimer;
    // Start is called before the first frame update
    void Start()
    {
        // Start must run before Activate for Shrink to begin at the authored range, because before
        // that finalRange still holds 50.
        finalRange = gameObject.GetComponent<Light>().range;
        gameObject.GetComponent<Light>().range = initialRange;
        if (startactive)
            Activate();
    }

    public void Activate()
    {
        active = true;
        switch (effect)
        {
            case Effect.Grow:
                actrange = initialRange;
                break;
            case Effect.Shrink:
                actrange = finalRange;
                break;
            case Effect.Pulse:
                actrange = initialRange;
                break;
            case Effect.Flicker:
                break;
            default:
                break;
        }
    }
    void FixedUpdate()
    {
        if (active)
        {
            switch (effect)
            {
                case Effect.Grow:
                    actrange += growSpeed;
                    if (actrange >= finalRange)
                    {
                        actrange = finalRange;
                        active = false;
                    }
                    gameObject.GetComponent<Light>().range = actrange;
                    break;
                case Effect.Shrink:
                    actrange -= growSpeed;
                    if (actrange <= 0)
                    {
                        actrange = 0;
                        active = false;
                    }
                    gameObject.GetComponent<Light>().range = actrange;
                    break;
                case Effect.Pulse:
                    // grow starts false, so the first tick steps down. Once the range is at or
                    // below finalRange − flickerrange it climbs, and at finalRange it turns back;
                    // with a final range of 50 and flickerrange 10 it settles into 40 to 50.
                    if (grow)
                        actrange += growSpeed;
                    else
                        actrange -= growSpeed;
                    if (actrange >= finalRange)
                    {
                        grow = false;
                    }
                    if (actrange <= (finalRange - flickerrange))
                    {
                        grow = true;
                    }
                    gameObject.GetComponent<Light>().range = actrange;
                    break;
                case Effect.Flicker:
                    if (flickertimer <= 0)
                    {
                        // Every flickerspeed ticks a new range is picked within ±flickerrange of
                        // finalRange; with both at 10, that is a value from 40 to 60 every 10
                        // ticks.
                        gameObject.GetComponent<Light>().range = finalRange + Random.Range(-flickerrange, flickerrange);
                        flickertimer = flickerspeed;
                    }
                    flickertimer--;
                    break;
                default:
                    break;
            }


        }
    }
}
