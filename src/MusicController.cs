using UnityEngine;

/// <summary>
/// Plays the tileset's music track while the "music" setting is on (the default); paused with the
/// game and stopped on the item screen.
/// </summary>
public class MusicController : MonoBehaviour {

    public AudioSource audioSource;

    /// <summary>
    /// Called when gameplay starts and when the setting is toggled; a track already playing goes
    /// on rather than restarting.
    /// </summary>
    public void UpdateMusicState() {
        if (IsMusicOn()) {
            if (!audioSource.isPlaying) {
                audioSource.Play();
            }
        }
        else {
            audioSource.Stop();
        }
    }

    public void StopMusic() {
        audioSource.Stop();
    }

    public void Pause() {
        audioSource.Pause();
    }

    /// <summary>
    /// Only resumes while the setting is on, so music switched off stays silent.
    /// </summary>
    public void Resume() {
        if (IsMusicOn()) {
            audioSource.UnPause();
        }
    }

    bool IsMusicOn() {
        // Same key and default as SettingsScreen's music toggle.
        return PlayerPrefs.GetInt("music", 1) == 1;
    }
}
