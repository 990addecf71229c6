/*
 * Watches its child objects and fires OnCollectEvent once all of them are inactive. The check runs
 * whenever UpdateCollectibleTrack raises the shared static event, so every subscribed tracker
 * rechecks on each call. A tracker unsubscribes after firing, so it fires only once.
 */
using UnityEngine;
using UnityEngine.Events;

public class CollectibleTracker : MonoBehaviour
{
    public delegate void ItemWasCollected();
    public static event ItemWasCollected staticcollectevent;

    /// <summary>
    /// A snapshot of the children taken in Start; children added later are not watched.
    /// </summary>
    public Transform[] collectibles;

    public UnityEvent OnCollectEvent;

    void Start()
    {
        collectibles = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            collectibles[i] = transform.GetChild(i);
        }
        staticcollectevent += CollectibleTracker_staticcollectevent;
    }

    private void CollectibleTracker_staticcollectevent()
    {
        CheckCollectible();
    }

    public static void UpdateCollectibleTrack()
    {
        if (staticcollectevent != null)
            staticcollectevent();
    }

    private void CheckCollectible()
    {
        // With no children this stays true, so the first event completes the tracker.
        bool quest = true;
        for (int i = 0; i < collectibles.Length; i++)
        {
            if (collectibles[i].gameObject.activeInHierarchy)
                quest = false;
        }
        if (quest)
        {
            staticcollectevent -= CollectibleTracker_staticcollectevent; // complete: once
            OnCollectEvent.Invoke();
        }
    }

    private void OnDestroy()
    {
        // Removes the handler so the static event keeps no reference to a destroyed tracker.
        staticcollectevent -= CollectibleTracker_staticcollectevent;
    }
}
