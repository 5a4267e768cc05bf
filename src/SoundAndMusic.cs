/*
 * Keeps the Sounds bus volume and the music playlist volume in step with the settings model and
 * the toggle buttons. Initialize starts the Music playlist and silences whichever channel the
 * settings report as off. Each toggle plays a click, flips its local flag, fades to full or zero
 * volume over one second, and then flips the stored setting.
 */
using DarkTonic.MasterAudio;

public enum AudioParameter
{
    SOUND, MUSIC
}

public class SoundAndMusic : TabTale.GameView
{

    public bool sound = true;
    public bool music = true;

    [Inject]
    public TabTale.SettingsStateModel settingsStateModel { get; set; }

    public void Initialize()
    {
        MasterAudio.StartPlaylist("Music");
        if (!settingsStateModel.SoundOn())
        {
            SetAudioParameter(false, AudioParameter.SOUND);
        }

        if (!settingsStateModel.MusicOn())
        {
            SetAudioParameter(false, AudioParameter.MUSIC);
        }
    }

    public void SoundOnOff()
    {
        MasterAudio.PlaySound("default_button");
        sound = !sound;
        if (sound)
        {
            MasterAudio.FadeBusToVolume("Sounds", 1, 1f);
        }
        else
        {
            MasterAudio.FadeBusToVolume("Sounds", 0, 1f);
        }

        settingsStateModel.ToggleSound();
    }

    public void SetAudioParameter(bool isOn, AudioParameter audioParameter = AudioParameter.SOUND)
    {
        switch (audioParameter)
        {
            case AudioParameter.SOUND:
                // The volume fades to full first. When isOn is false, a second fade to zero
                // follows at once.
                MasterAudio.FadeBusToVolume("Sounds", 1, 1f);

                if (!isOn)
                {
                    MasterAudio.FadeBusToVolume("Sounds", 0, 1f);
                }

                sound = isOn;
                // The button image is shown only while the channel is on, so the icon matches the
                // flag.
                GameManager.userInterface.soundButton.image.enabled = sound;
                break;
            // Every value other than SOUND lands here and is treated as music.
            default:
                MasterAudio.FadePlaylistToVolume(1, 1f);

                if (!isOn)
                {
                    MasterAudio.FadePlaylistToVolume(0, 1f);
                }

                music = isOn;
                GameManager.userInterface.musicButton.image.enabled = music;
                break;
        }
        
    }
    

    public void MusicOnOff()
    {
        MasterAudio.PlaySound("default_button");
        music = !music;
        if (music)
        {
            MasterAudio.FadePlaylistToVolume(1, 1f);
        }
        else
        {
            MasterAudio.FadePlaylistToVolume(0, 1f);
        }

        settingsStateModel.ToggleMusic();
    }
}
