/*
 * Connects audio sliders and mute toggles to exposed AudioMixer parameters and saves levels in
 * PlayerPrefs. Sliders run from 0 to 1 and GetTargetVolume maps them linearly onto MinDB..MaxDB.
 * Values are stored in that dB scale, so Start converts them back with InverseLerp before setting
 * each slider, then applies each level once. Muting uses separate ToggleMusic and ToggleSound
 * parameters set to -80 for off or 0 for on, so the saved volume survives a mute.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SystemAudio : MonoBehaviour
{
    public AudioMixer Mixer;
    public AudioSource TestSound;
    public Slider AudioVolumeOption;
    public Slider AudioMusicOption;
    public Slider AudioSoundOption;
    public Slider AudioAmbientOption;
    public Slider AudioVoiceOption;
    public Button ResetAudioButton;
    public Toggle MuteMusicToggle;
    public Toggle MuteSoundToggle;

    public float MinDB = -60;
    public float MaxDB = 60f;

    public float MasterOffset;
    public float MusicOffset;
    public float SoundOffset;
    public float AmbientOffset;

    public void Start()
    {
        AudioListener.pause = false;
        //Get prefs
        float master = PlayerPrefs.GetFloat("Master", Mathf.Lerp(MinDB, MaxDB, 0.5f));
        // With the default -60..60 range the fallbacks are 0 dB at 0.5, -15.6 dB for sound at 0.37
        // (-60 + 120 × 0.37) and -19.2 dB for ambient at 0.34.
        float music = PlayerPrefs.GetFloat("Music", Mathf.Lerp(MinDB, MaxDB, 0.5f));
        float sound = PlayerPrefs.GetFloat("Sound", Mathf.Lerp(MinDB, MaxDB, 0.37f));
        float ambient = PlayerPrefs.GetFloat("Ambient", Mathf.Lerp(MinDB, MaxDB, 0.34f));
        float voice = PlayerPrefs.GetFloat("Voice", Mathf.Lerp(MinDB, MaxDB, 0.5f));

        int SoundIsOff = PlayerPrefs.GetInt("ToggleSound", 0);

        // The saved mute is applied first; only the SetSound listener clears it, the startup call
        // does not.
        ToggleSound(SoundIsOff == 1);

        if (AudioVolumeOption)
        {
            AudioVolumeOption.minValue = 0f;
            AudioVolumeOption.maxValue = 1f;
            // The slider value is set before the listener is added, so no callback fires here; the
            // explicit call applies the level.
            AudioVolumeOption.value = Mathf.InverseLerp(MinDB, MaxDB, master);
            AudioVolumeOption.onValueChanged.AddListener(SetVolume);
            SetVolume(Mathf.InverseLerp(MinDB, MaxDB, master));
        }
        if (AudioMusicOption)
        {
            AudioMusicOption.minValue = 0f;
            AudioMusicOption.maxValue = 1f;
            AudioMusicOption.value = Mathf.InverseLerp(MinDB, MaxDB, music);
            AudioMusicOption.onValueChanged.AddListener(SetMusic);
            SetMusic(Mathf.InverseLerp(MinDB, MaxDB, music));
        }
        if (AudioSoundOption)
        {
            AudioSoundOption.minValue = 0f;
            AudioSoundOption.maxValue = 1f;
            AudioSoundOption.value = Mathf.InverseLerp(MinDB, MaxDB, sound);
            AudioSoundOption.onValueChanged.AddListener(SetSound);
            // The variant without the test sound keeps startup silent and leaves the ToggleSound
            // mute alone.
            SetSoundWithoutTest(Mathf.InverseLerp(MinDB, MaxDB, sound));
        }

        if (AudioAmbientOption)
        {
            AudioAmbientOption.minValue = 0f;
            AudioAmbientOption.maxValue = 1f;
            AudioAmbientOption.value = Mathf.InverseLerp(MinDB, MaxDB, ambient);
            AudioAmbientOption.onValueChanged.AddListener(SetAmbient);
            SetAmbient(Mathf.InverseLerp(MinDB, MaxDB, ambient));
        }

        if (AudioVoiceOption)
        {
            AudioVoiceOption.minValue = 0f;
            AudioVoiceOption.maxValue = 1f;
            AudioVoiceOption.value = Mathf.InverseLerp(MinDB, MaxDB, voice);
            AudioVoiceOption.onValueChanged.AddListener(SetVoice);
            SetVoice(Mathf.InverseLerp(MinDB, MaxDB, voice));
        }

        if (ResetAudioButton)
        {
            ResetAudioButton.onClick.AddListener(ResetAudio);
        }

        // Muted toggles show as on only when the mixer parameter is at or below -80.
        if (Mixer.GetFloat("ToggleMusic", out float isMusicOff))
        {
            if (MuteMusicToggle)
                MuteMusicToggle.isOn = !(isMusicOff > -80);
        }

        if (Mixer.GetFloat("ToggleSound", out float isSoundOff))
        {
            if (MuteSoundToggle)
                MuteSoundToggle.isOn = !(isSoundOff > -80);
        }
    }

    public void ResetAudio()
    {
        // Assigning a value that differs from the current one fires the listeners, which apply and
        // save it; the sound slider also plays the test sound.
        AudioVolumeOption.value = 0.5f;
        AudioMusicOption.value = 0.5f;
        AudioSoundOption.value = 0.37f;
        AudioAmbientOption.value = 0.34f;
        AudioVoiceOption.value = 0.5f;
    }

    public void SetVolume(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Master", value);
        PlayerPrefs.SetFloat("Master", value);
    }

    public void SetMusic(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Music", value);
        PlayerPrefs.SetFloat("Music", value);
        // Moving the music slider lifts a music mute.
        Mixer.SetFloat("ToggleMusic", 0);
    }

    public void SetSound(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Sound", value);
        PlayerPrefs.SetFloat("Sound", value);
        if (TestSound)
        {
            TestSound.Play();
        }
        // Moving the sound slider lifts a sound mute without changing the saved ToggleSound flag.
        Mixer.SetFloat("ToggleSound", 0);
    }

    public void ToggleSoundPermanent(bool isOff)
    {
        ToggleSound(isOff);
        // Only this variant saves the mute state, so Start restores it next session; ToggleSound
        // alone lasts until the scene reloads.
        PlayerPrefs.SetInt("ToggleSound", isOff ? 1 : 0);
    }

    public void SetSoundWithoutTest(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Sound", value);
        PlayerPrefs.SetFloat("Sound", value);
    }

    public void SetAmbient(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Ambient", value);
        PlayerPrefs.SetFloat("Ambient", value);
    }

    public void SetVoice(float value)
    {
        value = GetTargetVolume(value);
        Mixer.SetFloat("Voice", value);
        PlayerPrefs.SetFloat("Voice", value);
    }

    float GetTargetVolume(float value)
    {
        return Mathf.Lerp(MinDB, MaxDB, value);
    }

    public void ToggleMusic(bool state)
    {
        if (!state)
        {
            Mixer.SetFloat("ToggleMusic", 0);
            return;
        }

        Mixer.SetFloat("ToggleMusic", -80);
    }

    public void ToggleSound(bool isOff)
    {
        if (!isOff)
        {
            Mixer.SetFloat("ToggleSound", 0);
            return;
        }

        Mixer.SetFloat("ToggleSound", -80);
    }

    public void ToggleSoundDelayed(bool state)
    {
        StartCoroutine(togglesounddelayed(state));
    }

    public IEnumerator togglesounddelayed(bool state)
    {
        // Waits half a second of scaled time before applying the mute.
        yield return new WaitForSeconds(0.5f);
        ToggleSound(state);
    }

    public void ToggleAmbient(bool state)
    {
        if (!state)
        {
            // Unmuting restores the level saved when ambient was muted, or 0 dB if none was saved.
            Mixer.SetFloat("Ambient", PlayerPrefs.GetFloat("Ambient", 0));
            return;
        }
        Mixer.GetFloat("Ambient", out float val);
        // The current level is stored before forcing -80, so the unmute branch can restore it.
        PlayerPrefs.SetFloat("Ambient", val);
        Mixer.SetFloat("Ambient", -80);
        
    }

    public void MuteAudio()
    {
        // A separate parameter from the player's mute toggles, so this mute leaves their settings
        // untouched.
        Mixer.SetFloat("Technical", -80);
    }

    public void Unmute()
    {
        Mixer.SetFloat("Technical", 0);
    }
}
