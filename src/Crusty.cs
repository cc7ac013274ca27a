/*
 * Animates Crusty only by swapping sprites on its SpriteRenderer and by toggling child objects
 * (mouth, snore bubble and eyebrows) for sleep, with sounds on its own AudioSource. Each action
 * starts a coroutine that loops on elapsed time and ends in Idle, which stops all coroutines,
 * hides the sleep parts and shows `TalkSprites[0]`. Awake records the rest positions of the
 * eyebrows, which _Sleep restores at its start, so `Eyebrows` needs at least two entries.
 */
using UnityEngine;
using System.Collections;

public class Crusty : MonoBehaviour {
	SpriteRenderer spriteRenderer;
	AudioSource audioSource;

	public Sprite[] LaughingSprites;

	public Sprite[] TalkSprites;
	public Sprite[] AngryTalkSprites;

	public AudioClip[] Mumbles;
	public AudioClip[] LaughSounds;
	public AudioClip SnoreSound;

	public Sprite SleepSprite;
	public GameObject Mouth;
	public GameObject Bubble;
	public GameObject[] Eyebrows;

	public Sprite AngryFace;
	Vector3[] eyebrowPositions;

	// Use this for initialization
	void Awake () 
	{
		eyebrowPositions = new Vector3[] { Eyebrows[0].transform.localPosition, Eyebrows[1].transform.localPosition };
		spriteRenderer = GetComponent<SpriteRenderer> ();
		audioSource = GetComponent<AudioSource> ();
        audioSource.volume = SoundManager.current.SoundVolume / 100f;
    }

	/// <summary>
	/// The argument is the total sleep time, not a delay before sleeping.
	/// </summary>
	public void Sleep(float delay)
	{
		StartCoroutine (_Sleep (delay));
	}
	IEnumerator _Sleep(float duration)
	{
		Mouth.SetActive (true);
		Bubble.SetActive (true);
		Eyebrows[0].SetActive (true);
		Eyebrows[1].SetActive (true);
		Mouth.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		Bubble.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		// A sleep cut short leaves the eyebrows part-way down, so each starts from its place.
		Eyebrows[0].transform.localPosition = eyebrowPositions[0];
		Eyebrows[1].transform.localPosition = eyebrowPositions[1];

		float starttime = Time.time;



		// One snore cycle plays the clip, waits 0.5 s, breathes out over 25 frames, holds for 1.2
		// s, breathes in over 25 frames and waits 1 s. Over 25 frames the mouth goes from 0.7 to
		// 0.45 wide and 0.5 tall, and the bubble goes from 0.5 to 0.75.
		while ((Time.time - starttime) < duration) {
			audioSource.clip = SnoreSound;
			audioSource.Play();
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 25; i++) {
				// Checking the time on each frame lets the animation stop mid-breath once the
				// duration has passed.
				if ((Time.time - starttime) < duration) {
					Eyebrows[0].transform.position -= new Vector3 (0, 0.001f, 0);
					Eyebrows[1].transform.position -= new Vector3 (0, 0.001f, 0);
					Mouth.transform.localScale -= new Vector3 (0.01f, 0.008f, 0);
					Bubble.transform.localScale += new Vector3 (0.01f, 0.01f, 0);
					yield return null;
				}
			}
			yield return new WaitForSeconds(1.2f);
			for (int i = 0; i < 25; i++) {
				if ((Time.time - starttime) < duration) {
					Eyebrows[0].transform.position += new Vector3 (0, 0.001f, 0);
					Eyebrows[1].transform.position += new Vector3 (0, 0.001f, 0);
					Mouth.transform.localScale += new Vector3 (0.01f, 0.008f, 0);
					Bubble.transform.localScale -= new Vector3 (0.01f, 0.01f, 0);
					yield return null;
				}
			}
			if ((Time.time - starttime) < duration) {
				yield return new WaitForSeconds(1);
			}
		}

		audioSource.Stop ();
		Idle ();
	}

	public void Laugh(int index)
	{
		audioSource.clip = LaughSounds [index];
		audioSource.Play ();
		// Indices 0–2 also animate. A higher index with a clip only plays the sound.
		switch (index) {
		case 0:
		
			StartCoroutine(_Laugh(1.6f));
			break;
		case 1:

			StartCoroutine(_Laugh(1f));
			break;
		case 2:
		
			StartCoroutine(_Laugh(1f));
			break;
		}
	}

	IEnumerator _Laugh(float duration)
	{
		float starttime = Time.time;


		while ((Time.time - starttime) < duration) {
			// The sprites play forward and then back, 0.03 s each, so the sprites at both ends
			// show twice in a row.
			for (int i = 0; i < LaughingSprites.Length; i++) {
				if ((Time.time - starttime) < duration) {
					spriteRenderer.sprite = LaughingSprites [i];
					yield return new WaitForSeconds (0.03f);
				}
			}

			for (int i = LaughingSprites.Length; i > 0; i--) {
				if ((Time.time - starttime) < duration) {
					spriteRenderer.sprite = LaughingSprites [i - 1];
					yield return new WaitForSeconds (0.03f);
				}
			}
		}
		
		
		Idle ();
		yield return null;
	}

	public void Gray()
	{
		Color newColor = spriteRenderer.color;
		// Alpha is set to 0.5 rather than halved, so repeated calls change nothing.
		newColor.a = 0.5f;
		spriteRenderer.color = newColor;
	}

	/// <summary>
	/// Like Idle, but ends on the angry face.
	/// </summary>
	public void AngryIdle()
	{
		StopAllCoroutines ();
		Mouth.SetActive (false);
		Bubble.SetActive (false);
		Eyebrows[0].SetActive (false);
		Eyebrows[1].SetActive (false);
		spriteRenderer.sprite = AngryFace;
	}

	public void Idle()
	{
		StopAllCoroutines ();
		Mouth.SetActive (false);
		Bubble.SetActive (false);
		Eyebrows[0].SetActive (false);
		Eyebrows[1].SetActive (false);
		spriteRenderer.sprite = TalkSprites[0];
	}

	public void Mumble(int index, bool angry)
	{
		audioSource.clip = Mumbles [index];
		audioSource.Play ();
		// Each index 0–4 has its own talk length. Any other index that has a clip plays it with no
		// mouth movement.
		switch (index) {
		case 0:
			
			StartCoroutine(_Mumble(1.6f, angry));
			break;
		case 1:
			
			StartCoroutine(_Mumble(1.2f, angry));
			break;
		case 2:
			
			StartCoroutine(_Mumble(1.6f, angry));
			break;
		case 3:
			StartCoroutine(_Mumble(2.3f, angry));
			break;
		case 4:
			StartCoroutine(_Mumble(2.6f, angry));
			break;

		}
	}

	IEnumerator _Mumble(float duration, bool angry)
	{
		float starttime = Time.time;
		
		while ((Time.time - starttime) < duration) {
						
			// The forward pass starts at 1 and skips the closed mouth. The backward pass returns
			// to index 0. `AngryTalkSprites` is read with the same indices, so it needs as many
			// entries as `TalkSprites`.
			for (int i = 1; i < TalkSprites.Length; i++) {
				if ((Time.time - starttime) < duration) {
					if(angry) spriteRenderer.sprite = AngryTalkSprites [i];else
					spriteRenderer.sprite = TalkSprites[i];
					yield return new WaitForSeconds (0.08f);
				}
			}

			for (int i = TalkSprites.Length; i > 0; i--) {
				if ((Time.time - starttime) < duration) {
					if(angry) spriteRenderer.sprite = AngryTalkSprites [i - 1];else
					spriteRenderer.sprite = TalkSprites[i - 1];
					yield return new WaitForSeconds (0.08f);
				}
			}
		}
		


		Idle ();
		yield return null;
	}

	/// <summary>
	/// Reads the same two-character token scripts as the captain, for example "e4" is sprite 3 for
	/// 0.4 s. Here "s" shows the closed mouth instead of using an animator.
	/// </summary>
	IEnumerator _Spell(string input)
	{
		string[] parts = input.Split(" "[0]);
		
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i].Length == 2)
			{
				
				string Letter = parts[i].Substring(0, 1);
				int Duration = JMUtil.StrToInteger(parts[i].Substring(1, 1), 0);
				if (Duration > 0 && Letter != null)
				{
					switch (Letter)
					{
					case "s":
						spriteRenderer.sprite = TalkSprites[0];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "a":
						spriteRenderer.sprite = TalkSprites[1];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "u":
						spriteRenderer.sprite = TalkSprites[2];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "e":
						spriteRenderer.sprite = TalkSprites[3];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "o":
						spriteRenderer.sprite = TalkSprites[4];
						yield return new WaitForSeconds(Duration / 10f);
						break;
					}
				}
			}
		}
		Idle ();
	}
}
