using UnityEngine;
using System.Collections;

/// <summary>
/// Drifts horizontally between x of -7 and 7, wrapping to the far side when Loop is set, and can
/// bob vertically via Float.
/// </summary>
public class Bottle : MonoBehaviour {

	public bool LeftDirection=true;
  	public bool Loop=true;
	public float Speed=1;
	public bool AllowMove;
	public bool AllowFloat;
	public int FloatSeed;
	
	void Start()
	{	
	if (AllowFloat)
	StartCoroutine(Float()); 
	}
		
	// Update is called once per frame
	void Update () {
	if (AllowMove)
	{
		if (LeftDirection)
		{
		 // Moving left stops at x -7; with Loop it jumps to x 12, so it re-enters from offscreen
		 // right.
		 if (transform.position.x>-7)
		 transform.position=new Vector3(transform.position.x-(Speed*Time.deltaTime),transform.position.y,transform.position.z);
		 else
		 if (Loop)
		 transform.position=new Vector3(12,transform.position.y,transform.position.z);
		 
		}
		else
		{
		 if (transform.position.x<7)
		 transform.position=new Vector3(transform.position.x+(Speed*Time.deltaTime),transform.position.y,transform.position.z);
		 else
  		 if (Loop)
		 transform.position=new Vector3(-12,transform.position.y,transform.position.z);
		 
		}
	}
	}	
	
	/// <summary>
	/// One bob cycle is 10 steps up then 10 down of 0.01 each, 0.05 seconds apart, about one second
	/// per cycle.
	/// </summary>
	IEnumerator Float()
	{
	 bool floating=true;
	while (floating){
		int StartPos=0;
		// FloatSeed only shortens the first rise and fall alike so several bottles bob out of step;
		// it is cleared after one use.
		if (FloatSeed>0){
			StartPos=FloatSeed;
			FloatSeed=0;
		}
	 for (int i=StartPos;i<10;i++)
	 {
	 	transform.position=new Vector3(transform.position.x,transform.position.y+0.01f,transform.position.z);
	 	yield return new WaitForSeconds(0.05f);	 	
	 }
	 for (int i=StartPos;i<10;i++)
	 {	 	
	 	transform.position=new Vector3(transform.position.x,transform.position.y-0.01f,transform.position.z);
	 	yield return new WaitForSeconds(0.05f);
	 }
	}//end while
	yield return null;
	}//end function
}
