/*
 * Scales a button with a sine pulse in Update and with a short click bounce coroutine. The
 * `isShowingClickEffect` flag stops the pulse while the bounce runs, and `defaultSize`, taken in
 * Awake, is the base for both.
 */
using UnityEngine;
using System.Collections;

public class Button : MonoBehaviour {
	Vector3 defaultSize = Vector3.zero;
	public bool Pulse;
	public float PulseSpeed = 1;
	public float PulseScale = 10;
	bool isShowingClickEffect;
	
	float frameNo;

	void Awake()
	{
		defaultSize = transform.localScale;
	}
	// Hiding the object stops a bounce part-way, so its flag and scale are put back here.
	void OnDisable()
	{
		if (isShowingClickEffect) {
			isShowingClickEffect = false;
			transform.localScale = defaultSize;
		}
	}
	void Update()
	{
		if (Pulse && !isShowingClickEffect) {
			frameNo += PulseSpeed;
			// The sine argument runs from 0 to 3 and then wraps. For example, `frameNo` = 30 gives
			// sin(1.5) ≈ 1.0, which adds 0.1 when `PulseScale` is 10.
			float scale = Mathf.Sin ((frameNo % 60) / 20f);
			transform.localScale = new Vector3 (defaultSize.x + scale / PulseScale, defaultSize.y + scale / PulseScale, defaultSize.z);
		}
	}
	public void ShowClickEffect()
	{
		StartCoroutine (ClickEffect ());
	}

	IEnumerator ClickEffect()
	{
		isShowingClickEffect = true;
		float stepSize = 0.02f;
		// Each round grows 8 × step and shrinks 4 × 2 × step, so it ends at the size it started.
		// The steps fall from 0.0111 to 0.0062 to 0.0034, and the bounce lasts 36 frames.
		for (int i = 0; i < 3; i++) {
			stepSize /= 1.8f;
			for (int j = 0; j < 8; j++) {
				transform.localScale += new Vector3 (stepSize, stepSize, 0);
				yield return null;
			}
			for (int j = 0; j < 4; j++) {
				transform.localScale -= new Vector3 (stepSize * 2, stepSize * 2, 0);
				yield return null;
			}
		}
		isShowingClickEffect = false;
		yield return null;
	}
}
