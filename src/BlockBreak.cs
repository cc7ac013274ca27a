/*
 * Scatters the rigidbody pieces of a broken block with a push and a spin as soon as it starts,
 * then hides the whole object four seconds later.
 */
using UnityEngine;
using System.Collections;

public class BlockBreak : MonoBehaviour {

	public Rigidbody2D[] RigidBodies;
	Transform myTransform;
	public float ExplosionTorque=200;
	public Vector2 ExplosionForce=new Vector2(0,150);
	// Use this for initialization
	void Start () {
		myTransform=transform;
		StartCoroutine(AddBreakEffect());	
	}
	
	IEnumerator AddBreakEffect()
	{
	for (int a=0;a<RigidBodies.Length;a++)
		{
	// The horizontal push grows with the piece's local x, so pieces right of centre fly right: x
	// 0.5 with random 1000 gives force (500, 150).
	RigidBodies[a].AddForceAtPosition(ExplosionForce+new Vector2((RigidBodies[a].transform.localPosition.x*Random.Range(500,1500)),0),
			new Vector2(myTransform.position.x,myTransform.position.y-2));
			
			
	RigidBodies[a].AddTorque(ExplosionTorque+Random.Range(100,1000));
	
		}
		
		yield return new WaitForSeconds(4);
		this.gameObject.SetActive(false);
	
	yield return null;
	
	}
}
