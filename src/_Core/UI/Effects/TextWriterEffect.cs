/*
 * Types text into a TextMeshPro field a few characters at a time from a coroutine, and sets
 * IsWriting while it runs. WriteText restarts the typing, and ShowFullText stops it and shows the
 * whole string. OnEnable can retype the text the field held at Awake.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TextWriterEffect : MonoBehaviour
{
    public bool IsWriting { get; private set; }

    [Tooltip("Characters per second")]
    [SerializeField]
    [Range(1f, 60f)]
    public float charactersPerSecond = 50f;

    [SerializeField]
    [Min(1)]
    public int charactersPerInterval = 1;

    public bool ApplyTextOnEnable;

    [Header("Settings")]
    public TMP_Text textField;

    /// <summary>
    /// Captured in Awake, before any typing clears the field.
    /// </summary>
    string initialText;

    Coroutine typingRoutine;

    private void Awake()
    {
        initialText = textField.text;
    }

    private void OnEnable()
    {
        if (ApplyTextOnEnable)
        {
            WriteText(initialText);
           
        }
    }

    public void WriteText(string textToWrite)
    {
        // Stops a running coroutine so two never append to the same field.
        if (typingRoutine != null)
            StopCoroutine(typingRoutine);

        IsWriting = true;


        typingRoutine = StartCoroutine(TypeText(textToWrite));
    }

    public void ShowFullText(string textToWrite)
    {
        if (typingRoutine != null)
            StopCoroutine(typingRoutine);

        textField.text = textToWrite;

        IsWriting = false;
    }

    IEnumerator TypeText(string textToWrite)
    {
        textField.text = "";
        // At 50 characters per second with 2 per interval, the wait is 0.02 seconds and about 100
        // characters appear per second. A WaitForSeconds lasts at least one frame, so high rates
        // are capped by the frame rate.
        float delay = 1.0f / charactersPerSecond;
        int currentCharacter = 0;

        if (charactersPerInterval < 1)
            charactersPerInterval = 1;

        // An empty string leaves the field cleared and ends at once.
        while (currentCharacter < textToWrite.Length)
        {
            for (int i = 0; i < charactersPerInterval; i++)
            {
                textField.text += textToWrite[currentCharacter];
                currentCharacter++;

                if (currentCharacter >= textToWrite.Length)
                    break;

            }

            yield return new WaitForSeconds(delay);
        }

        typingRoutine = null;
        IsWriting = false;
    }
}
