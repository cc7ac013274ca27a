/*
 * An enemy that takes three accepted hits to destroy and hops to a new grid cell after the
 * player's moves. Update watches GameManager's level move counter and starts _MoveAround, which
 * waits for the board to settle, updates the level's ghost grid, glides to the new cell and then
 * asks GameManager to check for remaining moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bug : Ghost {

	public SpriteRenderer _leftWingSpriteRenderer;
	public SpriteRenderer _rightWingSpriteRenderer;
	
	public Sprite[] _leftWingSprites;
	public Sprite[] _righttWingSprites;
	
	public GameObject[] Damages;
	public GameObject KillEffect;
	public GameObject DestroyBits;
	public GameObject HitEffect;
	
	private Transform MyTransform;	
	public AudioClip[] HitSounds;
	Animator _anim;
	
	protected bool isDestroyed=false;
	protected float LastHitTime=0;
	
	protected float NextMove;
	protected bool isMoving;
	protected float MoveInterval=7;
	private float moveSpeed=1;
	bool lastMoved=false;
	
	public int HitPoints = 3;
	
	/// <summary>
	/// Static, so every Bug shares it: the first bug to act on a changed count records it, and the
	/// others then see no change for that move.
	/// </summary>
	static int lastLevelMoveCount=0;
	// Use this for initialization
	void Awake () {
	MyTransform=transform;
	_anim=GetComponent<Animator>();
	}

	
	void Start()
	{
	NextMove=MoveInterval+Random.Range(0f,5.5f);
	// Recording the count here keeps bugs still until the player's first move of the level.
	lastLevelMoveCount=GameManager.current.LevelMoveStats;
	}
	
	void Update () {
		if(GameManager.current.GameMode!=GameManager.GameModes.Play) return;
		
		if (!GameManager.current.AllowMove) return;
		NextMove-=Time.deltaTime;
		NextMove=0;
		if (NextMove<=0 && GameManager.current.IsLanded && lastLevelMoveCount!=GameManager.current.LevelMoveStats)
		{
			// lastMoved alternates, so a bug whose flag is set only clears it, and it moves on a
			// later frame if the count is still unrecorded.
			if (!lastMoved){
				lastLevelMoveCount=GameManager.current.LevelMoveStats;
				MoveAround();		
				NextMove=MoveInterval+Random.Range(0f,5.5f);
				lastMoved=true;
			}
			else
				lastMoved=false;
		}
		
	}

	public override void OnHit(int powerup)
	{
  if (this.isMoving) return;
  if (this.isDestroyed) return;
  // Hits are ignored while flying, after destruction, for powerups other than 1 and 2, and within
  // 0.4 s of the last accepted hit.
  if (powerup != 1 && powerup != 2) return;
  if (this.LastHitTime > Time.time - 0.4f) return;
  LastHitTime = Time.time;

      // Three accepted hits: 3 drops to 2 with first-stage wings, 2 drops to 1 with second-stage
      // wings, and any other value explodes.
      if (HitPoints == 3)
      {
				SoundManager.current.PlaySound(HitSounds[1]);
        _leftWingSpriteRenderer.sprite = _leftWingSprites[0];
        _rightWingSpriteRenderer.sprite = _righttWingSprites[0];
        Damages[0].SetActive(true);        
        HitEffect.SetActive(true);

        HitPoints = 2;
        return;

      }

      if (HitPoints == 2)
      {
			SoundManager.current.PlaySound(HitSounds[0]);
        HitPoints = 1;

        Damages[0].SetActive(false);
        Damages[1].SetActive(true);        
        HitEffect.SetActive(true);
        
          this._leftWingSpriteRenderer.sprite = this._leftWingSprites[1];
          this._rightWingSpriteRenderer.sprite = this._righttWingSprites[1];
        
      }
      else
      {
        this.Explode();
      }
	}
	
	public void MoveAround() {
    if (GameManager.current.GameMode != GameManager.GameModes.Play) return;
    if (this.isDestroyed || isMoving) return;
    isMoving = true;
    
		StartCoroutine(_MoveAround());
	}
	
	IEnumerator _MoveAround()
	{
	//wait until is landed
		while (!GameManager.current.IsLanded) yield return null;
		
		//wait for the group movement to complete
		while (!GameManager.current.AllowMove) yield return null;
		
		//wait for the GameMode to be Play
		while (GameManager.current.GameMode!=GameManager.GameModes.Play) yield return null;
		
		Vector2 destination=GetDestination();
		
		
		// A negative x from GetDestination means no move; the bug only returns to idle and asks
		// for the no-moves check.
		if (destination.x>=0)  {
			_anim.ResetTrigger("Idle");
			_anim.SetBool("Fly", true);
			
			Vector2 _startPos=new Vector2(MyTransform.position.x,MyTransform.position.y);
				
			Vector2 diff=destination-_startPos;
			
			// Subtracting 90 points the sprite's up axis at the target: a destination straight to
			// the right gives an angle of 0 and a rotation of -90.
			float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg; 
			MyTransform.localRotation = Quaternion.Euler(0f, 0f, rot_z - 90);

			

			GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
			
			// The old cell is cleared using column and row before they are overwritten below; if
			// this ran after that, it would clear the new cell.
			GameManager.current.getLevel().SetGhostLocation(null, column, row);
					
			column = Mathf.FloorToInt(destination.x);
			row = Mathf.FloorToInt(destination.y);
			
			// Each axis steps by its own starting distance per second, so both axes arrive
			// together in about one second: 2 cells across and 1 up move at 2 and 1 units a
			// second.
			float xMoveSize=Mathf.Abs(transform.position.x-column);
			float yMoveSize=Mathf.Abs(transform.position.y-row);
			
			while (transform.position.x!=column || transform.position.y!=row) {
				Vector3 newPosition=new Vector3(transform.position.x,transform.position.y,0.5f);
				if (transform.position.x<column) {
					newPosition.x+=(moveSpeed*Time.deltaTime)*xMoveSize;
					if (newPosition.x>column) newPosition.x=column;
				}
				else if (transform.position.x>column) {
					newPosition.x-=(moveSpeed*Time.deltaTime)*xMoveSize;
					if (newPosition.x<column) newPosition.x=column;
				}
				
				if (transform.position.y<row) {
					newPosition.y+=(moveSpeed*Time.deltaTime)*yMoveSize;
					
					if (newPosition.y>row) newPosition.y=row;
				}
				else if (transform.position.y>row) {
					newPosition.y-=(moveSpeed*Time.deltaTime)*yMoveSize;
					if (newPosition.y<row) newPosition.y=row;
				}
				transform.position=newPosition;
				
				
				yield return null;
			}
			
			
			
		}
		
		
		_anim.SetBool("Fly", false);
		_anim.SetTrigger("Idle");
		
		isMoving = false;
	
		
		GameManager.current.CheckNoMoreMoves();
	
	yield return null;
	
	}
	protected void Explode() {
	if (this.isDestroyed) return;
    SoundManager.current.PlayHitFireSound();
    SoundManager.current.PlayBombExplosionSound();
    this.isDestroyed = true;
    
	// The effects are detached first so that they outlive this object when Destroy removes it.
	KillEffect.transform.parent=null;
    KillEffect.SetActive(true);
    
    DestroyBits.transform.parent=null;
    DestroyBits.SetActive(true);
      
      Destroy(gameObject);
	
	}

}
