using UnityEngine;
using System.Collections;

public class LittlePete : MonoBehaviour {
	public Animator anim;

	public AudioClip SurpriseSound;
	public AudioClip LaughSound;
	public AudioClip[] Mumbles;

	public void Surprise()
	{
		StopAllCoroutines ();
		anim.ResetTrigger ("idle");
		anim.SetTrigger ("surprise");
		SoundManager.current.PlaySound (SurpriseSound);
	}

	public void Idle()
	{
		StopAllCoroutines ();
		anim.ResetTrigger ("surprise");
		anim.ResetTrigger ("talk");
		anim.ResetTrigger ("laugh");
		anim.SetTrigger ("idle");
	}

	public void Laugh()
	{
		StopAllCoroutines ();
		SoundManager.current.PlaySound (LaughSound);
		StartCoroutine (_Play ("laugh", 1f));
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
		Idle ();
	}
}
