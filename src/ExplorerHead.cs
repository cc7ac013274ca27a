/*
 * Gives a talking head sprite-swap mouth movement. Mumble plays clip 0–4 and starts a timed loop
 * through `TalkSprites`. When the loop ends it calls Idle, which stops every coroutine and shows
 * the closed mouth, `TalkSprites[0]`.
 */
using UnityEngine;
using System.Collections;

public class ExplorerHead : MonoBehaviour {
	SpriteRenderer spriteRenderer;
	AudioSource audioSource;
	
	public Sprite[] TalkSprites;
	public AudioClip[] Mumbles;

	// Use this for initialization
	void Awake () {
		spriteRenderer = GetComponent<SpriteRenderer> ();
		audioSource = GetComponent<AudioSource> ();
        audioSource.volume = SoundManager.current.SoundVolume / 100f;
    }

	
	public void Idle()
	{
		StopAllCoroutines ();
		spriteRenderer.sprite = TalkSprites[0];
	}

	public void Mumble(int index)
	{
		audioSource.clip = Mumbles [index];
		audioSource.Play ();
		switch (index) {
		case 0:
			
			StartCoroutine(_Mumble(1.1f));
			break;
		case 1:
			
			StartCoroutine(_Mumble(1.2f));
			break;
		case 2:
			
			StartCoroutine(_Mumble(2.5f));
			break;
		case 3:
			StartCoroutine(_Mumble(1.6f));
			break;
		case 4:
			StartCoroutine(_Mumble(2f));
			break;
		}
	}


	/// <summary>
	/// The `delay` argument is the total talk time. The loop runs forward from sprite 1 and back to
	/// sprite 0, 0.08 s per sprite. It checks the time before each sprite so it stops mid-pass once
	/// the time runs out.
	/// </summary>
	IEnumerator _Mumble(float delay)
	{
		float starttime = Time.time;
		
		while ((Time.time - starttime) < delay) {
			
			for (int i = 1; i < TalkSprites.Length; i++) {
				if ((Time.time - starttime) < delay) {
					spriteRenderer.sprite = TalkSprites[i];
					yield return new WaitForSeconds (0.08f);
				}
			}
			
			for (int i = TalkSprites.Length; i > 0; i--) {
				if ((Time.time - starttime) < delay) {
					spriteRenderer.sprite = TalkSprites[i - 1];
					yield return new WaitForSeconds (0.08f);
				}
			}
		}
		
		
		
		Idle ();
		yield return null;
	}

}
