/*
 * Lets a Player pick up the item held by the attached ItemSlot by touching its 2D or 3D trigger.
 * Collect marks the pickup once, raises the static OnCollectEvent with the item and player, and
 * spawns an effect. It then plays PickupAnimation, starts OnCollectSequence, or finishes at once.
 * AnimationFinished hides the object and tells CollectibleTracker to recheck.
 */
using UnityEngine;

[RequireComponent(typeof(ItemSlot))]
public class ItemCollectible : MonoBehaviour
{
    public UniqueId ID;
    public GameObject PickupEffect;
    public Animation PickupAnimation;
    public EventSequence OnCollectSequence;
    ItemSlot itemslot;
    /// <summary>
    /// Reset in OnEnable so a re-enabled object can be picked up again.
    /// </summary>
    bool isCollected;
    public static event System.Action<BasicItem,Player> OnCollectEvent;
    void Start()
    {
        itemslot = GetComponent<ItemSlot>();
    }

    private void OnEnable()
    {
        if (PickupAnimation)
        {
            PickupAnimation.Rewind();
        }
        isCollected = false;

    }

    public void Collect(Player player)
    {
        // Also guards direct callers, so the event and effect fire once per enable.
        if (isCollected) return;
        isCollected = true;

        OnCollectEvent?.Invoke(itemslot.Item,player);
        if (PickupEffect)
            Instantiate(PickupEffect, transform.position, Quaternion.identity).transform.localScale = transform.localScale;
        if (PickupAnimation)
        {
            // AnimationFinished is not called here, so the object stays active until something
            // calls it after the clip. The same holds for the sequence branch.
            PickupAnimation.Play();
        }
        else
        {
            if (OnCollectSequence)
                OnCollectSequence._Startsequence();
            else
                AnimationFinished();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (isCollected) return;
        // Null until Start has run.
        if (itemslot == null) return;
        if (!itemslot.Item.Validate)
        {
            Debug.LogError("ERROR:Trying to pick up invalid Item");
            return;
        }
        Player _player = col.gameObject.GetComponent<Player>();
        // The Player may sit on a parent of the collider's object.
        if (!_player) _player = col.gameObject.GetComponentInParent<Player>();
        if (_player)
        {

            Collect(_player);
          

        }

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (isCollected) return;
        if (itemslot == null) return;
        if (!itemslot.Item.Validate)
        {
            Debug.LogError("ERROR:Trying to pick up invalid Item");
            return;
        }
        Player _player = col.gameObject.GetComponent<Player>();
        if (!_player) _player = col.gameObject.GetComponentInParent<Player>();
        if (_player)
        {
            Collect(_player);
        }

    }

    public void AnimationFinished()
    {
        if (PickupAnimation)
        {
            PickupAnimation.Rewind();
            // Samples the first frame so the object looks as it did before the clip when it is
            // enabled again.
            PickupAnimation.clip.SampleAnimation(gameObject, 0);
        }
        gameObject.SetActive(false);
        // Runs after SetActive(false) so the tracker already sees this object as inactive.
        CollectibleTracker.UpdateCollectibleTrack();
        
    }
    

}
