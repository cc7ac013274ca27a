/*
 * Provides a persistent full-screen sprite fade, created on first access from the Resources prefab
 * MenuTransition and faded in after every scene load. FadeIn and FadeOut move it to the camera's x
 * and y and set a flag that Update uses to change alpha.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuTransition : MonoBehaviour {
	private static MenuTransition _current;
	private bool _fadeOut;
	private bool _fadeIn;
	private SpriteRenderer spriteRenderer;

	public static MenuTransition current{
		get{
			if (_current == null) {
				GameObject go = Instantiate ((Resources.Load ("MenuTransition") as GameObject));
				_current = go.GetComponent<MenuTransition> ();
				_current.spriteRenderer = go.GetComponent<SpriteRenderer> ();
				SceneManager.sceneLoaded += _current.OnSceneLoaded;
				DontDestroyOnLoad (go);
			}
			return _current;
		}
	}

	void OnSceneLoaded(Scene _scene, LoadSceneMode _mode){
		FadeIn ();
	}

	public void FadeIn(){
		this.transform.localPosition = new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
		_fadeOut = false;
		_fadeIn = true;
	}

	public void FadeOut(){
		this.transform.localPosition = new Vector3 (Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
		_fadeIn = false;
		_fadeOut = true;
	}

	void Update(){
		if (_fadeIn) {
			Color c = spriteRenderer.color;
			// Alpha falls by 2 per second, so a full fade-in takes 0.5 s; fade-out rises by 3 per
			// second, about 0.33 s.
			c.a -= Time.deltaTime * 2;
			spriteRenderer.color = c;
			if (c.a <= 0) {
				_fadeIn = false;
			}
		}
		if (_fadeOut) {
			Color c = spriteRenderer.color;
			c.a += Time.deltaTime * 3;
			c.a = Mathf.Clamp (c.a, 0, 1);
			spriteRenderer.color = c;
			if (c.a >= 1) {
				_fadeOut = false;
			}
		}
	}

}
