/*
 * Keeps a sprite hidden, then after StartDelay flashes it again and again in a short growing,
 * spinning burst, with a random 3 to 8.4 second pause between bursts.
 */
using UnityEngine;
using System.Collections;

public class Sparkle : MonoBehaviour {

	public float StartDelay;	
	float SparkleSize=0.3f;
	// Use this for initialization
	void Start () {
	GetComponent<Renderer>().enabled=false;
	StartCoroutine(Spark());
	}

	IEnumerator Spark()
	{	
		yield return new WaitForSeconds(StartDelay);
		while (this.gameObject.activeSelf)
		{
		transform.localScale=new Vector3(SparkleSize,SparkleSize,1);
		GetComponent<Renderer>().enabled=true;
		for (int i=0;i<20;i++)
		  {
			// Twenty steps grow the scale from 0.3 to 0.87 and rotate it 80 degrees in all before
			// the sprite hides.
			transform.localScale=new Vector3(SparkleSize+(i*0.03f),SparkleSize+(i*0.03f),1);
			transform.Rotate(new Vector3(0,0,4));
			yield return new WaitForSeconds(0.01f);
		  }
		GetComponent<Renderer>().enabled=false;
		yield return new WaitForSeconds(Random.Range(3f,8.4f));
		
		}
	yield return null;
	}
}
