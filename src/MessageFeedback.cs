using UnityEngine;

/// <summary>
/// Praise shown for long combos: ShowMessage(1) to ShowMessage(6) show Messages[0] to [5] for
/// ShowTime seconds.
/// </summary>
public class MessageFeedback : MonoBehaviour {
	public static MessageFeedback current;
	public GameObject[] Messages;
	public float ShowTime = 1.5f;

	void Awake () {
		current = this;
	}

	public void ShowMessage (int index) {
		for (int i = 0; i < Messages.Length; i++) {
			Messages [i].SetActive (i == index - 1);
		}

		CancelInvoke ("HideMessages");
		Invoke ("HideMessages", ShowTime);
	}

	void HideMessages () {
		for (int i = 0; i < Messages.Length; i++) {
			Messages [i].SetActive (false);
		}
	}
}
