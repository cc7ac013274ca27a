using UnityEngine;
using System.Collections;

public class MrWeb : MonoBehaviour {
	public Animator anim;

	public AudioClip SurpriseSound;
	public AudioClip[] Mumbles;

	void Awake ()
	{
		if (anim == null)
			anim = GetComponent<Animator> ();
	}

	public void Surprise()
	{
		StopAllCoroutines ();
		SoundManager.current.PlaySound (SurpriseSound);
		StartCoroutine (_Play ("surprise", 0.8f));
	}

	public void Mumble(int sound)
	{
		// An index past the end is clamped to the last clip, as the captain does.
		if (sound >= Mumbles.Length) sound = Mumbles.Length - 1;

		SoundManager.current.PlaySound (Mumbles [sound]);
		float time = 1f;
		switch (sound) {
		case 0:
			time = 2.5f;
			break;
		case 2:
			time = 3f;
			break;
		case 3:
			time = 3f;
			break;
		case 4:
			time = 2.8f;
			break;
		}
		StopAllCoroutines ();
		StartCoroutine (_Play ("talk", time));
	}

	/// <summary>
	/// Holds the animation for duration seconds, then goes back to idle.
	/// </summary>
	IEnumerator _Play(string trigger, float duration)
	{
		anim.ResetTrigger ("idle");
		anim.SetTrigger (trigger);
		yield return new WaitForSeconds (duration);
		anim.ResetTrigger (trigger);
		anim.SetTrigger ("idle");
	}
}
