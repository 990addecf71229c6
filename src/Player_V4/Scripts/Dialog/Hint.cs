/*
 * Shows a hint when the player is within Range, in one of two modes. With IgnoreInput, the message
 * is shown every frame in range and hidden once on leaving. Otherwise an info prompt comes first,
 * Aktion opens the message, and it is kept up each frame until the next Aktion press or until the
 * player walks out of range.
 */
using Sollevik.Core.Math;
using UnityEngine;

public class Hint : MonoBehaviour
{
    public float Range;

    public Texture2D Icon;

    public Sprite Icon_Sprite;
    public string Title;

    [Multiline(5)]
    public string Message;

    public AudioClip Voice;
    public string Key;


    public LayerMask Filter;


    private bool IsInteracting;

    public bool IgnoreInput;



    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, Range);
    }
    /// <summary>
    /// Set while the player is in range, so leaving clears the HUD once rather than every frame.
    /// </summary>
    private bool HasEnteredArea;



    private void Update()
    {
        if (Player._Current == null)
        {
            return;
        }

        if (HUD.GetSingleton == null)
        {
            return;
        }

        if (IgnoreInput)
        {
            if (MathUtilities.IsInRange(transform.position, Player._Current.transform.position, Range))
            {
                    HUD.GetSingleton.DialogMessage.ShowDialogue(Title, Message, Icon, Key, Voice, Icon_Sprite);
                    HasEnteredArea = true;
            }
            else
            {
                if (HasEnteredArea)
                {
                    HasEnteredArea = false;
                        HUD.GetSingleton.DialogMessage.HideDialogue(Key);
                }
            }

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

            // GetButtonDown is true only in the frame of the press. The press that opened the hint
            // was read in Dialog a frame earlier, so it does not close the hint again.
            if (Input.GetButtonDown("Aktion"))
            {
                HUD.GetSingleton.DialogMessage.HideDialogue(Key);
                IsInteracting = false;
            }
            else
            {
                StartDialog();
            }
        }
    }

  

    private void StartDialog()
    {
        if (!MathUtilities.IsInRange(transform.position, Player._Current.transform.position, Range))
        {
            // move this hint away from player, interupt
            HUD.GetSingleton.DialogMessage.HideDialogue(Key);
            IsInteracting = false;
            return;
        }

        HUD.GetSingleton.DialogMessage.ShowDialogue(Title, Message, Icon, Key, Voice, Icon_Sprite);
    }

    public void Dialog()
    {
        if (HUD.GetSingleton == null)
        {
            return;
        }

        HUD.GetSingleton.Info = "Hinweis lesen? (F)";
        if (Input.GetButtonDown("Aktion"))
        {
            IsInteracting = true;
        }
    }
    /// <summary>
    /// Hides its key on destruction whether or not it is shown.
    /// </summary>
    private void OnDestroy()
    {

        HUD.GetSingleton.DialogMessage.HideDialogue(Key);
    }
}
