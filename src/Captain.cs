/*
 * Drives the captain's face through an Animator, through direct sprite swaps and through voice
 * clips on its own AudioSource. Spoken lines pair a clip with a Spell script: a space-separated
 * list of two-character tokens, where the letter picks a mouth sprite and the digit gives tenths
 * of a second. Spell, Talk and Idle call StopAllCoroutines, so a new action replaces the one
 * running. Every action ends in Idle, which turns the animator back on and clears stale triggers.
 * Init is guarded and is called again from many entry points.
 */
using UnityEngine;
using System.Collections;

public class Captain : MonoBehaviour {
	public Animator anim;
	private AudioSource audioSource;

	public UnityEngine.AudioClip[] LaughSounds;
	public UnityEngine.AudioClip[] AngrySounds;
	public UnityEngine.AudioClip[] Mumbles;
	public AudioClip Hurray;
	public AudioClip Incredible;
	public AudioClip JollyGood;
	public AudioClip LandLover;
	public AudioClip ShiverMeTimbers;
	public AudioClip Sigh;
	public AudioClip SuchSkill;
	public AudioClip Good;
	public AudioClip Right;
	public AudioClip AhoyThere;
	public AudioClip WellThen;
	public AudioClip[] Aha;
	public AudioClip AhLetsGo;
	public AudioClip OffWeGoNow;

	// Spell
	public GameObject[] Blinks;
	SpriteRenderer spriteRenderer;
	public Sprite[] TalkingSprites;
	public Sprite[] LaughingSprites;

	// Use this for initialization
	void Awake () 
	{
		Init ();
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		// `audioSource` is assigned in Init, which Awake calls.
		if (audioSource.isPlaying) {
			audioSource.Stop();
		}
	}

	void Init()
	{
		// The sprite renderer and audio source are fetched whether or not anim was set in the
		// Inspector.
		if (anim == null) anim = GetComponent<Animator>();
		// The guard on `audioSource` makes repeated Init calls cheap. Volume is kept 0–100 in
		// SoundManager and scaled here to 0–1.
		if (audioSource == null) {
			spriteRenderer = GetComponent<SpriteRenderer>();
			audioSource = GetComponent<AudioSource>();
			audioSource.volume = SoundManager.current.SoundVolume / 100f;
		}
	}

	IEnumerator Demo()
	{
		yield return new WaitForSeconds(2);
		SayAhLetsGo();
		yield return new WaitForSeconds(2);
		OnLevelCompleted(2);
		yield return null;
	}

	public void Spell(string input, bool laugh)
	{
		StopAllCoroutines ();
		anim.ResetTrigger ("talk");
		anim.ResetTrigger ("idle");
		// The animator is switched off so that it does not drive the sprites _Spell sets directly
		// on the SpriteRenderer.
		anim.enabled = false;
		StartCoroutine (_Spell (input, laugh));
	}

	IEnumerator _Spell(string input, bool laugh)
	{
		// `" "[0]` is the space character, so the script is split on single spaces.
		string[] parts = input.Split(" "[0]);

		for (int i = 0; i < parts.Length; i++)
		{
			// Only exact two-character tokens act. For example, "a5" shows an open mouth for 0.5
			// s. A letter with no case, such as "b3", is passed over with no wait.
			if (parts[i].Length == 2)
			{
				for (int j = 0; j < Blinks.Length; j++) { Blinks[j].SetActive(false); }

				string Letter = parts[i].Substring(0, 1);
				int Duration = JMUtil.StrToInteger(parts[i].Substring(1, 1), 0);
				// A digit that yields 0 gives no wait, so the token is skipped.
				if (Duration > 0 && Letter != null)
				{
					switch (Letter)
					{
					// "s" briefly turns the animator back on to play idle, then turns it off again
					// for the tokens that follow.
					case "s":
						anim.enabled = true;
						anim.ResetTrigger("idle");
						anim.ResetTrigger("talk");
						anim.ResetTrigger("laugh");
						anim.SetTrigger("idle");
						yield return new WaitForSeconds(Duration / 10f);
						anim.enabled = false;
						break;
						
					case "a":
						anim.enabled = false;
						if(laugh) spriteRenderer.sprite = LaughingSprites[0]; else
							spriteRenderer.sprite = TalkingSprites[1];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "u":
						anim.enabled = false;
						if(laugh) spriteRenderer.sprite = LaughingSprites[1]; else
						spriteRenderer.sprite = TalkingSprites[2];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					case "e":
						anim.enabled = false;
						if(laugh) spriteRenderer.sprite = LaughingSprites[2]; else
						spriteRenderer.sprite = TalkingSprites[3];
						yield return new WaitForSeconds(Duration / 10f);
						break;
						
					// "o" has no laughing sprite and always uses `TalkingSprites[4]`. Laughing
					// scripts use only a, u and e.
					case "o":
						anim.enabled = false;
						spriteRenderer.sprite = TalkingSprites[4];
						yield return new WaitForSeconds(Duration / 10f);
						break;
					}
				}
			}
		}

		// After the last token, control goes back to the animator.
		anim.enabled = true;
		Idle ();
		yield return null;
	}

	public void SayAha(int index)
	{
		if (index == 0) {
			SoundManager.current.PlaySound(Aha[0]);
			Spell("e1 a5", false);
		}
		
		if (index == 1) {
			SoundManager.current.PlaySound(Aha[1]);
			Spell("e1 a9", false);
		}
	}
	public void RandomLaugh()
	{
		anim.enabled = true;
		// The integer Random.Range excludes its upper bound, so r is 0 to 3, one value for each
		// laugh.
		int r = Random.Range(0, 4);
		if (r == 0) LaughShort ();
		if (r == 1) LaughLong ();
		if (r == 2) LaughHarHarHar ();
		if (r == 3) LaughHoHo ();
	}

	public void LaughShort()
	{
		PlaySound (LaughSounds [0]);
		// The laugh trigger runs for the given seconds, and then Idle stops every coroutine.
		StartCoroutine (_Laugh (0.6f));
	}

	public void LaughLong()
	{
		PlaySound (LaughSounds [1]);
		StartCoroutine (_Laugh (1f));
	}

	public void LaughHarHarHar()
	{
		PlaySound (LaughSounds [2]);
		StartCoroutine (_Laugh (1.6f));
	}

	public void LaughHoHo()
	{
		PlaySound (LaughSounds [3]);
		// This laugh animates through Spell with the laughing sprites instead of the laugh
		// trigger.
		Spell ("a1 u2 e5", true);
	}

	public void SayAhLetsGo()
	{
		PlaySound (AhLetsGo);
		Spell ("a3 e2 u6", false);
	}

	public void SayOffWeGoNow()
	{
		PlaySound (OffWeGoNow);
		Spell ("a1 e2 u4 o3 s2", false);
	}

	public void SayWellThen()
	{
		PlaySound (WellThen);
		Spell ("u2 e4", false);
	}

	public void SayAhoyThere()
	{
		PlaySound (AhoyThere);
		Spell ("a2 u2 e3", false);
	}

	public void SayRight()
	{
		PlaySound (Right);
		Spell ("e1 a4 e1", false);
	}

	/// <summary>
	/// The idle trigger is reset before talking so that a pending idle cannot cut the talk
	/// animation short.
	/// </summary>
	void Talk(float duration)
	{
		Init ();
		StopAllCoroutines ();
		anim.ResetTrigger ("idle");
		StartCoroutine (_Talk (duration));
	}

	IEnumerator _Talk(float duration)
	{
		Init ();
		anim.SetTrigger ("talk");
		yield return new WaitForSeconds (duration);
		anim.ResetTrigger ("talk");
		anim.ResetTrigger ("idle");
		Idle ();
		yield return null;
	}

	IEnumerator _Laugh(float duration)
	{
		Init ();
		anim.SetTrigger ("laugh");
		yield return new WaitForSeconds (duration);
		Idle ();
		yield return null;
	}

	public void Idle()
	{
		StopAllCoroutines ();
		Init ();
		anim.enabled = true;
		// A sigh cut short leaves the animator slowed, so idle plays at full speed again.
		anim.speed = 1;
		// All three triggers are reset before idle is set, so none of them fires on a later
		// transition.
		anim.ResetTrigger ("idle");
		anim.ResetTrigger ("talk");
		anim.ResetTrigger ("angry");
		anim.SetTrigger ("idle");
	}

	public void StopSounds()
	{
		audioSource.Stop ();
	}

	public void Angry()
	{
		Init ();
		// Angry does not stop running coroutines, and its sound goes through SoundManager instead
		// of this object's source.
		StartCoroutine (_Angry ());
	}
	IEnumerator _Angry()
	{
		anim.ResetTrigger ("idle");
		anim.SetTrigger ("angry");

		SoundManager.current.PlaySound (AngrySounds[0]);


		yield return null;
	}

	public void OnLevelCompleted(int stars)
	{
		Init ();
		StartCoroutine (_OnLevelCompleted (stars));
	}

	IEnumerator _OnLevelCompleted(int stars)
	{
		anim.ResetTrigger ("idle");
		int rnd;
		// One star talks, and half the time it slows the animator to 0.2 for 1.9 s with a sigh.
		// Two stars laugh or cheer. Three stars pick one of five lines and then always laugh for
		// 1.5 s. Any other value goes straight to idle.
		switch (stars) {
		case 1: 
			anim.SetTrigger ("talk");
			rnd = Random.Range(0, 2);
			if (rnd == 0)
			{
				anim.speed = 0.2f;
				yield return new WaitForSeconds(0.4f);
				PlaySound(Sigh);
				yield return new WaitForSeconds(1.5f);
				anim.speed = 1;			
			}
			else
			{
				PlaySound(LandLover);
				yield return new WaitForSeconds(1.2f);
			}
			break;
		case 2:
			rnd = Random.Range(0, 2);
			if (rnd == 0) {
				anim.SetTrigger("laugh");
				PlaySound (LaughSounds [0]);
				yield return new WaitForSeconds (0.7f);
			}
			if (rnd == 1) {
				anim.SetTrigger ("hurray");
				PlaySound (Hurray);
				yield return new WaitForSeconds (0.8f);
			}
			break;
		case 3:
			rnd = Random.Range(0, 5);
			// INCREDIBLE!
			if (rnd == 0)
			{
				anim.SetTrigger("talk");
				PlaySound(Incredible);
				yield return new WaitForSeconds(1.0f);
			}
			// JOLLY GOOD!
			if (rnd == 1)
			{
				anim.SetTrigger("talk");
				PlaySound(JollyGood);
				yield return new WaitForSeconds(1.3f);
			}
			
			// SHIVER ME TIMBERS!
			if (rnd == 2)
			{
				anim.SetTrigger("talk");
				PlaySound(ShiverMeTimbers);
				yield return new WaitForSeconds(1.3f);
			}
			// SUCH SKILL!
			if (rnd == 3)
			{
				anim.SetTrigger("talk");
				PlaySound(SuchSkill);
				yield return new WaitForSeconds(1.0f);
			}
			// GOOD!
			if (rnd == 4)
			{
				anim.SetTrigger("talk");
				yield return new WaitForSeconds(0.2f);
				anim.speed = 0.1f;
				PlaySound(Good);
				yield return new WaitForSeconds(1.1f);
				anim.speed = 1;	
            }

            PlaySound(LaughSounds[2]);
            anim.SetTrigger("laugh");
            yield return new WaitForSeconds(1.5f);
			break;
		}

		anim.SetTrigger ("idle");
		yield return null;
	}

	public void Mumble(int sound)
	{
		// Only the upper end is clamped. For example, 9 with seven clips becomes 6.
		if (sound >= Mumbles.Length) sound = Mumbles.Length - 1;

		SoundManager.current.PlaySound (Mumbles [sound]);
		float time = 1f;
		switch (sound) {
		case 0:
			time = 1.5f;
			break;
		case 1:
			time = 1.0f;
			break;
		case 2:
			time = 1.6f;
			break;
		case 3:
			// This clip gets a mouth script instead of a timed talk, so it returns before Talk
			// would stop the Spell coroutine.
			Spell("e1 a3 o2 e1 b3 e4 s5 e1 a8", false);
			return;
		case 4:
			time = 2.5f;
			break;
		case 5:
			time = 2.5f;
			break;
		case 6:
			time = 1.8f;
			break;
		}
		// Indices with no case talk for the default 1 s.
		Talk (time);
	}

	public void PlaySound (AudioClip sound)
	{
        // Volume is read again on every call, so a changed setting applies to the next clip.
        // Setting `clip` replaces whatever this source is playing.
        audioSource.volume = SoundManager.current.SoundVolume / 100f;
        audioSource.clip = sound;
		audioSource.Play ();
	}

}
