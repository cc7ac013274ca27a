/*
 * Accept button: click sound, MainMenu settings close, then hides itself.
 */
using UnityEngine;

public class GiftWindow : MonoBehaviour {

	public void OnAcceptClicked() {
		SoundManager.current.PlayClickSound();
		MainMenu.current.OnSettingsClose();
		gameObject.SetActive(false);
	}
}
