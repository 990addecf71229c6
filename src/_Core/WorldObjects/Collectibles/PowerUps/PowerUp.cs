/*
 * Base class for pickups. When a collider whose object or parent has a Player enters its 2D or 3D
 * trigger, it collects once and applies the subclass's PickUpEffect. It then spawns an optional
 * effect and either plays PickupAnimation or hides the object at once. OnEnable resets the
 * collected flag so a re-enabled pickup works again.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
    public UniqueId ID;
    public GameObject PickupEffect;
    public Animation PickupAnimation;

    public static event System.Action<PowerUp, Player> OnCollectEvent;

    bool isCollected;

    private void OnEnable()
    {
        if (PickupAnimation)
        {
            PickupAnimation.Rewind();
        }
        isCollected = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (isCollected) return;
        if (col.gameObject.GetComponentInParent<Player>() != null)
        {
            Collect(col.gameObject.GetComponentInParent<Player>());
        }
    }

    private void OnTriggerEnter(Collider col)
    {
       if (isCollected) return;
        if (col.gameObject.GetComponentInParent<Player>() != null)
        {
            Collect(col.gameObject.GetComponentInParent<Player>());
        }
    }

    public void Collect(Player player)
    {
        
        // Collect sets the flag but doesn't check it; only the trigger handlers do. A direct
        // second call applies the effect again.
        isCollected = true;
        PickUpEffect(player);
        if (PickupEffect)
        {
            Instantiate(PickupEffect, transform.position, Quaternion.identity).transform.localScale = transform.localScale;
        }
        if (PickupAnimation)
        {
            // AnimationFinished is not called here, so the object stays active until something
            // calls it after the clip.
            PickupAnimation.Play();
        }
        else
        {
            AnimationFinished();
        }
    }

    /// <summary>
    /// Does nothing here; subclasses override it with their effect.
    /// </summary>
    public virtual void PickUpEffect(Player player)
    {
       
    }

    public void AnimationFinished()
    {
        if (PickupAnimation)
        {
            PickupAnimation.Rewind();
            PickupAnimation.clip.SampleAnimation(gameObject, 0);
        }
        // Unlike ItemCollectible, this does not notify CollectibleTracker.
        gameObject.SetActive(false);

    }
}
