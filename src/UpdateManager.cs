/*
 * Backs the update prompt: both buttons close it through MainMenu's settings close, and the update
 * button first opens the update URL.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour 
{
	public void OnCloseClicked() 
	{
		SoundManager.current.PlayClickSound();
		MainMenu.current.OnSettingsClose();
		gameObject.SetActive(false);
	}

	public void OnUpdateClicked()
	{
		SoundManager.current.PlayClickSound();
		Application.OpenURL(URLManager.GetUpdateURL());
		MainMenu.current.OnSettingsClose();
		gameObject.SetActive(false);
	}
}
