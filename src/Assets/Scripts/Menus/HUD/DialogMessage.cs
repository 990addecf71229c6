using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's dialogue panel. Each dialogue is shown under a key; showing a key that is already shown changes nothing,
/// so a caller may show it every frame. The newest dialogue is on the panel; hiding it brings back the one before.
/// </summary>
public class DialogMessage : MonoBehaviour
{
    public TMP_Text TitleText;
    public TMP_Text MessageText;
    public RawImage Icon;
    public Image IconSprite;
    public AudioSource VoiceSource;

    private class Dialogue
    {
        public string Key, Title, Message;
        public Texture2D Icon;
        public Sprite IconSprite;
    }

    private readonly List<Dialogue> dialogues = new List<Dialogue>();

    public void ShowDialogue(string title, string message, Texture2D icon, string key, AudioClip voice, Sprite iconSprite)
    {
        if (dialogues.Exists(d => d.Key == key))
            return;

        dialogues.Add(new Dialogue { Key = key, Title = title, Message = message, Icon = icon, IconSprite = iconSprite });
        Display();
        if (VoiceSource)
        {
            VoiceSource.Stop();
            if (voice)
            {
                VoiceSource.clip = voice;
                VoiceSource.Play();
            }
        }
    }

    public void HideDialogue(string key)
    {
        int index = dialogues.FindIndex(d => d.Key == key);
        if (index < 0)
            return;

        if (index == dialogues.Count - 1 && VoiceSource)
            VoiceSource.Stop();
        dialogues.RemoveAt(index);
        Display();
    }

    public void HideAllDialogues()
    {
        dialogues.Clear();
        if (VoiceSource)
            VoiceSource.Stop();
        Display();
    }

    private void Display()
    {
        gameObject.SetActive(dialogues.Count > 0);
        if (dialogues.Count == 0)
            return;

        Dialogue current = dialogues[dialogues.Count - 1];
        if (TitleText) TitleText.text = current.Title;
        if (MessageText) MessageText.text = current.Message;
        if (Icon)
        {
            Icon.texture = current.Icon;
            Icon.gameObject.SetActive(current.Icon);
        }
        if (IconSprite)
        {
            IconSprite.sprite = current.IconSprite;
            IconSprite.gameObject.SetActive(current.IconSprite);
        }
    }
}
