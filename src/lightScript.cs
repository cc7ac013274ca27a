using UnityEngine;

public class lightScript : MonoBehaviour {

	bool Impact;   
	public float Sqr;

	void Start ()
	{
		Impact = true;   
		gameObject.GetComponent<Light>().intensity = 7f;   
		// Signed square of the starting intensity: 7 gives 49, so Update fades the light by about
		// 17.6 a second.
		Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * (gameObject.GetComponent<Light>().intensity < 0 ? -1 : 1);   
	}

	void Update ()
	{
		if (Impact) 
		{
            gameObject.GetComponent<Light> ().intensity -= Time.deltaTime * Sqr * 0.36f;
			if (gameObject.GetComponent<Light> ().intensity <= 0) 
			{
				Destroy (gameObject);
			}			
		}
    }
}
