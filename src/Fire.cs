/*
 * Turns neighbouring jewels into Fire, Blaze or Inferno items. Update runs only once the fire
 * countdown has reached zero, the board has landed and moves are allowed. It also needs a coin
 * flip to pass and a change in LevelMoveStats since the last spread. It then picks the mode from
 * IsBlaze and FastSpread. The static time stamps and the static move snapshot are shared by every
 * Fire, and Torch also writes two of the stamps. One burning spread by any instance therefore
 * holds back the others. Each conversion adds the item at the jewel's cell, bumps BananaLeft for
 * fruit, calls OnJewelMove and deactivates the jewel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fire : MonoBehaviour
{
	public GameObject[] Particles;
	public bool FastSpread = false;
	public bool IsBlaze = false;
	float counter = 0;
	/// <summary>
	/// Static, so they throttle all Fire instances together; Torch.Spread also writes the plain and
	/// inferno stamps.
	/// </summary>
	public static float LastFireSpreadTime = 0;
	public static float LastBlazeSpreadTime = 0;
	public static float LastInfernoSpreadTime = 0;
	float SpreadDelay = 0;
	Crate crate;

	void Awake ()
	{
		crate = GetComponent<Crate>();
	}

	/// <summary>
	/// Static move snapshot shared by all fires; each Start resets it, and any successful spread
	/// updates it for every instance.
	/// </summary>
	static int lastLevelMoveCount = 0;
	bool lastMoved = false;

	void Start ()
	{
		lastLevelMoveCount = GameManager.current.LevelMoveStats;

		for (int a=0; a< Particles.Length; a++) {
			Particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
			Particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 5;
		}
	}

	void Update ()
	{
		// Counts up before the early returns, so the delay keeps running while spreading is
		// paused.
		counter += Time.deltaTime;

		if (GameManager.current.FireSpreadMovesCountDown > 0) {
			return;
		}

		if (GameManager.current.IsLanded == true && GameManager.current.AllowMove == true) {

			// Integer Random.Range(0, 2) returns 0 or 1, so about half the frames bail out, adding
			// a random delay of a few frames.
			if (UnityEngine.Random.Range (0, 2) == 1) {
				return;
			}

			if (lastLevelMoveCount == GameManager.current.LevelMoveStats) {
				return;
			}

			if (IsBlaze == true) {
				// The blaze stamp is set before the coroutine starts, so other blazes fail this
				// test while one is spreading.
				if (counter > SpreadDelay && LastBlazeSpreadTime < Time.fixedTime - SpreadDelay) {
					var neighbors = GameManager.current.getLevel ().getNeighbors (crate.column, crate.row, false);
					if (neighbors.length > 0) {
						LastBlazeSpreadTime = Time.time;
						StartCoroutine (BlazeSpread ());
					}
				}
			} else if (FastSpread == true) {
				if (counter > SpreadDelay && LastInfernoSpreadTime < Time.fixedTime - SpreadDelay) {
					Spread ();
				}
			} else {
				if (counter > SpreadDelay && LastFireSpreadTime < Time.fixedTime - SpreadDelay) {
					// When lastMoved is set, this pass only clears it; lastLevelMoveCount stays
					// unchanged, so a later frame that passes the same checks calls Spread.
					if (!lastMoved) {
						lastMoved = true;
						Spread ();
					} else {
						lastMoved = false;
					}
				}
			}
		}

	}

	/// <summary>
	/// Walks a chain of up to four cells 0.1 s apart. At each step it converts the first qualifying
	/// neighbour, then swaps in that cell's neighbours for the next step. A step with no qualifying
	/// neighbour still waits, and the walk keeps going from the same list.
	/// </summary>
	IEnumerator BlazeSpread ()
	{
		Cell[] neighbors = GameManager.current.getLevel ().GetNeighborCells (crate.column, crate.row, false);

		bool allowFastSpreadSound = true;

		for (int a=0; a< 4; a++) {  

			for (int b=0; b< neighbors.Length; b++) {
				Jewel jewel = PoolManager.current.GetJewelAtLocation (neighbors [b].Column, neighbors [b].Row);
				// Unlike Spread, a blaze also needs map code 1 at the jewel's cell and does not
				// check IsLocked.
				if (jewel && jewel.IsBomb == false && jewel.PowerUp != 3 && jewel.IsDestroyed == false 
					&& GameManager.current.getLevel ().getLevelMapItemAtLocation (jewel.column, jewel.row) == 1
				    && jewel.AllowMove == true) {

						GameManager.current.AddItem ("Blaze", jewel.column, jewel.row);

					if (jewel.IsFruit) {
						GameManager.current.getLevel ().BananaLeft++;
					}

					GameManager.current.OnJewelMove ();

					// Replacing the array the loop is scanning is only harmless because of the
					// break just below.
					neighbors = GameManager.current.getLevel ().GetNeighborCells (neighbors [b].Column, neighbors [b].Row, false);

					jewel.gameObject.SetActive (false);

					// Plays the fire sound once per call, not once per converted cell.
					if (allowFastSpreadSound) {
						SoundManager.current.PlayCreateFireSound (1);
						allowFastSpreadSound = false;
					}

					lastLevelMoveCount = GameManager.current.LevelMoveStats;

					break;
				}
			}

			yield return new WaitForSeconds (0.1f);
		}

		allowFastSpreadSound = true;

		yield return null;
	}

	/// <summary>
	/// With FastSpread, every qualifying neighbour becomes Inferno; otherwise the qualifying
	/// neighbours are collected and one of them, picked at random, becomes Fire. Spread rechecks
	/// the move and mode state itself, so it can safely be called from outside Update.
	/// </summary>
	public void Spread ()
	{

		if (GameManager.current.AllowMove == false
		    || GameManager.current.GameMode != GameManager.GameModes.Play) {
			return;
		}

		Cell[] neighbors = GameManager.current.getLevel ().GetNeighborCells (crate.column, crate.row, false);

		// Room for four candidates, so GetNeighborCells is expected to return at most four cells
		// here.
		Jewel[] Jewels = new Jewel[ 4 ];
		int JewelCount = 0;

		bool allowFastSpreadSound = true;

		for (int a=0; a< neighbors.Length; a++) {
			Jewel jewel = PoolManager.current.GetJewelAtLocation (neighbors [a].Column, neighbors [a].Row);
			if (jewel && jewel.IsBomb == false && jewel.PowerUp != 3 && jewel.IsDestroyed == false && jewel.IsLocked() == false 
			    && jewel.AllowMove == true) {
				if (FastSpread == true) {
					GameManager.current.AddItem ("Inferno", jewel.column, jewel.row);

					if (jewel.IsFruit) {
						GameManager.current.getLevel ().BananaLeft += 1;
					}

					GameManager.current.OnJewelMove();

					jewel.gameObject.SetActive (false);
					LastInfernoSpreadTime = Time.time;
					lastLevelMoveCount = GameManager.current.LevelMoveStats;

					if (allowFastSpreadSound) {
						SoundManager.current.PlayCreateFireSound(1);
						allowFastSpreadSound = false;
					}

				} else {
					Jewels [JewelCount] = jewel;
					JewelCount++;
				}
			}
		}

		allowFastSpreadSound = true;

		if (JewelCount > 0) {
			// Random.Range with an exclusive maximum picks any index from 0 to JewelCount - 1;
			// e.g. three candidates give 0, 1 or 2.
			Jewel jewel = Jewels [UnityEngine.Random.Range (0, JewelCount)];

			SoundManager.current.PlayCreateFireSound(0);
			LastFireSpreadTime = Time.time;

			GameManager.current.AddItem ("Fire", jewel.column, jewel.row);

			if (jewel.IsFruit)
				GameManager.current.getLevel ().BananaLeft += 1;

			GameManager.current.OnJewelMove();

			jewel.gameObject.SetActive (false);
			lastLevelMoveCount = GameManager.current.LevelMoveStats;
		}
	}
}
