/*
 * Runs a conversation of several lines with the player. DialogMessage holds the conversations,
 * each a list of lines with an event fired after the last line, and DialogNumber picks the current
 * one. In range, the NPC offers the talk: Aktion starts it at the first line, and each further
 * press moves on one line. After the last line the event fires and the talk ends, and walking away
 * clears the text.
 */
using Sollevik.Core.Math;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DialogeMessage
{
    public UnityEvent EventAfterDialogEnd;
    public List<string> Dialog;
}

public class NPC_Dialog : MonoBehaviour
{
    public float Range;

    public int DialogNumber;

    public List<DialogeMessage> DialogMessage;

    public LayerMask Filter;


    private bool IsInteracting;

    private bool locked;







    private bool HasEnteredArea;

    private int currentIndex;

    // Start is called before the first frame update
    void Start()
    {

    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, Range);
    }

    void Update()
    {
        if (Player._Current == null)
        {
            return;
        }

        // A number outside the list, which ChangeDialogeNR can set, makes the NPC silent instead
        // of failing.
        if(DialogNumber < 0 || DialogNumber >= DialogMessage.Count)
        {
            return;
        }

        if (locked)
        {
            return;
        }
        if (!IsInteracting)
        {
            if (MathUtilities.IsInRange(transform.position, Player._Current.transform.position, Range))
            {
                HasEnteredArea = true;

                Dialog();
            }
            else
            {
                if (HasEnteredArea)
                {
                    HasEnteredArea = false;
                    HUD.GetSingleton.Info = "";
                }
            }
        }
        else
        {
            StartDialog();
        }
    }

    private void StartDialog()
    {
        if (!MathUtilities.IsInRange(transform.position, Player._Current.transform.position, Range))
        {
            // move this hint away from player, interupt
            HUD.GetSingleton.dialog = "";
            IsInteracting = false;
            return;
        }

      
        Movement.RotateTowardsObject(gameObject, Player._Current, 0.1f);

        if (currentIndex < DialogMessage[DialogNumber].Dialog.Count)
        {
            HUD.GetSingleton.dialog = DialogMessage[DialogNumber].Dialog[currentIndex];

            if(currentIndex+1< DialogMessage[DialogNumber].Dialog.Count)
            {
                HUD.GetSingleton.Info = "Dialog fortsetzen (F)";
            }
            else
            {
                HUD.GetSingleton.Info = "Dialog beenden (F)";
            }
        }
        else
        {
            DialogMessage[DialogNumber].EventAfterDialogEnd.Invoke();
            HUD.GetSingleton.dialog = "";
            IsInteracting = false;
        }

        if (Input.GetButtonDown("Aktion"))
        {
            currentIndex++;
        }

    }

    public void Dialog()
    {
        HUD.GetSingleton.Info = "Mit NPC sprechen (F)";
        if (Input.GetButtonDown("Aktion"))
        {
            IsInteracting = true;
            currentIndex = 0;
        }
    }


    public void ChangeDialogeNR(int NR)
    {
        DialogNumber = NR;
    }


    /// <summary>
    /// IsInteracting and currentIndex are left as they are, so a talk cut short by the lock resumes
    /// at the same line after Unlock.
    /// </summary>
    public void LockforTime(int timeinseconds)
    {

        locked = true;
        HUD.GetSingleton.dialog = "";
        Invoke("Unlock", timeinseconds);
    }

    private void Unlock()
    {
        locked = false;
    }


}
