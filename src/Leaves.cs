/*
 * A leaf blocker on the grid that plays its effect and sound when hit and then removes itself.
 */
using UnityEngine;

public class Leaves : MonoBehaviour {
	
    public GameObject DestroyEffect;
   
    public int HitLives = 1;
   	public int column; //this leaf position
   	public int row; //this leaf position
	
	public AudioClip DestroySound;
	
	public void SetLocation(int _column, int _row) {
		column = _column;
		row = _row;
	}
	
	//virtual calls allow other lower classes to overide 
	public virtual void OnHit (Jewel jewel, int powerup) {
	
	if (DestroyEffect) { 
	// Moving the effect to the leaf's parent keeps it showing after this object is destroyed.
	DestroyEffect.transform.parent=transform.parent;
	DestroyEffect.transform.rotation=Quaternion.Euler(new Vector3(0,0,0));
	DestroyEffect.SetActive(true);
	}
	SoundManager.current.PlayLeafDestroySound();
	
	// With more than one life, it asks GameManager for a new "Leaves" item at the same cell before
	// this one goes.
	if (HitLives>1) {
	  GameManager.current.AddItem("Leaves",column,row);  
	  Destroy(this.gameObject);
	}
	else
	  Destroy(this.gameObject);
	}
}
