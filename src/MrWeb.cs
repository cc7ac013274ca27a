using UnityEngine;
using System.Collections;

public class MrWeb : MonoBehaviour {
	public Animator anim;

	public AudioClip SurpriseSound;
	public AudioClip[] Mumbles;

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
		StopAllCoroutines ();
		StartCoroutine (_Play ("talk", 1.5f));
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
