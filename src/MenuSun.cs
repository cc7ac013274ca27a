using UnityEngine;

public class MenuSun : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	// Fixed 0.1 degrees per frame, so spin speed follows frame rate.
	transform.Rotate(new Vector3(0,0,0.1f));
	}
}
