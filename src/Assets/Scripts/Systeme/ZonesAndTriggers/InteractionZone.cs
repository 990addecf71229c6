/*
 * While something is in the zone and no interaction is running, shows a prompt with the action's
 * key. Pressing the action clears the HUD text, marks the zone as interacting and fires
 * OnStartInteraction. Leaving the zone resets both flags and clears the HUD text.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractionZone : TriggerZone
{
    public string InteractionText = "Interact";
    public string FocusText = "";
    public bool IsInteracting { get; set; }

    public UnityEvent OnStartInteraction;

    bool HasEnteredArea;


    protected override void ZoneEnter(GameObject other)
    {
        HasEnteredArea = true;

    }

    protected override void ZoneExit(GameObject other)
    {
        HasEnteredArea = false;
        IsInteracting = false;
        if (HUD.GetSingleton == null) return;
        HUD.GetSingleton.Info = "";
        HUD.GetSingleton.FokusInfo = "";
    }

    void Update()
    {
        //Prüfungen

        if (Player._Current == null) return;
        if(HUD.GetSingleton == null) return;
        // HasEnteredArea is set by any entering object, not only the player.
        if (!HasEnteredArea) return;




        // Once IsInteracting is set, nothing more happens here until the zone is left or another
        // caller clears the flag.
        if (!IsInteracting)
        {
            // Builds text such as "Interact [e]" from GetInputText.
            if(Player._Current) HUD.GetSingleton.Info = InteractionText + " " + InputManagement.Instance.GetInputText(nameof(InputActionReference.Aktion));
            HUD.GetSingleton.FokusInfo = FocusText;

            if(InputManagement.Instance.playerInput.actions[nameof(InputActionReference.Aktion)].WasPressedThisFrame())
            {
                HUD.GetSingleton.Info = "";
                HUD.GetSingleton.FokusInfo = "";
                IsInteracting = true;
                OnStartInteraction.Invoke();
            }

        }
    }
}
