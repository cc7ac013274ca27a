/*
 * Loops a snore on the map screen for as long as the object is active. Each cycle plays the clip
 * at the current volume and shrinks the mouth and chest while growing the bubble over 50 frames.
 * It holds for 1 s, reverses over 50 frames and waits 1 s. Equal steps each way return every scale
 * to its start.
 */
using UnityEngine;
using System.Collections;

public class CrustyMap : MonoBehaviour {
	public GameObject Chest;
	public GameObject Bubble;
	public GameObject Mouth;

	private AudioSource snoreSound;

	// Use this for initialization
	void Awake () 
	{
		snoreSound = GetComponent<AudioSource> ();
	}
	// Use this for initialization
	void Start () {
		StartCoroutine (Sleep ());
	}


	IEnumerator Sleep()
	{
		while (true) {

            
            // Volume is read on every loop, so a changed setting applies to the next snore.
            snoreSound.volume = SoundManager.current.SoundVolume / 100f;
			snoreSound.Play ();
			yield return new WaitForSeconds (0.3f);
			for (int i = 0; i < 50; i++) {
				Mouth.transform.localScale -= new Vector3 (0.01f, 0.01f, 0);
				Chest.transform.localScale -= new Vector3 (0.001f, 0.001f, 0);
				Bubble.transform.localScale += new Vector3 (0.01f, 0.01f, 0);
				yield return null;
			}
			yield return new WaitForSeconds (1);
			for (int i = 0; i < 50; i++) {
				Mouth.transform.localScale += new Vector3 (0.01f, 0.01f, 0);
				Chest.transform.localScale += new Vector3 (0.001f, 0.001f, 0);
				Bubble.transform.localScale -= new Vector3 (0.01f, 0.01f, 0);
				yield return null;
			}
			yield return new WaitForSeconds (1);
		}
	}
}
