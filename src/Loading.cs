/*
 * Keeps one persistent loading overlay, hidden at start, that static Show and Hide toggle; the
 * instance comes from Awake or else from a scene object named Loading.
 */
using UnityEngine;

public class Loading : MonoBehaviour {
	
	private static Loading instance=null;
	private bool IsInit;

	void Awake(){
		if (!IsInit) {
			DontDestroyOnLoad (this);
			instance = this;
			this.gameObject.SetActive(false);
		}
	}

	private void ShowLoading() {
		gameObject.SetActive (true);	
	}

	private void HideLoading() {
		gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Does nothing when no instance can be found.
	/// </summary>
	public static void Show() {
		if (getInstance () != null) {
			getInstance ().ShowLoading ();
		}
	}
	
	public static void Hide() {
		if (getInstance () != null) {
			getInstance ().HideLoading ();
		}
	}

	public static Loading getInstance() {
		if (instance == null) {
			GameObject go = GameObject.Find ("Loading");
			if (go) {
				instance = go.GetComponent<Loading>();
			}
		}
		return instance;
	}
}
