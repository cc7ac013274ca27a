/*
 * Gives a UI object an idle pulse and a one-shot click bounce, both scaled around the scale
 * captured in Awake; the pulse pauses while a bounce plays.
 */
using UnityEngine;
using System.Collections;

public class JMButton : MonoBehaviour {
	public bool Pulse;
	private bool isShowingClickEffect;
	private float frameNo;
	private Vector3 defaultSize = Vector3.zero;
	public float PulseSpeed = 1f;
	public float PulseScale = 10f;

	void Awake() {
		defaultSize = transform.localScale;
	}

	// Hiding the object stops a bounce part-way, so its flag and scale are put back here.
	void OnDisable() {
		if (isShowingClickEffect) {
			isShowingClickEffect = false;
			transform.localScale = defaultSize;
		}
	}

	void Update() {
		if (Pulse && !isShowingClickEffect) {
			frameNo += PulseSpeed;
			// The sine's argument spans 0 to 3 radians, so it stays between 0 and 1 and the scale
			// only grows: with PulseScale 10 it peaks near +0.1.
			float sine = Mathf.Sin((frameNo % 60f) / 20f);
			transform.localScale = new Vector3(defaultSize.x + (sine / PulseScale), defaultSize.y + (sine / PulseScale), defaultSize.z);
		}
	}

	public void ShowClickEffect() {
		StartCoroutine(ClickEffect());
	}

	private IEnumerator ClickEffect() {
		isShowingClickEffect = true;
		float stepSize = 0.02f;
		// Three shrinking bounces with the step divided by 1.8 each round; eight steps up and four
		// double steps down cancel, ending at the start scale.
		for (int j = 0; j < 3; j++)
		{
			stepSize /= 1.8f;
			for (int i = 0; i < 8; i++) {
				transform.localScale = transform.localScale + new Vector3(stepSize, stepSize, 0f);
				yield return null;
			}
			for (int i = 0; i < 4; i++) {
				transform.localScale = transform.localScale - new Vector3(stepSize * 2f, stepSize * 2f, 0f);
				yield return null;
			}
		}
		isShowingClickEffect = false;
		yield return null;
	}
}
