/*
 * Sways a UI leaf gently around its starting rotation and swings it harder while something moves
 * it. Update estimates velocity from the position change each frame. When the leaf starts moving,
 * Update stops the idle Animate coroutine and runs MovingAnimation, which restarts Animate once a
 * swing cycle ends with the leaf at rest.
 */
using UnityEngine;
using System.Collections;

public class MovingLeaf : MonoBehaviour {

	RectTransform rect;

	Transform myTransform;
	Vector3 _lastPosition;
	float _lastTime;
	Vector3 _defaultRotation;

	Vector3 _velocity;

	bool isMoving;
	// Use this for initialization
	void Awake () {
		rect=GetComponent<RectTransform>();

		_defaultRotation=rect.rotation.eulerAngles;
		myTransform=transform;
		_lastPosition=myTransform.position;
		isMoving=false;
		StartCoroutine(Animate());
	}
	
	// Update is called once per frame
	void Update () {
		// Velocity is the position change over the frame time; any nonzero component counts as
		// moving.
		_velocity = (myTransform.position - _lastPosition) / Time.deltaTime;
		_lastPosition = myTransform.position;
	
		if (_velocity.x!=0 || _velocity.y!=0){
			if (!isMoving) {
				// Stopping all coroutines ends the idle sway, so the two coroutines never write
				// the rotation at the same time.
				StopAllCoroutines();
				isMoving=true;
				StartCoroutine(MovingAnimation());
			}
		}
	}


	IEnumerator MovingAnimation()
	{	
	// Repeats the swing while the leaf moves, as Update starts it; idle sway resumes afterwards.
	while (_velocity.x!=0 || _velocity.y!=0)
	{
		// One cycle swings to 12 degrees above rest over 9 frames, back over 30, up to 8 degrees
		// over 50 and back over 80: 169 frames, with velocity checked only between cycles.
		float _target= _defaultRotation.z+12;
		float _start=rect.rotation.eulerAngles.z;
		for (int i=1;i<10;i++)
		{			
			float _new = Mathf.Lerp(_start,_target,(i/10f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}	
		for (int i=0;i<30;i++)
		{			
			float _new = Mathf.SmoothStep(_target,_defaultRotation.z,(i/30f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}
		
		_target= _defaultRotation.z+8;
		
		for (int i=0;i<50;i++)
		{			
			float _new = Mathf.SmoothStep(_defaultRotation.z,_target,(i/50f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}
		
		for (int i=0;i<80;i++)
		{			
			float _new = Mathf.SmoothStep(_target,_defaultRotation.z,(i/80f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}
		
		}//end is moving
		
		isMoving=false;
		StartCoroutine(Animate());
		yield return null;
	}
	
	IEnumerator Animate()
	{
	while (true)
	{
		float _target= _defaultRotation.z+Random.Range(2f,7f);
		float _start=rect.rotation.eulerAngles.z;
		for (int i=0;i<100;i++)
		{			
			float _new = Mathf.SmoothStep(_start,_target,(i/100f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}
		for (int i=0;i<100;i++)
		{			
			// This returns to the angle the sway began from, not to the default, and each round
			// picks a fresh random target of 2 to 7 degrees.
			float _new = Mathf.SmoothStep(_target,_start,(i/100f));	
			Vector3 _newrot=_defaultRotation;
			_newrot.z=_new;
			rect.rotation=Quaternion.Euler(_newrot);
			
			yield return null;
		}
		yield return null;
	}
	}
}
