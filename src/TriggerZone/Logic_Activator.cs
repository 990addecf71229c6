/*
 * Five flags gate five UnityEvents: TriggerIt invokes every event whose flag is set, in index
 * order. EnableState and DisableState set or clear one flag by an int index, so inspector events
 * can drive them; indices outside 0 to 4 change nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class Logic_Activator : MonoBehaviour
{
	public UnityEvent Activator_0;
	public UnityEvent Activator_1;
	public UnityEvent Activator_2;
	public UnityEvent Activator_3;
	public UnityEvent Activator_4;

	public bool State_0;
	public bool State_1;
	public bool State_2;
	public bool State_3;
	public bool State_4;

    /// <summary>
    /// With State_1 and State_3 set, this invokes Activator_1 and then Activator_3, and nothing
    /// else.
    /// </summary>
    public void TriggerIt()
    {
        if (State_0)
            Activator_0.Invoke();

        if (State_1)
            Activator_1.Invoke();

        if (State_2)
            Activator_2.Invoke();

        if (State_3)
            Activator_3.Invoke();

        if (State_4)
            Activator_4.Invoke();
    }

    public void EnableState(int State)
    {
        if (State == 0)
            State_0 = true;

        if (State == 1)
            State_1 = true;

        if (State == 2)
            State_2 = true;

        if (State == 3)
            State_3 = true;

        if (State == 4)
            State_4 = true;
    }

    public void DisableState(int State)
    {
        if (State == 0)
            State_0 = false;

        if (State == 1)
            State_1 = false;

        if (State == 2)
            State_2 = false;

        if (State == 3)
            State_3 = false;

        if (State == 4)
            State_4 = false;
    }
}
