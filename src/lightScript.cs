using UnityEngine;

public class lightScript : MonoBehaviour {

	bool Impact;   
	public float Sqr;

	void Start ()
	{
		Impact = true;   
		gameObject.GetComponent<Light>().intensity = 7f;   
		// Signed square of the starting intensity: 7 gives 49, which sets how fast Update fades
		// the light.
		Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * (gameObject.GetComponent<Light>().intensity < 0 ? -1 : 1);   
	}

	void Update ()
	{
		if (Impact) 
		{
            gameObject.GetComponent<Light> ().intensity -= 1 / Time.deltaTime * Sqr * 0.0001f;
			if (gameObject.GetComponent<Light> ().intensity <= 0) 
			{
				Destroy (gameObject);
			}			
		}
    }
}
