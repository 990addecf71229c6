/*
 * On each activation, invokes OneTimeEvent and schedules FollowEvent DelayTime seconds later.
 * PermaCastEvent fires on every active AIUpdate.
 */
using UnityEngine;
using UnityEngine.Events;

public class AI_EventCaster : AI_Base
{
    public UnityEvent OneTimeEvent;

    public float DelayTime;
    public UnityEvent FollowEvent;

    public UnityEvent PermaCastEvent;

    public override void AIUpdateInit()
    {
        OneTimeEvent.Invoke();
        // Invoke looks the method up by name, so DelayedInvoke must keep that name.
        Invoke("DelayedInvoke", DelayTime);
    }

    public override void AIUpdate()
    {
        PermaCastEvent.Invoke();
    }

    public void DelayedInvoke()
    {
        FollowEvent.Invoke();
    }

}
