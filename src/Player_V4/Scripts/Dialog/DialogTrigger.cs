/*
 * Shows a dialogue on the HUD on request, either its own message or a random entry from
 * AlternativeDialogues, and hides it after a fixed time or the voice clip's length. shownKey
 * remembers the key shown last, so the delayed HideMessage hides that one.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogTrigger : MonoBehaviour
{
    [System.Serializable]
    public class DialogEntry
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
    }

    public Texture2D Icon;
    public Sprite Icon_Sprite;
    public string Title;

    [Multiline(5)]
    public string Message;

    public AudioClip Voice;

    public string Key;

    public int MessageDuration = 3;

    public bool DurationFitAudioClip = true;

    public List<DialogEntry> AlternativeDialogues = new List<DialogEntry>();
    string shownKey;



    public void StartDialogue()
    {
        HUD.GetSingleton.DialogMessage.ShowDialogue(Title, Message, Icon, Key, Voice, Icon_Sprite);
        shownKey = Key;

        float duration = MessageDuration;
        // With DurationFitAudioClip set and a voice present, a 5.2 second clip overrides the 3
        // second default; without a clip the message stays for 3 seconds.
        if (DurationFitAudioClip && Voice)
            duration = Voice.length;

        CancelInvoke("HideMessage"); // an earlier dialogue's hide would hide this one
        Invoke("HideMessage", duration);
    }

    /// <summary>
    /// Picks a random entry from AlternativeDialogues and shows it.
    /// </summary>
    public void StartRandomAlternateDialogue()
    {
        // The int upper bound is exclusive, so every entry can be picked; an empty list fails on
        // indexing.
        DialogEntry alternative = AlternativeDialogues[Random.Range(0, AlternativeDialogues.Count)];

        HUD.GetSingleton.DialogMessage.ShowDialogue(alternative.Title, alternative.Message, alternative.Icon, alternative.Key, alternative.Voice, alternative.Icon_Sprite);
        shownKey = alternative.Key;

        float duration = alternative.MessageDuration;
        if (alternative.DurationFitAudioClip && alternative.Voice)
            duration = alternative.Voice.length;

        CancelInvoke("HideMessage"); // an earlier dialogue's hide would hide this one
        Invoke("HideMessage", duration);
    }




    private void HideMessage()
    {
        HUD.GetSingleton.DialogMessage.HideDialogue(shownKey);
    }
}
