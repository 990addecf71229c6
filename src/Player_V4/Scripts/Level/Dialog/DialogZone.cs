/*
 * When something enters the zone, runs the base TriggerZone handling first. It then shows this
 * zone's dialogue on the HUD and schedules its removal after MessageDuration seconds or the voice
 * clip's length.
 */
using UnityEngine;

public class DialogZone : TriggerZone
{
  

    public Texture2D Icon;
    public Sprite Icon_Sprite;
    public string Title;

    [Multiline(5)]
    public string Message;

    public AudioClip Voice;

    public string Key;

    public int MessageDuration = 3;

    public bool DurationFitAudioClip = true;


    protected override void ZoneEnter(GameObject other)
    {

        base.ZoneEnter(other);
       
        
        HUD.GetSingleton.DialogMessage.ShowDialogue(Title, Message, Icon, Key, Voice, Icon_Sprite);
       
        float duration = MessageDuration;
        if (DurationFitAudioClip && Voice)
            duration = Voice.length;

        Invoke("HideMessage", duration);
    }





    private void HideMessage()
    {
        // Clears every dialogue on the HUD, not only this zone's key.
        HUD.GetSingleton.DialogMessage.HideAllDialogues();
    }
}
