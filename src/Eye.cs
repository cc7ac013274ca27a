/*
 * An eye block that opens and shuts once per player move and can be damaged only while it is open.
 * The _Animate coroutine, started in Awake, waits until GameManager's LevelMoveStats changes and
 * the board is in Play mode, allows moves and has landed. It then plays four opening frames and
 * holds the open frame until the next such move, then plays four closing frames, and repeats.
 * OnHit takes only powerups 1 and 2 during the open window. It passes hits to a Child when there
 * is one; otherwise it counts down HitLives, switches to the Stage2 sprites, and on the last life
 * clears its level cell and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Eye : Crate
{

	Transform myParent;
	Transform thisTransform;
	public Sprite[] Stage1;
	public Sprite[] Stage2;
	public GameObject HitEffect;
	bool isDestroyed = false;
	float LastHitTime = 0;
	bool _allowHit = false;
	/// <summary>
	/// Index of the frame last drawn by SetFrame, so a hit can redraw the same frame from Stage2.
	/// </summary>
	int _frame = 0;
	/// <summary>
	/// Snapshot of GameManager.LevelMoveStats; the animation only advances when the live value
	/// differs from this.
	/// </summary>
	int lastLevelMoveCount = 0;
	bool _startOpen = false;


	void Awake ()
	{
		myParent = transform.parent;
		thisTransform = transform;
		StartCoroutine (_Animate ());


		// Taken before the coroutine's first wait, so the eye reacts to the next move rather than
		// to moves made earlier.
		lastLevelMoveCount = GameManager.current.LevelMoveStats;

		// Integer Random.Range excludes its maximum, so this yields 1 or 2 and about half the eyes
		// start open on frame 4; the first loop pass then skips the wait and the opening frames.
		if (Random.Range (1, 3) == 2) {
			_startOpen = true;
			SetFrame (4);
		}
	}

	public override void SetLives (int lives)
	{
		HitLives = lives;
	}


	IEnumerator _Animate ()
	{
		spriteRenderer.sprite = Stage1 [0];

		yield return  new WaitForSeconds (Random.Range (0.5f, 1.5f));

		while (true) {

			if (!_startOpen) {

				while (lastLevelMoveCount == GameManager.current.LevelMoveStats) {
					yield return null;
				}

				lastLevelMoveCount = GameManager.current.LevelMoveStats;

				while (GameManager.current.GameMode != GameManager.GameModes.Play || GameManager.current.AllowMove == false
					|| GameManager.current.IsLanded == false) {
					yield return null;
				}

				// Opening frames 0 to 3 at 0.05 s each, about 0.2 s in all.
				for (int a=0; a< 4; a++) {
					SetFrame (a);
					yield return new WaitForSeconds (0.05f);
				}
			}

			_startOpen = false;
			// _allowHit is true only from the fully open frame until the next settled move starts
			// the closing.
			_allowHit = true;

			SetFrame (4);

			while (lastLevelMoveCount == GameManager.current.LevelMoveStats) {
				yield return null;
			}

			lastLevelMoveCount = GameManager.current.LevelMoveStats;

			while (GameManager.current.GameMode != GameManager.GameModes.Play || GameManager.current.AllowMove == false
				|| GameManager.current.IsLanded == false) {
				yield return null;
			}

			_allowHit = false;

			// Closing frames 5 to 8, so Stage1 and Stage2 each need at least nine sprites.
			for (int a=5; a< 9; a++) {
				SetFrame (a);
				yield return new WaitForSeconds (0.05f);
			}
		}
	}

	void SetFrame (int _frameNumber)
	{
		_frame = _frameNumber;
		// HitLives of exactly 2 selects the undamaged set; any other value, including more lives,
		// shows Stage2.
		if (HitLives == 2) {
			spriteRenderer.sprite = Stage1 [_frameNumber];
		} else {
			spriteRenderer.sprite = Stage2 [_frameNumber];
		}
	}

	public override void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{
		if (isDestroyed == true || _allowHit == false) {
			return;
		}

		if (powerup != 1 && powerup != 2) {
			return;
		}

		// While a child is attached it takes the hit; the time stamp also makes the eye ignore its
		// own hits for the next 0.2 s.
		if (Child) {
			LastHitTime = Time.time;
			Child.GetComponent<Crate> ().OnHit (jewel, neighborHit, powerup);
		} else {

			// Debounce: a second hit within 0.2 s of the last one is dropped, e.g. hits at 10.00
			// and 10.15 count once.
			if (LastHitTime > Time.time - 0.2f) {
				return;
			}

			LastHitTime = Time.time;

			if (HitLives > 1) {
				HitLives--;

				if (HitSound) {
					SoundManager.current.PlaySound (HitSound);
				}
				HitEffect.SetActive (true);
				// Uses _frame so the damaged sprite matches the current open or closing pose.
				spriteRenderer.sprite = Stage2 [_frame];
			} else {
				// Stops _Animate so it cannot call SetFrame after the object starts being
				// destroyed.
				StopAllCoroutines ();
				if (HitEffect) {
					// Detached from this object so the effect keeps playing after Destroy.
					HitEffect.transform.parent = null;
					HitEffect.SetActive (true);
				}

				if (BreakEffect) {
	
					BreakEffect.transform.parent = null;
					BreakEffect.SetActive (true);
				}

				// Frees the grid cell and writes map code 1 there before the object goes away.
				GameManager.current.getLevel().SetBlockLocation(null, column, row);
				GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row);

				if (CrackSound) {
					SoundManager.current.PlaySound (CrackSound);
				}
				if (!isDestroyed) {
					isDestroyed = true;
					Destroy (this.gameObject);
				}
			}
		}
	}
}
