using UnityEngine;
using System.Collections;

public class RogerHead : MonoBehaviour {
	public Animator anim;

	public AudioClip[] Mumbles;

	void Awake ()
	{
		if (anim == null)
			anim = GetComponent<Animator> ();
	}

	public void Mumble(int sound)
	{
		// An index past the end is clamped to the last clip, as the captain does.
		if (sound >= Mumbles.Length) sound = Mumbles.Length - 1;

		SoundManager.current.PlaySound (Mumbles [sound]);
		float time = 1f;
		switch (sound) {
		case 0:
			time = 1.5f;
			break;
		case 2:
			time = 2.5f;
			break;
		case 3:
			time = 2.2f;
			break;
		}
		StopAllCoroutines ();
		StartCoroutine (_Talk (time));
	}

	IEnumerator _Talk(float duration)
	{
		anim.ResetTrigger ("idle");
		anim.SetTrigger ("talk");
		yield return new WaitForSeconds (duration);
		anim.ResetTrigger ("talk");
		anim.SetTrigger ("idle");
	}
}
