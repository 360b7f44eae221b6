/*
 * Binds four volume sliders and a subtitle toggle to the shared settings data. InitialiseMenu
 * copies each stored value into its widget and then calls the matching setter, so the sound engine
 * and the slider labels match the stored values as soon as the menu opens. Each volume setter
 * multiplies the slider value by 10, sends the result to the sound engine as an RTPC value named
 * for one audio bus, shows it on the slider thumb's label, and writes the unscaled slider value
 * back to the settings.
 */
using UnityEngine;

public class AudioSubSettingMenu : SubSettingMenu
{
    public UISlider m_cMasterVolumeSlider;
    public UISlider m_cSoundEffectVolumeSlider;
    public UISlider m_cMusicVolumeSlider;
    public UISlider m_cVoiceVolumeSlider;
    public UIToggle m_cSubtitleToggle;

    public override void InitialiseMenu()
    {
        m_cMasterVolumeSlider.value = GlobalSettings.getSettingsData().m_fMasterVolume;
        // Calling the setter straight after loading the slider pushes the stored level to the
        // sound engine and the thumb label. It also writes the same value back to the settings,
        // which changes nothing.
        SetMasterVolume();

        m_cSoundEffectVolumeSlider.value = GlobalSettings.getSettingsData().m_fSoundEffectsVolume;
        SetSoundEffectsVolume();

        m_cMusicVolumeSlider.value = GlobalSettings.getSettingsData().m_fMusicVolume;
        SetMusicVolume();

        m_cVoiceVolumeSlider.value = GlobalSettings.getSettingsData().m_fVoiceVolume;
        SetVoiceVolume();

        m_cSubtitleToggle.value = GlobalSettings.getSettingsData().m_bSubtitles;
        SetSubtitleToggle();
    }

    public void SetMasterVolume()
    {
        // The slider value is scaled by 10 for both the engine and the label, so a slider at 0.5
        // sends and shows 5.
        float fPercentage = m_cMasterVolumeSlider.value * 10;

        AkSoundEngine.SetRTPCValue("master_audio_bus", fPercentage);
        m_cMasterVolumeSlider.thumb.GetComponent<UILabel>().text = fPercentage.ToString();

        // The raw slider value is stored, not the scaled one, so InitialiseMenu can assign it
        // straight back to the slider.
        GlobalSettings.getSettingsData().m_fMasterVolume = m_cMasterVolumeSlider.value;
    }

    public void SetSoundEffectsVolume()
    {
        float fPercentage = m_cSoundEffectVolumeSlider.value * 10;

        AkSoundEngine.SetRTPCValue("sound_effects_bus", fPercentage);
        m_cSoundEffectVolumeSlider.thumb.GetComponent<UILabel>().text = fPercentage.ToString();

        GlobalSettings.getSettingsData().m_fSoundEffectsVolume = m_cSoundEffectVolumeSlider.value;
    }

    public void SetMusicVolume()
    {
        float fPercentage = m_cMusicVolumeSlider.value * 10;

        AkSoundEngine.SetRTPCValue("music_bus", fPercentage);
        m_cMusicVolumeSlider.thumb.GetComponent<UILabel>().text = fPercentage.ToString();

        GlobalSettings.getSettingsData().m_fMusicVolume = m_cMusicVolumeSlider.value;
    }

    public void SetVoiceVolume()
    {
        float fPercentage = m_cVoiceVolumeSlider.value * 10;

        AkSoundEngine.SetRTPCValue("dialogue_bus", fPercentage);
        m_cVoiceVolumeSlider.thumb.GetComponent<UILabel>().text = fPercentage.ToString();

        GlobalSettings.getSettingsData().m_fVoiceVolume = m_cVoiceVolumeSlider.value;
    }

    public void SetSubtitleToggle()
    {
        GlobalSettings.getSettingsData().m_bSubtitles = m_cSubtitleToggle.value;
    }
}
