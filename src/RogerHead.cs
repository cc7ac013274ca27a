using UnityEngine;
using System.Collections;

public class RogerHead : MonoBehaviour {
	public Animator anim;

	public AudioClip[] Mumbles;

	public void Mumble(int sound)
	{
		// An index past the end is clamped to the last clip, as the captain does.
		if (sound >= Mumbles.Length) sound = Mumbles.Length - 1;

		SoundManager.current.PlaySound (Mumbles [sound]);
		StopAllCoroutines ();
		StartCoroutine (_Talk (1.5f));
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
