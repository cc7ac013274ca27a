/*
 * Settings panel that maps the 0–100 sound and music volumes in SoundManager to 0–1 sliders and
 * toggles login through SocialManager. On close it saves and hands control back to MainMenu.
 * OnEnable re-reads the volumes and login state each time the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : MonoBehaviour 
{
    public Text ConnectText;
    public Slider MusicSlider;
    public Slider SoundSlider;
    public GameObject MenuConnectButton;

	void OnEnable () 
	{
        UpdateConnectButton();
        SoundSlider.value = SoundManager.current.SoundVolume / 100.0f;
        MusicSlider.value = SoundManager.current.MusicVolume / 100.0f;
	}

	public void OnSoundVolumeChange()
	{
        // FloorToInt turns a slider value of 0.555 into 55.
        SoundManager.current.SetSoundVolume(Mathf.FloorToInt(SoundSlider.value * 100));
	}

	public void OnSoundClick()
	{
		// Toggles between muted and full: any non-zero volume becomes 0, and zero becomes 100.
		if (SoundManager.current.SoundVolume > 0)
            SoundSlider.value = 0f;
		else
            SoundSlider.value = 1f;
		
        SoundManager.current.PlayClickSound();
		OnSoundVolumeChange();
	}

	public void OnMusicVolumeChange()
	{
        SoundManager.current.MusicVolume = Mathf.FloorToInt(MusicSlider.value * 100);
		// MenuMusic rescales the playing track from the new MusicVolume.
		MenuMusic.current.OnVolumeChange();
	}

	public void OnMusicClick()
	{
		if (SoundManager.current.MusicVolume > 0)
            MusicSlider.value = 0f;
		else
            MusicSlider.value = 1f;
		
		OnMusicVolumeChange();
        SoundManager.current.PlayClickSound();
	}

    public void Close()
    {
        SoundManager.current.Save();
        SoundManager.current.PlayClickSound();
        // Called before the panel is hidden; MainMenu.OnSettingsClose restores the menu buttons.
        MainMenu.current.OnSettingsClose();
        gameObject.SetActive(false);
    }

    public void SaveGame()
    {

    }

    public void LoadGame()
    {

    }

    public void OnConnectClick()
    {
        SoundManager.current.PlayClickSound();
        
        if (SocialManager.current.IsLoggedIn())
        {
            // UpdateConnectButton never shows the menu's connect button, so it is shown here after
            // logout.
            SocialManager.current.Logout();
            UpdateConnectButton();
            MenuConnectButton.SetActive(true);
        }
        else
        {
            SocialManager.current.Login(delegate(bool isConnected)
                {
                    UpdateConnectButton();
                });
        }

    }

    private void UpdateConnectButton()
    {
        if (SocialManager.current.IsLoggedIn())
        {
            Debug.Log("is logged in");
            ConnectText.text = "Disconnect";
            MenuConnectButton.SetActive(false);
        }
        else
        {
            ConnectText.text = "Connect";
        }
    }


}
