using UnityEngine;
using System.Collections;

/// <summary>
/// Points that pop up where jewels were scored. PoolManager keeps 100 of them and reuses any whose
/// object is inactive, so each one hides itself after ShowTime.
/// </summary>
public class JewelScore : MonoBehaviour {
	public TextMesh ScoreText;
	public float ShowTime = 0.8f;
	public GameObject MyGameObject;

	void Awake () {
		MyGameObject = gameObject;
	}

	public void setScore (int score) {
		ScoreText.text = score.ToString ();
	}

	// setScore runs while the object is still inactive, so the timer starts when it is shown.
	void OnEnable () {
		StartCoroutine (Hide ());
	}

	IEnumerator Hide () {
		yield return new WaitForSeconds (ShowTime);
		MyGameObject.SetActive (false);
	}
}
