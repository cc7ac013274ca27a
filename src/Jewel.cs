/*
 * Runs one pooled board piece whose world x and y match its grid column and row: it falls cell by
 * cell under gravity, bounces when it settles, swaps on a swipe and plays its power-up when hit.
 * Update asks GetNextFallPosition for the next cell and starts Bounce when there is none. Swipe
 * hands off to SwipeJewel, which fires a power-up combination or asks the level for a match and
 * swaps back if there is none. OnHit scores the hit, then OnHitEffect plays the silver, gold, orb
 * or plain pop before Destroy deactivates the piece. While the static JewelLockIds is non-empty,
 * no piece moves.
 */
using UnityEngine;
using System.Collections;

public class Jewel : MonoBehaviour {
	/// <summary>
	/// Set true in OnEnable and false in OnDisable, so it follows the pooled object's active state.
	/// </summary>
	public bool IsActive;
	public string color = string.Empty;
	/// <summary>
	/// Downward speed a piece gets whenever it starts or restarts a fall, including after each lock
	/// on the board is released.
	/// </summary>
	private Vector3 startVelocity = new Vector3(0, -4, 0);
	public Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Upper bound on the length of velocity, applied with ClampMagnitude on every falling frame.
	/// </summary>
	private float maxVelocity = 11.8f;
	/// <summary>
	/// Direction of the silver line: true clears the row and false clears the column when the piece
	/// is hit with PowerUp 1.
	/// </summary>
	public bool Horizontal = true;
	/// <summary>
	/// Grid cell the piece is heading for or resting in. Update treats the piece as arrived only
	/// when its position equals these values exactly.
	/// </summary>
	public int column = -1;
	public int row = -1;
	public GameObject TimeBonus;
	/// <summary>
	/// Counts hits since the last swipe. Swipe resets it, and OnHit shows feedback messages at 20,
	/// 40, 60, 80, 100 and 120.
	/// </summary>
	public static int ComboHitCounter;
	/// <summary>
	/// Concatenation of the ids of pieces whose power-up effect is running, such as "-3--7-".
	/// Because every id starts and ends with a dash, Contains and Replace match whole ids only.
	/// While the string is non-empty, Update keeps every piece from moving.
	/// </summary>
	public static string JewelLockIds = string.Empty;
	public int releaseLockId;
	/// <summary>
	/// Extra scale the swiping piece grows toward during the first half of a swipe.
	/// </summary>
	private float swipeScaleSize = 0.3f;
	/// <summary>
	/// Filled in Awake from a Bomb component on the same object. When one is present, the piece is
	/// marked IsBomb.
	/// </summary>
	public Bomb BombPref;
	
	public bool IsBomb;
	public bool IsFruit;
	public bool IsAcorn;
	public bool IsDirt;
	public bool AllowMove = true;
	/// <summary>
	/// Added to velocity each frame while the piece falls. This class never assigns it.
	/// </summary>
	public Vector3 gravity; 
	/// <summary>
	/// 0 is none, 1 is silver, 2 is gold and 3 is orb. OnEnable gives orb-tagged pieces 3 and every
	/// other piece 0.
	/// </summary>
	public int PowerUp;
	public bool IsLanded;
	/// <summary>
	/// Unique per instance, of the form "-N-". It is used in JewelLockIds and passed to the level's
	/// FindBestMatch.
	/// </summary>
	public string id = string.Empty;
	private bool IsBouncing;
	/// <summary>
	/// Local scale captured in Awake. Swipe animations restore both swapped pieces to it.
	/// </summary>
	private Vector3 defaultSize;
	public bool IsDestroyed;
	public GameObject MyGameObject;
	public Transform MyTransform;
	/// <summary>
	/// Overlay scales cached in Awake and re-applied before each grow animation, so every animation
	/// starts from the designed size.
	/// </summary>
	private Vector3 goldPowerUpLocalScale = Vector3.zero;
	/// <summary>
	/// Pooled glow parented to this piece while the gold power-up is shown. OnEnable, SetPowerUp,
	/// OnHitEffect and Destroy detach and deactivate it.
	/// </summary>
	private GameObject goldEffect;
	public GameObject Gold;
	/// <summary>
	/// Present on orb pieces. OnEnable plays the star intro when it is set, and the orb explosion
	/// spins it.
	/// </summary>
	public Transform OrbStar;
	public GameObject OrbEffect;
	public Transform[] Beams;
	
	private Vector3 hSilverPowerUpLocalScale = Vector3.zero;
	private Vector3 vSilverPowerUpLocalScale = Vector3.zero;
	private GameObject silverEffect;
	public GameObject HorizontalSilver;
	public GameObject VerticalSilver;
	
	/// <summary>
	/// Reset to the current time on enable and on every frame the piece is falling.
	/// </summary>
	public float LastMoveTime;
	/// <summary>
	/// Shared counter that gives each instance its id. It is only ever incremented.
	/// </summary>
	private static int counter;
	/// <summary>
	/// Runs once per instance. Pooled reuse goes through OnEnable, so only values that never change
	/// are cached here.
	/// </summary>
	private void Awake() {
		// For example, the fourth piece created gets "-3-".
		id = "-" + counter + "-";
		counter++;
		MyGameObject = gameObject;
		MyTransform = transform;
		defaultSize = MyTransform.localScale;
		
		if (Gold)
			goldPowerUpLocalScale = Gold.transform.localScale;
		
		if (HorizontalSilver)
			hSilverPowerUpLocalScale = HorizontalSilver.transform.localScale;
		
		if (VerticalSilver)
			vSilverPowerUpLocalScale = VerticalSilver.transform.localScale;
		
		BombPref = GetComponent<Bomb>();
		if (BombPref) {
			IsBomb = true;
		}
	}
	
	void OnEnable() {
		LastMoveTime = Time.time;
		// Effects left attached from an earlier use are detached before being deactivated, so they
		// no longer follow this piece.
		if(silverEffect != null){
			if(silverEffect.activeSelf){
				silverEffect.transform.parent = null;
				silverEffect.SetActive(false);
			}
			silverEffect = null;
		}
		if(goldEffect != null) {
			if(goldEffect.activeSelf) {
				goldEffect.transform.parent = null;
				goldEffect.SetActive(false);
			}
			goldEffect = null;
		}
		
		IsActive = true;
		if (tag == "orb") 
			PowerUp = 3;
		else
			PowerUp = 0;
		if (Gold)
			Gold.SetActive(false);
		if (VerticalSilver)
			VerticalSilver.SetActive(false);
		if (HorizontalSilver)
			HorizontalSilver.SetActive(false);
		AllowMove = true;
		IsDestroyed = false;
		IsBouncing = false;
		// Stops any hit, bounce or swipe coroutine left over from the object's previous use.
		StopAllCoroutines();
		
		
		
		// A fresh piece is not landed and has the start velocity, so Update begins dropping it at
		// once.
		velocity = startVelocity;
		IsLanded = false;
		GetComponent<Renderer>().enabled = true;
		
		if(OrbStar)
			StartCoroutine(_initSuperGem());
	}
	
	/// <summary>
	/// Over 40 frames the star turns 10 degrees clockwise per frame, 400 degrees in all. During the
	/// first 20 frames its alpha rises by 0.05 per frame, from 0 to 1.
	/// </summary>
	IEnumerator _initSuperGem() {
		OrbEffect.SetActive(false);
		
		var _r = OrbStar.GetComponent<SpriteRenderer>();
		var _c = _r.color;
		_c.a = 0.0f;
		_r.color = _c;
		
		OrbStar.rotation = Quaternion.Euler(Vector3.zero);
		for(int i = 0; i < 40; i++) {
			OrbStar.Rotate(new Vector3(0.0f, 0.0f, -10.0f));
			if(i < 20) {
				_c = _r.color; _c.a = Mathf.Clamp(_c.a + 0.05f, 0.0f, 1.0f); _r.color = _c;
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Taking this id out of the lock string means a piece deactivated in the middle of an effect
	/// cannot leave the board frozen.
	/// </summary>
	void OnDisable() {
		IsActive = false;
		JewelLockIds = JewelLockIds.Replace(id, string.Empty);
		
		if (TimeBonus) {
			TimeBonus.SetActive(false);
			TimeBonus = null;
		}
		
		if (GameManager.current != null)
			GameManager.current.OnJewelLand(this);
	}
	
	/// <summary>
	/// Adds at most one time-bonus marker. It is parented so it follows the piece, offset up and to
	/// the right.
	/// </summary>
	public void AddTimeBonus() {
		if (TimeBonus == null) {
			TimeBonus = PoolManager.current.GetTimeBonus();
			TimeBonus.transform.parent = MyTransform;
			TimeBonus.transform.localPosition = new Vector3(0.3f, 0.3f, 0f);
			TimeBonus.SetActive(true);
		}
	}
	
	public bool IsLocked() {
		return GameManager.current.getLevel().IsCellLocked(column, row);
	}
	
	public bool IsMatchable() {
		if (IsFruit || IsAcorn || IsDirt)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Returns false while the piece is destroyed, is being swiped or any lock is held. Otherwise
	/// it returns true when both this piece and the manager report landed. Failing that, the piece
	/// counts as landed only if it has no lower cell to go to and is either bouncing or already
	/// landed.
	/// </summary>
	public bool IsJewelLanded() {
		if (IsDestroyed || !AllowMove || JewelLockIds != string.Empty)
			return false;
		
		if ((IsLanded && GameManager.current.IsLanded))
			return true;
		
		var _fallPosition = GetNextFallPosition();

		if (_fallPosition.column != column || _fallPosition.row != row)
			return false;
		
		if (IsBouncing)
			return true;
		
		return IsLanded;
	}
	
	/// <summary>
	/// Returns the piece's own cell when it is locked or cannot go lower. It first tries to jump
	/// past a cell whose map value is -2 to the empty cell two rows down. Next it tries straight
	/// down, and only then diagonally, left before right. Example: at row 5, with map value -2 at
	/// row 4 and row 3 empty, the result is row 3.
	/// </summary>
	public Coordination GetNextFallPosition() {
		var _level = GameManager.current.getLevel();
		
		var _target = new Coordination();
		_target.column = column;
		_target.row = row;
		
		if (IsLocked())
			return _target;
		
		if (row > 0) {
			if (_level.getLevelMapItemAtLocation(column, row - 1) == -2) {
				// Both branches leave the loop, so only the cell two rows down is ever tested.
				for (int lowerRow = row - 2; lowerRow >= 0; lowerRow--) {
					if (GameManager.current.getLevel().IsCellEmpty(column, lowerRow)) {
						_target.row = lowerRow;
						return _target;
					} else
						break;
				}
			}
			
			if (GameManager.current.getLevel().IsCellEmpty(column, row - 1)) {
				_target.row = row - 1;
			}
			
			// Diagonal slides are tried only when no straight fall was found. Dirt never slides
			// sideways.
			if (_target.row == row && row > 0 && !IsDirt) {
				if (!GameManager.current.IsRopeExists(column-1, row - 1) && GameManager.current.getLevel().IsCellEmpty(column - 1, row - 1) && GameManager.current.getLevel().AllowSideMove(column - 1, row - 1)) {
					_target.row = row - 1;
					_target.column = column - 1;
					return _target;
				} else if (!GameManager.current.IsRopeExists(column, row - 1) && GameManager.current.getLevel().IsCellEmpty(column+1, row - 1) && GameManager.current.getLevel().AllowSideMove(column + 1, row - 1)) {
					_target.row = row - 1;
					_target.column = column + 1;
					return _target;
				}
			}
		}
		
		return _target;
	}
	
	void Update() {
		// Nothing to do once this piece and the whole board report landed.
		if (GameManager.current.IsLanded && IsLanded)
			return;
		
		if (IsDestroyed)
			return;
		
		// While any lock is held, velocity is reset so the piece starts falling again at the start
		// speed once the lock is released.
		if (JewelLockIds != string.Empty)
			velocity = startVelocity;
		
		if (AllowMove && GameManager.current.AllowMove && JewelLockIds == string.Empty) {
			// Exact comparisons work because the clamps below snap the position onto the cell when
			// it is reached or overshot. Bounce and StopBounce also snap it there.
			if (MyTransform.position.y == row) {
				if (MyTransform.position.x == column && !IsBouncing) {
					// A fruit is collected when it rests on its column's floor row, the map value
					// there is below 100 and the cell is not locked. It scores 100, shows a star
					// effect and then pops without delay.
					if (IsFruit) {
						var _floorRow = GameManager.current.getLevel().GetColumnFloorRow(column);
						
						if (row == _floorRow && GameManager.current.getLevel().getLevelMapItemAtLocation(column, row) < 100 && !IsLocked()) {
							IsDestroyed = true;
							
							GameBoardHeader.current.AddScore(100, MyTransform.position, false);
							
							var _effect = PoolManager.current.GetPooledSpawnStarEffect();
							_effect.transform.position = MyTransform.position;
							_effect.SetActive(true);
							GameBoardHeader.current.OnBananaDrop();
							StartCoroutine(OnHitEffect(this, 0.0f));
							return;
						}
					}
					
					var _fallPosition = GetNextFallPosition();
					
					// On moving to a new cell, a landed piece has zero velocity, so it is given
					// the start speed again.
					if (_fallPosition.row != row || _fallPosition.column != column) {
						row = _fallPosition.row;
						column = _fallPosition.column;
						
						if (IsLanded)
							velocity = startVelocity;
						
						IsLanded = false;
						GameManager.current.OnJewelMove();
					} else if (!IsLanded && !IsBouncing) {
						velocity = Vector3.zero;
						StopCoroutine("Bounce");
						IsBouncing = true;
						StartCoroutine("Bounce");
					}
				}
			}
			
			// Falling integrates gravity, caps the speed and clamps y so it never goes below the
			// target row.
			if (!IsLanded) {
				LastMoveTime = Time.time;
				velocity += gravity * Time.deltaTime;
				velocity = Vector3.ClampMagnitude(velocity, maxVelocity);
				var _target = MyTransform.position + velocity * Time.deltaTime;
				if (_target.y < row)
					_target.y = row;
				// Sideways movement uses the size of the vertical step, so a diagonal move reaches
				// x and y together. Example: x = 3 heading for column 2 with velocity.y = -4 and a
				// frame of 0.02 s moves x to 2.92, and x never passes the column.
				if (_target.x < column)
				{
					_target.x -= velocity.y * Time.deltaTime;
					if (_target.x > column)
						_target.x = column;
				}
				if (_target.x > column)
				{
					_target.x += velocity.y * Time.deltaTime;
					if (_target.x < column)
						_target.x = column;
				}
				MyTransform.position = _target;
			}
		}
	}
	
	/// <summary>
	/// Ends the bounce at once and snaps the piece onto its grid cell. The bounce is started by name,
	/// so stopping it by name works.
	/// </summary>
	public void StopBounce() {
		StopCoroutine("Bounce");
		IsBouncing = false;
		IsLanded = true;
		velocity = Vector3.zero;
		MyTransform.position = new Vector2(column, row);
	}
	
	IEnumerator Bounce() {
		// OnLanded is called both as the bounce starts and after the piece has been snapped.
		OnLanded();
		
		// The landing sound plays only on the bottom row or when the cell below is already landed,
		// so pieces landing on moving pieces stay silent.
		if (PoolManager.current.IsCellLanded(column, row - 1) || row == 0) {
			SoundManager.current.PlayJewelLandSound();
		}
		
		// This small upward velocity is integrated by Update while IsBouncing is set, which gives
		// a short hop before the snap 0.2 s later.
		velocity = new Vector3(0, 1.1f, 0);
		
		// The manager is told about the landing before the bounce finishes. IsJewelLanded counts a
		// bouncing piece as landed.
		GameManager.current.OnJewelLand(this);		
		
		yield return new WaitForSeconds(0.2f);
		MyTransform.position = new Vector2(column, row);
		
		IsBouncing = false;
		IsLanded = true;
		
		velocity = Vector3.zero;
		OnLanded();
		yield return null;
	}
	
	/// <summary>
	/// Does nothing here. Being virtual, it can be overridden.
	/// </summary>
	protected virtual void OnLanded() {
		
	}
	
	public virtual void RefreshSprite() {
		
	}
	
	/// <summary>
	/// Acorns, fruit and dirt ignore power-ups. A bomb is replaced by a new pooled piece of its
	/// colour, or an orb for 3, placed in its cell and given the power-up, and the bomb then
	/// shatters. Other pieces show overlays for 0 to 2. For 3, a pooled orb appears in place and
	/// this piece is deactivated 0.3 s later.
	/// </summary>
	public void SetPowerUp(int _powerup, bool _horizontal, bool _autoPop) // powerup 1 silver 2 gold 3 orb
	{
		if (IsAcorn || IsFruit || IsDirt)
			return;
		
		if (IsBomb) {
			var bomb_jewel = PoolManager.current.GetPooledJewel(color);
			if (_powerup == 3) {
				bomb_jewel = PoolManager.current.GetPooledJewel("orb");
			}
			
			bomb_jewel.row = row;
			bomb_jewel.column = column;
			bomb_jewel.MyTransform.position = new Vector3(column, row, MyTransform.position.z);
			bomb_jewel.MyGameObject.SetActive(true);
			bomb_jewel.SetPowerUp(_powerup, _horizontal, false);
			// The replacement is marked landed at once so Update does not drop it from its cell.
			bomb_jewel.IsLanded = true;
			
			IsDestroyed = true;
			AddShatterEffect();
			Destroy();
		}
		
		else {	// Not Bomb
		
		// Out-of-range values, destroyed pieces and orbs leave the piece unchanged.
		if (_powerup < 0 || _powerup > 3 || IsDestroyed || tag == "orb")
			return;
		
		PowerUp = _powerup;
		Horizontal = _horizontal;
		
		// The glow from the previous power-up is released first, so switching power-ups never
		// leaves two glows attached.
		if(silverEffect != null){
			silverEffect.transform.parent = null;
			silverEffect.SetActive(false);
			silverEffect = null;
		}
		if(goldEffect != null){
			goldEffect.transform.parent = null;
			goldEffect.SetActive(false);
			goldEffect = null;
		}
		
		if (PowerUp == 0) {
			if (HorizontalSilver != null)
				HorizontalSilver.SetActive(false);
			if (VerticalSilver != null)
				VerticalSilver.SetActive(false);
			if (Gold != null)
				Gold.SetActive(false);
		} else if (PowerUp == 1) {
			StopCoroutine("ShowPowerUpEffect");
			
			// Silver needs both overlays. When one is missing, the method returns here with
			// PowerUp already set to 1.
			if (!HorizontalSilver || !VerticalSilver)
				return;
			
			// The silver glow sits where the horizontal overlay sits. It is turned 90 degrees for
			// a horizontal line and 0 degrees for a vertical one.
			silverEffect = PoolManager.current.GetPooledSilverEffect();
			if(silverEffect && HorizontalSilver){
				silverEffect.transform.parent = transform;
				silverEffect.transform.localPosition = HorizontalSilver.transform.localPosition;
			}
			
			if (Horizontal) {
				// Coroutines cannot be started on an inactive object, so the grow animation is
				// skipped when the piece is not active in the hierarchy.
				if (gameObject && gameObject.activeInHierarchy && HorizontalSilver) {
					HorizontalSilver.transform.localScale = hSilverPowerUpLocalScale;
					StartCoroutine(ShowPowerUpEffect(HorizontalSilver));
				}
				if (VerticalSilver) { VerticalSilver.SetActive(false); }
				if (Gold) { Gold.SetActive(false); }
				if(silverEffect){
					silverEffect.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
					silverEffect.SetActive(true);
				}
            } else {
				if (HorizontalSilver) {HorizontalSilver.SetActive(false);}
				if (gameObject && gameObject.activeInHierarchy && VerticalSilver) {
					VerticalSilver.transform.localScale = vSilverPowerUpLocalScale;
					StartCoroutine(ShowPowerUpEffect(VerticalSilver));
				}
				if (Gold) { Gold.SetActive(false); }
				if(silverEffect){
					silverEffect.transform.localRotation = Quaternion.Euler(new Vector3(0,0,0));
					silverEffect.SetActive(true);
				}
			}
			
			if(gameObject && silverEffect && gameObject.activeInHierarchy)
				StartCoroutine(FadeInEffect(silverEffect));

			// Creation sounds are muted in Spawn mode.
			if (GameManager.current.GameMode != GameManager.GameModes.Spawn) SoundManager.current.PlayCreateSilverSound();
		} else if (PowerUp == 2) {
			StopCoroutine("ShowPowerUpEffect");
			if (!Gold) { return; }
			if (HorizontalSilver) {HorizontalSilver.SetActive(false);}
			if (VerticalSilver) {VerticalSilver.SetActive(false);}
			goldEffect = PoolManager.current.GetPooledGoldGlowEffect();
			if(goldEffect){
				goldEffect.transform.parent = transform;
				goldEffect.transform.localPosition = new Vector3(0,0,0);
				goldEffect.SetActive(true);	
			}
			
			if (gameObject && Gold && gameObject.activeInHierarchy) {
				Gold.transform.localScale = goldPowerUpLocalScale;
				StartCoroutine(ShowPowerUpEffect(Gold));
			}
			if (GameManager.current.GameMode != GameManager.GameModes.Spawn) SoundManager.current.PlayCreateGoldSound();
		} else if (PowerUp == 3) {
			var _orb = PoolManager.current.GetPooledJewel("orb");
			_orb.column = column;
			_orb.row = row;
			_orb.MyTransform.position = MyTransform.position;
			_orb.MyGameObject.SetActive(true);
			
			// With auto-pop, the new orb fires at once at a pooled piece of this colour whose
			// power-up is cleared. The delay of -1 both skips the wait and makes the orb's beams
			// blue.
			if(_autoPop)
			{
				var target = PoolManager.current.GetPooledJewel(tag);
				if (target)
					target.PowerUp = 0;
				_orb.GetComponent<Renderer>().enabled = false;
				_orb.OnHit(target, -1.0f);
			}
			
			// The piece is marked destroyed and hidden at once. The private Destroy runs by name
			// 0.3 s later.
			IsDestroyed = true;
			GetComponent<Renderer>().enabled = false;
			if (GameManager.current.GameMode != GameManager.GameModes.Spawn) SoundManager.current.PlayOrbCreationSound();
			AddShatterEffect();
			
			Invoke("Destroy", 0.3f);
		}
		
		} // End !IsBomb
	}
	
	/// <summary>
	/// Orbs leave no shatter. Acorns use the acorn shatter and other pieces use their colour. The
	/// pool may return nothing, in which case no effect is shown.
	/// </summary>
	public virtual void AddShatterEffect() {
		if (tag == "orb") return;
		
		var jewelShatter = PoolManager.current.GetPooledJewelShatter(color);
		if (IsAcorn)
			jewelShatter = PoolManager.current.GetPooledJewelShatter("acorn");
		
		if (jewelShatter) {
			jewelShatter.transform.position = MyTransform.position;
			jewelShatter.SetActive(true);
		}
	}
	
	/// <summary>
	/// The overlay grows from 0 by 0.15 per step for 8 steps, to 1.2, while the piece pulses by
	/// sin(pi*i/10)/3, at most 1/3 at step 5. The piece is pulled to z = -1 for the animation.
	/// Afterwards z is 0 and the overlay is back at its captured size.
	/// </summary>
	private IEnumerator ShowPowerUpEffect(GameObject powerObject) {
		Vector3 powerupObjectSize = powerObject.transform.localScale;
		powerObject.transform.localScale = new Vector3(0,0,0);
		powerObject.SetActive(true);
		MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, -1);
		for (int i = 0; i < 8; i++) {
			const float scaleStep = 0.15f;
			var sinStep = Mathf.Sin(Mathf.PI * i / 10) / 3;
			powerObject.transform.localScale = new Vector3(powerObject.transform.localScale.x + scaleStep, powerObject.transform.localScale.y + scaleStep, 1);
			MyTransform.localScale = new Vector3(1 + sinStep, 1 + sinStep, 1);
			yield return new WaitForSeconds(0.01f);
		}
		MyTransform.localScale = new Vector3(1, 1, 1);
		powerObject.transform.localScale = powerupObjectSize;
		MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, 0);
		yield return null;
	}

	/// <summary>
	/// Stretches the effect's y scale from 0 to 1 over 8 frames (i/7 reaches 1 at i = 7).
	/// </summary>
	private IEnumerator FadeInEffect(GameObject effectObject){
		effectObject.transform.localScale = new Vector3(1,0.1f,1);
		for(int i = 0; i < 8; i++){
			effectObject.transform.localScale = new Vector3(1,i/7f,1);
			yield return null;
		}
		yield return null;
	}
	
	/// <summary>
	/// Fruit is never destroyed by a hit; only its cell is reported when locked. Dirt and acorns
	/// are destroyed without score or combo. On a locked cell without a ghost, only the cell is
	/// reported and the piece survives. Other pieces add to the combo, score 10 + 20 per power-up
	/// level (10, 30, 50 or 70), report the hit and start the pop effect.
	/// </summary>
	public virtual void OnHit(Jewel target, float delay) {
		if (IsFruit) {
			if (IsLocked()) {
				GameManager.current.OnHit(this, column, row, false, 0);
			}
			return;
		}
		
		if (IsDestroyed) return;
		
		if (IsDirt) {
			IsDestroyed = true;
			if (gameObject.activeInHierarchy) {
				GameManager.current.OnJewelMove();
				StartCoroutine(OnHitEffect(target, delay));
			}
			return;		
		}
		
		if (IsAcorn) {
			IsDestroyed = true;
			if (gameObject.activeInHierarchy) {
				GameManager.current.OnJewelMove();
				StartCoroutine(OnHitEffect(target, delay));
			}
			return;
		}
		
		else if (IsBomb) {
			SoundManager.current.PlayBombWarningSound(false);
		}
		
		if (!IsDestroyed) {
			if (IsLocked() && !GameManager.current.getLevel().GetGhostAtLocation(column,row))
			{
				GameManager.current.OnHit(this, column, row, false, 0);
				return;
			}
			
			GameManager.current.OnJewelMove();
			
			if (IsBomb) {
				BombPref.OnHit();
			}
			
			ComboHitCounter++;
			switch (ComboHitCounter) {
				case 20: MessageFeedback.current.ShowMessage(1); break;
				case 40: MessageFeedback.current.ShowMessage(2); break;
				case 60: MessageFeedback.current.ShowMessage(3); break;
				case 80: MessageFeedback.current.ShowMessage(4); break;
				case 100: MessageFeedback.current.ShowMessage(5); break;
				case 120: MessageFeedback.current.ShowMessage(6); break;
			}
			
			IsDestroyed = true;
			GameBoardHeader.current.AddScore(10 + (PowerUp * 20), MyTransform.position, false);
			
			// Gold hits are reported with the fourth argument false. Every other power-up level
			// passes true.
			if (PowerUp == 2)
				GameManager.current.OnHit(this, column, row, false, PowerUp);
			else
				GameManager.current.OnHit(this, column, row, true, PowerUp);
			
			if (gameObject.activeInHierarchy)
				StartCoroutine(OnHitEffect(target, delay));
		}
	}
	
	/// <summary>
	/// Places two explosions that point in opposite directions from the position: 0 and 180 degrees
	/// for a row, 90 and 270 for a column.
	/// </summary>
	private void AddSilverBeams(Vector3 position, bool isHorizontal) {
		var silverBeams = PoolManager.current.GetPooledSilverExplosion(tag);
		if (silverBeams){
			silverBeams.transform.position = position;
			if (isHorizontal)
				silverBeams.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			else
				silverBeams.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
			silverBeams.SetActive(true);
		}
		
		silverBeams = PoolManager.current.GetPooledSilverExplosion(tag);
		if (silverBeams){
			silverBeams.transform.position = position;
			if (isHorizontal)
				silverBeams.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
			else
				silverBeams.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
			silverBeams.SetActive(true);
		}
	}
	
	/// <summary>
	/// Waits only for a positive delay, so 0 and the orb's -1 both run at once. A piece with a
	/// power-up adds its id to the lock, which holds every piece still until Destroy removes it.
	/// </summary>
	protected IEnumerator OnHitEffect(Jewel target, float delay) {		
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		if(silverEffect != null) {
			silverEffect.transform.parent = null;
			silverEffect.SetActive(false);
			silverEffect = null;
		}
		if(goldEffect != null) {
			goldEffect.transform.parent = null;
			goldEffect.SetActive(false);
			goldEffect = null;
		}
		
		/* hide powerup gameobject */
		if (Gold != null)
			Gold.SetActive(false);
		if (VerticalSilver != null)
			VerticalSilver.SetActive(false);
		if (HorizontalSilver != null)
			HorizontalSilver.SetActive(false);
		if (TimeBonus != null) {
			if (TimeBonus.activeSelf)
				TimeBonus.SetActive(false);
			TimeBonus = null;
		}
		
		if (PowerUp > 0) {
			if (!JewelLockIds.Contains(id))
				JewelLockIds += id;
		} else {
			SoundManager.current.PlayJewelPopSound();
		}
		
		if (PowerUp == 1) {
			SoundManager.current.PlaySilverExplosionSound();
			
			PowerUp = 0;

			AddSilverBeams(MyTransform.position, Horizontal);
			AddShatterEffect();
			GetComponent<Renderer>().enabled = false;
			
			// A horizontal line waits 0.2 s and then hits eight cells on each side in one frame. A
			// vertical line hits one pair of cells every 0.05 s. A landed, live piece is hit
			// directly. An empty cell, a cell with a ghost or a piece still falling has the hit
			// reported to the manager for that cell instead.
			if (Horizontal) {
				yield return new WaitForSeconds(0.2f);
				for (int x = 1; x < 9; x++) {
					var neighbour1 = PoolManager.current.GetJewelAtLocation(column - x, row);
					var neighbour2 = PoolManager.current.GetJewelAtLocation(column + x, row);
					
					if (neighbour1 == null || GameManager.current.getLevel().GetGhostAtLocation(column - x, row)) {
						GameManager.current.OnHit(this, column - x, row, false, 1);
					} else if (neighbour1.IsLanded && !neighbour1.IsDestroyed) {
						neighbour1.OnHit(this, 0);
					} else
						GameManager.current.OnHit(this, column - x, row, false, 1);
					
					if (neighbour2 == null || GameManager.current.getLevel().GetGhostAtLocation(column + x, row)) {
						GameManager.current.OnHit(this, column + x, row, false, 1);
					} else if (neighbour2.IsLanded && !neighbour2.IsDestroyed) {
						neighbour2.OnHit(this, 0);
					} else
						GameManager.current.OnHit(this, column + x, row, false, 1);
				}
			
				yield return new WaitForSeconds(0.2f);
				Destroy();
			} else {
				for (int i = 1; i < 9; i++) {
					var neighbour1 = PoolManager.current.GetJewelAtLocation(column, row - i);
					var neighbour2 = PoolManager.current.GetJewelAtLocation(column, row + i);
					
					if (neighbour1 == null || GameManager.current.getLevel().GetGhostAtLocation(column, row - i)) {
						GameManager.current.OnHit(this, column, row - i, false, 1);
					} else if (neighbour1.IsLanded && !neighbour1.IsDestroyed) {
						neighbour1.OnHit(this, 0);				 
					} else
						GameManager.current.OnHit(this, column, row - i, false, 1);
					
					if (neighbour2 == null || GameManager.current.getLevel().GetGhostAtLocation(column, row + i)) {
						GameManager.current.OnHit(this, column, row + i, false, 1);
					} else if (neighbour2.IsLanded && !neighbour2.IsDestroyed) {
						neighbour2.OnHit(this, 0);
					} else
						GameManager.current.OnHit(this, column, row + i, false, 1);
					
					yield return new WaitForSeconds(0.05f);
				}
				Destroy();
			}
		} else if (PowerUp == 2) {
			SoundManager.current.PlayGoldExplosionSound();
			var goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
			goldExplosion.transform.position = transform.position;
			goldExplosion.SetActive(true);	
			GetComponent<Renderer>().enabled = false;
			yield return new WaitForSeconds(0.1f);
			
			// Gold hits every neighbour cell the level returns. Pieces on cells without a ghost
			// are hit directly, and every other cell is reported to the manager.
			var neighbors = GameManager.current.getLevel().GetNeighborCells(column, row, true);
			
			for (int i = 0; i < neighbors.Length; i++) {
				var nei = PoolManager.current.GetJewelAtLocation(neighbors[i].Column, neighbors[i].Row);
				
				if (nei && !GameManager.current.getLevel().GetGhostAtLocation(neighbors[i].Column,neighbors[i].Row))
					nei.OnHit(this, 0);
				else
					GameManager.current.OnHit(this, neighbors[i].Column, neighbors[i].Row, false, 2);
			}
			
			AddShatterEffect();
			GetComponent<Renderer>().enabled = false;
			yield return new WaitForSeconds(0.25f);
			Destroy();
		} else if (PowerUp == 3 && tag == "orb") {
			SoundManager.current.PlayOrbExplosionSound();
			
			OrbEffect.SetActive(true);
			for(int i = 0; i < 40; i++) {
				OrbStar.Rotate(new Vector3(0.0f, 0.0f, -10.0f));
				yield return null;
			}
			
			MyTransform.position = new Vector3(MyTransform.position.x, MyTransform.position.y, -1);
			int targetPowerUp = 0;
			
			// The target colour is the tag of the piece that set the orb off, or a random level
			// colour when there is none.
			var hitColor = GameManager.current.getLevel().GetRandomJewelColor();
			if (target) {
				targetPowerUp = target.PowerUp;
				hitColor = target.tag;
			}
			
			var targetList = new Jewel[100];
			var targetCount = 0;
			// Orb on orb picks one piece per row, from the top row down: the leftmost eligible
			// piece in odd rows and the rightmost in even rows. Each picked piece later becomes a
			// horizontal silver and is hit.
			if (hitColor == "orb") {
				targetPowerUp = 1;
				
				for(int i = GameManager.current.getLevel().Rows - 1; i >= 0; i--)
				{
					var pickedColumn = -1;
					for(int j = 0; j < GameManager.current.getLevel().Columns; j++)
					{
						var tmpJewel = GameManager.current.getLevel().GetJewel(j, i);
						if (tmpJewel && !tmpJewel.IsFruit && !tmpJewel.IsDestroyed && tmpJewel.IsLanded && !tmpJewel.IsBomb && !tmpJewel.IsAcorn && !tmpJewel.IsDirt) {
							pickedColumn = j;
							break;
						}
					}
					
					if (i % 2 == 0)
					{
						pickedColumn = -1;
						for(int j = GameManager.current.getLevel().Columns - 1; j >= 0; j--)
						{
							var tmpJewel = GameManager.current.getLevel().GetJewel(j, i);
							if (tmpJewel && !tmpJewel.IsFruit && !tmpJewel.IsDestroyed && tmpJewel.IsLanded && !tmpJewel.IsBomb && !tmpJewel.IsAcorn && !tmpJewel.IsDirt) {
								pickedColumn = j;
								break;
							}
						}	
					}
					
					if (pickedColumn != -1) {
						var tmpJewel = PoolManager.current.GetJewelAtCoordination(pickedColumn, i);
						if (tmpJewel && tmpJewel.IsLanded && !tmpJewel.IsFruit && !tmpJewel.IsDestroyed && !tmpJewel.IsBomb && !tmpJewel.IsAcorn && !tmpJewel.IsDirt) {
							targetList[targetCount] = tmpJewel;
							targetCount++;
						}
					}
				}
			} else {
				for (int i = 0; i < GameManager.current.getLevel().Columns; i++) {
					for (int j = 0; j < GameManager.current.getLevel().Rows; j++) {
						var tmpJewel = PoolManager.current.GetJewelAtCoordination(i, j);
						if (tmpJewel && tmpJewel.IsLanded && tmpJewel.tag == hitColor) {
							targetList[targetCount] = tmpJewel;
							targetCount++;
						}
					}
				}
			}
			
			for (int i = 0; i < targetCount; i++) {
				if (targetList[i].IsLanded && !targetList[i].IsDestroyed) {						
					// Beam angle, for example: a target one cell to the right on the same row
					// gives atan2(1, 0) = 90 degrees, negated to -90, minus 90 is -180, and
					// wrapping gives 180.
					var rot = -Mathf.Atan2(targetList[i].MyTransform.position.x - column, targetList[i].MyTransform.position.y - row) * 180 / 3.14f;
					rot -= 90;
					if (rot < 0) rot += 360;
					
					var beamColor = targetList[i].tag;
					if (beamColor == "orb") {
						beamColor = "red";
					}
					if (delay == -1.0f) {
						beamColor = "blue";
					}
					
					var beam = PoolManager.current.GetPooledSilverExplosion(beamColor);
					if (beam != null) {
						beam.GetComponent<Animator>().speed = 2.0f;
						beam.transform.localRotation = Quaternion.Euler(0, 0, rot);
						beam.transform.position = MyTransform.position;
						var beamLength = Vector3.Distance(MyTransform.position, targetList[i].MyTransform.position); 
						var siz = beam.transform.localScale;
						// The beam's x scale is its length divided by 20, so a target 4 units away
						// gives 0.2.
						siz.x = beamLength / 20.0f;
						beam.transform.localScale = siz;
						beam.SetActive(true);
					}
				}
			}
			
			yield return new WaitForSeconds(0.4f);
			
			// When the targets are to carry a power-up, each target receives it first. After orb
			// on orb, all are horizontal silver; otherwise each gets a random direction. They are
			// then hit 0.05 s apart, so each one plays its own effect.
			if (targetPowerUp > 0) {
				for (int i = 0; i < targetList.Length; i++) {
					if (targetList[i] && targetList[i].IsLanded && !targetList[i].IsDestroyed) {
						if (tag == "orb" && hitColor == "orb") {
							targetList[i].SetPowerUp(1, true, false);
						} else {
							targetList[i].SetPowerUp(targetPowerUp, Random.Range(0, 2) == 0, false);
						}
					}
				}
				
				yield return new WaitForSeconds(0.2f);
			}
			else {
				yield return new WaitForSeconds(0.1f);
			}
			if (tag == "orb" && hitColor == "orb") {
				target.Destroy();								
			}
			
			for (int i = 0; i < targetList.Length; i++) {
				if (targetList[i] != null && targetList[i].IsLanded && !targetList[i].IsDestroyed) {
					if (targetPowerUp > 0)
					{
						yield return new WaitForSeconds(0.05f);
					}
					targetList[i].OnHit(this, 0);
				}
			}
			
			Destroy();
		} else {
			// Plain pop: shatter, hide, wait 0.15 s, then deactivate.
			AddShatterEffect();
			if (IsAcorn) {
				SoundManager.current.PlaySoundJungleFruitPop();
			}
			
			GetComponent<Renderer>().enabled = false;
			yield return new WaitForSeconds(0.15f);
			Destroy();
		}
		yield return null;
	}
	
	/// <summary>
	/// Deactivating also runs OnDisable. The glows are detached afterwards so they do not stay
	/// attached to the pooled object.
	/// </summary>
	private void Destroy() {
		if (JewelLockIds.Contains(id))
			JewelLockIds = JewelLockIds.Replace(id, string.Empty);
		
		gameObject.SetActive(false);
		GameManager.current.OnJewelLand(this);
		if(goldEffect){
			goldEffect.transform.parent = null;
			goldEffect.SetActive(false);
			goldEffect = null;
		}
		if(silverEffect){
			silverEffect.transform.parent = null;
			silverEffect.SetActive(false);
			silverEffect = null;
		}
	}
	
	/// <summary>
	/// Every swipe resets the combo. The swap starts only when both pieces are landed, active and
	/// free to move, and movement stays blocked for both until the swipe finishes.
	/// </summary>
	public void Swipe(Jewel target) {
		ComboHitCounter = 0;
		if (IsLanded && target != null && target.IsLanded && target.MyGameObject.activeInHierarchy
			&& MyGameObject.activeInHierarchy && AllowMove && target.AllowMove) {
			AllowMove = false;
			target.AllowMove = false;
			StartCoroutine(SwipeJewel(target, false));
		}
	}
	
	private IEnumerator SwipeJewel(Jewel target, bool noMatch) {
		var startPos = MyTransform.position;
		var endPos = target.MyTransform.position;
		var currentCoordinations = new Vector2(column, row);
		var swipeSteps = 10.0f;
		// When either piece is an orb, both slide 40 percent of the way over five fixed steps. The
		// orb then fires, using the other piece as the colour source, and neither piece's grid
		// cell changes.
		if (PowerUp == 3 || target.PowerUp == 3) {
			if (!IsFruit && !target.IsFruit && !IsAcorn && !target.IsAcorn) {
				GameManager.current.OnValidSwipe();
				for (int i = 0; i < swipeSteps / 2; i++) {
					var selfStep = Vector3.Lerp(startPos, endPos, i / swipeSteps);
					var targetStep = Vector3.Lerp(endPos, startPos, i / swipeSteps);
					selfStep.z = 0;
					targetStep.z = 1;
					MyTransform.position = selfStep;
					target.MyTransform.position = targetStep;
					yield return new WaitForFixedUpdate();
				}
			
				target.MyTransform.position = MyTransform.position;
				AllowMove = true;
				target.AllowMove = true;
				
				if (target.PowerUp == 3) {
					target.OnHit(this, 0); 
				} else {
					OnHit(target, 0);
				}
			
				yield break;
			}
		}
		
		// Ten fixed steps cover 0 to 90 percent of the swap before the final snap. The pieces get
		// different z values during the swap. The swiping piece grows during the first half and
		// pulses in the second half. On a swap back, it pulses the whole time.
		for (int i = 0; i < swipeSteps; i++) {
			var selfStep = Vector3.Lerp(startPos, endPos, i / swipeSteps);
			var targetStep = Vector3.Lerp(endPos, startPos, i / swipeSteps);
			selfStep.z = 0;
			targetStep.z = 1;
			var scaleStep = Mathf.Sin(Mathf.PI * i / (swipeSteps)) / 3;
			if (noMatch || i > swipeSteps / 2) {
				MyTransform.localScale = new Vector3(defaultSize.x + scaleStep, defaultSize.y + scaleStep, defaultSize.z);
			} else if (i < swipeSteps / 2) {
				MyTransform.localScale = Vector3.Lerp(MyTransform.localScale, new Vector3(defaultSize.x + swipeScaleSize, defaultSize.y + swipeScaleSize, 1), i / 15.0f);
			}
			
			MyTransform.position = selfStep;
			target.MyTransform.position = targetStep;
			yield return new WaitForFixedUpdate();
		}
		
		MyTransform.localScale = defaultSize;
		MyTransform.position = endPos;
		target.MyTransform.localScale = defaultSize;
		target.MyTransform.position = startPos;
		
		// Grid cells are swapped after the snap, using the coordinates saved before the move.
		column = target.column;
		row = target.row;
		target.column = Mathf.FloorToInt(currentCoordinations.x);
		target.row = Mathf.FloorToInt(currentCoordinations.y);
		
		if ((PowerUp == 2 && target.PowerUp == 2) || (PowerUp == 1 && target.PowerUp == 1)) {
			AllowMove = true;
			target.AllowMove = true;
			
			// Two silvers are set perpendicular: after a vertical swap (different rows) the target
			// clears its column and this piece its row, and the reverse after a horizontal swap.
			if (PowerUp == 1) {
				if(target.row != row){
					target.SetPowerUp(1, false, false);	
					SetPowerUp(1, true, false);
				}else{
					target.SetPowerUp(1, true, false);	
					SetPowerUp(1, false, false);
				}
			}
			
			OnHit(target, 0);
			target.OnHit(this, 0);
			GameManager.current.OnValidSwipe();
			yield break;
		} else if ((PowerUp == 1 && target.PowerUp == 2) || (PowerUp == 2 && target.PowerUp == 1)) {
			// Silver with gold: this piece takes the lock, hides, clears both power-ups and
			// deactivates the target. It then clears a band three rows high out to nine cells each
			// side, followed by a band three columns wide out to nine cells up and down, one step
			// every 0.04 s.
			JewelLockIds += id;
			
			GetComponent<Renderer>().enabled = false;
			SetPowerUp(0,false, false);
			target.SetPowerUp(0, false, false);
			IsDestroyed = true;
			
			target.Destroy();
			
			AddSilverBeams(new Vector3(column, row, 0), true);
			AddSilverBeams(new Vector3(column, row-1, 0), true);
			AddSilverBeams(new Vector3(column, row+1, 0), true);
			var goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
			goldExplosion.transform.position = MyTransform.position;
			goldExplosion.SetActive(true);
			SoundManager.current.PlaySilverExplosionSound();
			
			for (int i = 0; i < 10; i++) {
				for (int j = -1; j < 2; j++) {
					if (i != 0 || j != 0) {
						var jewel = GameManager.current.getLevel().GetJewel(column + i, row + j);
						if (jewel && !GameManager.current.getLevel().GetGhostAtLocation(column + i, row +j))
							jewel.OnHit(this, 0);
						else
							GameManager.current.OnHit(this, column + i, row + j, false, 1);
						
						jewel = GameManager.current.getLevel().GetJewel(column - i, row + j);
						if (jewel && !GameManager.current.getLevel().GetGhostAtLocation(column - i, row + j))
							jewel.OnHit(this, 0);
						else
							GameManager.current.OnHit(this, column - i, row + j, false, 1);
					}
				}
				yield return new WaitForSeconds(0.04f);
			}
			
			goldExplosion = PoolManager.current.GetPooledGoldExplosionEffect();
			goldExplosion.transform.position = MyTransform.position;
			goldExplosion.SetActive(true);
			
			AddSilverBeams(new Vector3(column, row, 0), false);
			AddSilverBeams(new Vector3(column-1, row, 0), false);
			AddSilverBeams(new Vector3(column+1, row, 0), false);
			SoundManager.current.PlaySilverExplosionSound();
			for (int i = 1; i < 10; i++) {
				for (int j = -1; j < 2; j++) {
					var jewel = GameManager.current.getLevel().GetJewel(column + j, row + 	i);
					if (jewel && !GameManager.current.getLevel().GetGhostAtLocation(column + j ,row + i))
						jewel.OnHit(this, 0);
					else
						GameManager.current.OnHit(this, column + j, row + i, false, 1);
					
					jewel = GameManager.current.getLevel().GetJewel(column - j, row - i);
					if (jewel && !GameManager.current.getLevel().GetGhostAtLocation(column - j, row - i))
						jewel.OnHit(this, 0);
					else
						GameManager.current.OnHit(this, column - j, row - i, false, 1);
				}
				yield return new WaitForSeconds(0.04f);
			}
			
			Destroy();
			AllowMove = true;
			target.AllowMove = true;
			GameManager.current.OnValidSwipe();
			yield break;
		}
		
		// A swap with no match plays the fail sound and runs the swap again from the new positions
		// with noMatch set. That moves both pieces back, swaps their cells back and skips this
		// check.
		if (!noMatch) {
			var bestMatch = GameManager.current.getLevel().FindBestMatch(id, target.id);
			if (bestMatch.length == 0) {
				SoundManager.current.PlayIncorrectMoveSound();
				
				StartCoroutine(SwipeJewel(target, true));
				yield break;
			} else {
				target.AllowMove = true;
				AllowMove = true;
				IsLanded = true;
				target.IsLanded = true;
				GameManager.current.OnValidSwipe();
				GameManager.current.ProcessMatch(bestMatch);
			}
		}
		
		target.AllowMove = true;
		AllowMove = true;
		
		GameManager.current.OnJewelLand(this);
		yield return null;
	}
}
