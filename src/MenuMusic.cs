// A simple script that makes the object it's attached to persist.

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class MenuMusic : MonoBehaviour  
{
	private AudioSource menuMusic;
    private string _currentSceneName = string.Empty;

    public static MenuMusic current;

	// Use this for initialization
	void Awake ()
    {
        if (current == null)
        {
            // The first instance keeps playing across scenes; SoundManager is started before its
            // volume is read.
            current = this;
            menuMusic = GetComponent<AudioSource>();
            DontDestroyOnLoad(this);
            SoundManager.current.StartUp();
            OnVolumeChange();
            menuMusic.Play();
            // Registered only by the kept instance; each loaded scene rescales the volume.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else
        {
            Destroy(gameObject);
        }
	}

    private void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        _currentSceneName = _scene.name;
        SetSceneVolume();
    }

    private void SetSceneVolume()
    {
        // MusicVolume runs from 0 to 100; e.g. 80 gives 0.8 in menus and 0.16 in the GameLevel
        // scene.
        if (_currentSceneName == "GameLevel")
            menuMusic.volume = (SoundManager.current.MusicVolume / 100f) * 0.2f;
        else
            menuMusic.volume = SoundManager.current.MusicVolume / 100f;
    }

	public void SetVolume(float volume)
	{
		// Sets the raw volume; the next scene load or OnVolumeChange replaces it.
		menuMusic.volume = volume;
	}

	public void OnVolumeChange()
	{
        SetSceneVolume();
	}

	public void MuteSound(bool mute)
	{
        if (mute == true)
			menuMusic.volume = 0;
		else
		{
            // Unmuting restores the scene-scaled volume.
            SetSceneVolume();
		}
	}
}
