/*
 * Plays a one-shot clip through a shared AudioManagement source whenever the Button or Toggle on
 * the same object is used. It picks a random pitch between PitchMinMax.x and PitchMinMax.y for
 * each play.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionSound : MonoBehaviour
{
    public AudioClip SoundToPlay;
    public AudioElementEntry AudioElement;
    /// <summary>
    /// The default (1,1) keeps normal pitch. The pitch is set on the shared source and stays there
    /// after the click.
    /// </summary>
    public Vector2 PitchMinMax = new Vector2(1, 1);
    private void Start()
    {
        Button button = GetComponent<Button>();
        if (button)
        {
            button.onClick.AddListener(() =>
            {
                AudioSource sound = AudioManagement.GetSoundElement(AudioElement);
                sound.pitch = Random.Range(PitchMinMax.x, PitchMinMax.y);
                sound.PlayOneShot(SoundToPlay);
            });
        }
        Toggle toggle = GetComponent<Toggle>();
        if (toggle)
        {
            // This fires on changes in both directions, and the new toggle value is ignored.
            toggle.onValueChanged.AddListener((bool x) =>
            {
                AudioSource sound = AudioManagement.GetSoundElement(AudioElement);
                sound.pitch = Random.Range(PitchMinMax.x, PitchMinMax.y);
                sound.PlayOneShot(SoundToPlay);
            });
        }
    }
}
