/*
 * Plays the jewel-land sound each time a 2D collision starts on this object.
 */
using UnityEngine;

public class SpinFlippter : MonoBehaviour {

	void OnCollisionEnter2D(Collision2D coll){
		SoundManager.current.PlayJewelLandSound();
	}
}
