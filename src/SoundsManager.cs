/*
 * Plays named sound effects and the UI click, switches background tracks, and ties the settings
 * sliders to AdvancedPrefs and two exposed mixer volumes. Start copies the saved settings into the
 * sliders and mixer while switchTrigger is true. That flag makes the DisableOrAble methods do
 * nothing, so any of them called by those slider assignments leaves the saved values alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Audio;
using VelvilorEngine.Prefs;

[System.Serializable]
public class SoundType
{
    public string name;
    public AudioClip clip;
    public float volume;
}

public class SoundsManager : MonoBehaviour
{
    public List<SoundType> allSoundsEffect;

    public AudioSource source, uiSource, backgroundSource;
    public AudioMixer mainMixer;
    public AudioClip backgroundMusic, battleMusic;
    public Slider musicSlider, effectsSlider, batterySavingSlider, notificationsSlider;

    bool switchTrigger;

    /// <summary>
    /// Plays the first entry whose name matches, at its own volume; an unknown name plays nothing.
    /// </summary>
    public void PlayEffect(string name)
    {
        foreach (SoundType sound in allSoundsEffect)
        {
            if(sound.name == name)
            {
                source.PlayOneShot(sound.clip, sound.volume);
                break;
            }
        }
    }
    public void PlayUIEffect()
    {
        uiSource.Play();
    }
    public void SetBackgroundMusic(BackgroundMusic music)
    {
        // A value that is neither Main nor Battle keeps the current clip and volume but still
        // restarts it.
        if(music == BackgroundMusic.Main)
        {
            backgroundSource.clip = backgroundMusic;
            backgroundSource.volume = 0.1f;
        }
        if (music == BackgroundMusic.Battle)
        {
            backgroundSource.clip = battleMusic;
            backgroundSource.volume = 0.2f;
        }

        backgroundSource.Stop();
        backgroundSource.Play();
    }

    public void InvertSlider(Slider slider)
    {
        // Maps 0 to 1 and 1 to 0; e.g. 0.3 becomes 0.7.
        slider.value = Mathf.Abs(slider.value - 1);
    }

    public void DisableOrAbleMusic()
    {
        if (!switchTrigger)
        {
            // The toggle flips the saved flag, not the slider value; -80 dB mutes the mixer group
            // and 0 dB plays at full level.
            if (AdvancedPrefs.GetBool("MusicEnabled"))
            {
                mainMixer.SetFloat("Music", -80f);
                AdvancedPrefs.SetBool("MusicEnabled", false);
            }
            else
            {
                mainMixer.SetFloat("Music", 0f);
                AdvancedPrefs.SetBool("MusicEnabled", true);
            }
        }
    }
    public void DisableOrAbleEffects()
    {
        if (!switchTrigger)
        {
            
            if (AdvancedPrefs.GetBool("EffectsEnabled"))
            {
                mainMixer.SetFloat("Effects", -80f);
                AdvancedPrefs.SetBool("EffectsEnabled", false);
            }
            else
            {
                mainMixer.SetFloat("Effects", 0f);
                AdvancedPrefs.SetBool("EffectsEnabled", true);
            }
        }
    }

    public void DisableOrAbleBatterySaving()
    {
        if (!switchTrigger)
        {
            // The slider value is truncated to an int before saving.
            AdvancedPrefs.SetInt("BatterySaving", (int)batterySavingSlider.value);
        }
    }

    public void DisableOrAbleNotification()
    {
        if (!switchTrigger)
        {
            AdvancedPrefs.SetInt("Notifi", (int)notificationsSlider.value);
        }
    }

    // Use this for initialization
    void Start ()
    {
        //Get buttons only on the canvas child, not identifiers
        foreach (Button button in GameObject.Find("Canvas").transform.GetComponentsInChildren<Button>(true))
        {
            if(button.GetComponent<Animator>() != null)
            {
                // Unscaled time keeps button animations running while Time.timeScale is 0.
                button.animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                button.onClick.AddListener(PlayUIEffect);
            }
        }

        // From here until the reset below, the slider assignments cannot change prefs or the mixer
        // through the DisableOrAble methods.
        switchTrigger = true;
        if (AdvancedPrefs.GetBool("MusicEnabled"))
        {
            musicSlider.value = 1;
            mainMixer.SetFloat("Music", 0f);
        }
        else
        {
            musicSlider.value = 0;
            mainMixer.SetFloat("Music", -80f);
        }

        if (AdvancedPrefs.GetBool("EffectsEnabled"))
        {
            effectsSlider.value = 1;
            mainMixer.SetFloat("Effects", 0f);
        }
        else
        {
            effectsSlider.value = 0;
            mainMixer.SetFloat("Effects", -80f);
        }

        notificationsSlider.value = AdvancedPrefs.GetInt("Notifi");
        batterySavingSlider.value = AdvancedPrefs.GetInt("BatterySaving");
        switchTrigger = false;
    }
}
