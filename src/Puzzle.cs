/*
 * A puzzle piece that turns 90 degrees per hit until it is back at its solved angle. Awake turns
 * each piece to a random 90, 180 or 270 degrees. Setup then fixes its group, target offset, index
 * and cell, and may attach a chain crate that takes hits first. When degree plus PuzzleDegree
 * reaches zero, the Rotate coroutine reports to GameManager.OnPuzzleResolve. Reveal then either
 * starts a pulsing glow or explodes the piece. When it explodes, it adds a replacement item chosen
 * from Replacement and index. That item is a torch switch, a Crate or a named item. For a named
 * item, the piece destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Puzzle : MonoBehaviour, Block
{
	public string Replacement = string.Empty;
	public Sprite[] Scrambled;
	public Sprite[] Solved;
	public GameObject SwitchPrefab;
	public GameObject ChainPrefab;
	public GameObject ChainLockPrefab;
	public GameObject Child = null;

	SpriteRenderer spriteRenderer;
	Transform MyTransform;
	/// <summary>
	/// Offset added to degree when testing for solved; a piece counts as solved when the sum is
	/// exactly zero.
	/// </summary>
	int PuzzleDegree = 0;
	int degree = 0;
	bool IsRotating = false;
	public int index = 0;
	public int column = -1;
	public int row = -1;
	public SpriteRenderer Glow;
	public GameObject RevealEffect;

	public GameObject DestroyEffect;
	public GameObject[] Particles;
	public GameObject[] ExplosionBits;
	public float ExplosionTorque = 200.0f;
	public Vector2 ExplosionForce = new Vector2 (5.0f, 150.0f);
	bool IsRevealEffectPlayed = false;
	public GameObject MysteryGlow;
	public Sprite[] MysteryTypes;

	public AudioClip RevealSound;

	int puzzleGroup = 0;
	/// <summary>
	/// Static per-group flags shared by all pieces, so each group plays its reveal sound once;
	/// every Awake clears all ten, and puzzleGroup must be 0 to 9.
	/// </summary>
	static bool[] RevealSoundsPlayed = new bool[10];
	void Awake ()
	{
		spriteRenderer = GetComponent<SpriteRenderer> ();
		MyTransform = transform;

		RevealSoundsPlayed = new bool[10];

		for (int a=0; a< Particles.Length; a++) {
			Particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
			Particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 50;
		}

		// Integer Random.Range(0, 3) gives 0, 1 or 2, so Awake never leaves a piece at 0 degrees.
		switch (UnityEngine.Random.Range (0, 3)) {
		case 0:
			{
				degree = 90;
			}
			break;
		case 1:
			{
				degree = 180;
			}
			break;
		case 2:
			{
				degree = 270;
			}
			break;
		}

		MyTransform.Rotate (new Vector3 (0, 0, degree));
	}

	public void SetGroup (int _group)
	{
		puzzleGroup = _group;

		if (MysteryTypes.Length > 0) {
			// _group indexes MysteryTypes directly, so it must be below that array's length.
			spriteRenderer.sprite = MysteryTypes [_group];
		}
	}

	public void SetDegree (int _puzzleDegree)
	{
		PuzzleDegree = _puzzleDegree;
	}

	public void SetIndex (int _index)
	{
		index = _index;

		// Index 0 keeps its default sprite, and mystery pieces keep the sprite set in SetGroup.
		if (index > 0 && index < Scrambled.Length && MysteryTypes.Length == 0) {
			spriteRenderer.sprite = Scrambled [index];
			Glow.sprite = Solved [index];
		}

		// In a nine-piece puzzle, pieces 4 and 7 start unrotated.
		if (index == 4 || index == 7) {
			if (Scrambled.Length == 9) {
				MyTransform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
				// Resets degree along with the transform so IsResolved agrees with what is drawn.
				degree = 0;
			}
		}
	}

	public void SetLocation (int _column, int _row)
	{
		column = _column;
		row = _row;
	}

	public void AddChain ()
	{
		// The same two pieces that start unrotated get no chain, so they never need hitting.
		if (Scrambled.Length == 9) {
			if (index == 4 || index == 7) {
				return;
			}
		}

		GameObject child = GameObject.Instantiate (ChainPrefab, transform.position, Quaternion.identity);
		child.transform.parent = transform;
		Child = child;
		// The chain copies this tag and points back through Parent, and it is exempt from colour
		// checks and open to neighbour hits.
		child.tag = tag;
		Crate childCrate = child.GetComponent<Crate> ();
		childCrate.Parent = gameObject;
		childCrate.AllowNeighborHit = true;
		childCrate.ColorSensitive = false;
	}

	public void AddChainLock ()
	{
		if (Scrambled.Length == 9) {
			if (index == 4 || index == 7) {
				return;
			}
		}


		GameObject child = GameObject.Instantiate (ChainLockPrefab, transform.position, Quaternion.identity);
		child.transform.parent = transform;
		Child = child;
		child.tag = tag;
		Crate childCrate = child.GetComponent<Crate> ();
		childCrate.Parent = gameObject;
		childCrate.AllowNeighborHit = true;
		childCrate.ColorSensitive = false;

		// The chain-lock prefab must already carry its own Child crate, which gets the same
		// settings.
		Crate childCrate2 = childCrate.Child.GetComponent<Crate> ();
		childCrate2.AllowNeighborHit = true;
		childCrate2.ColorSensitive = false;
		childCrate2.tag = tag;
	}

	public void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{
		// While a chain is attached, hits go to it and the piece cannot turn.
		if (Child) {
			Child.GetComponent<Crate> ().OnHit (jewel, neighborHit, powerup);
		} else {		
			if (IsResolved () || IsRotating) {
				return;
			}

			if (!IsRotating) {
				// The flag is set before the coroutine starts, so a second hit in the same frame
				// is ignored.
				IsRotating = true;
				StartCoroutine (Rotate ());
			}
		}
	}

	//  Checks whether the piece is back to its correct position.
	public bool IsResolved ()
	{
		// A chained piece never counts as solved, even at the right angle.
		if ((degree + PuzzleDegree) == 0 && Child == null) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Fades the glow in by 0.01 alpha per frame until it reaches 1. It then pulses forever between
	/// 0.8 and 1 in steps of 0.003 per frame, about 67 frames each way.
	/// </summary>
	IEnumerator AddGlowEffect (SpriteRenderer _effect)
	{
		_effect.gameObject.SetActive (true);

		while (_effect.color.a < 1.0f) {
			Color c = _effect.color;
			c.a += 0.01f;
			_effect.color = c;
			yield return null;
		}

		while (true) {
			while (_effect.color.a < 1.0f) {
				Color c = _effect.color;
				c.a += 0.003f;
				_effect.color = c;
				yield return null;
			}

			while (_effect.color.a > 0.8f) {
				Color c = _effect.color;
				c.a -= 0.003f;
				_effect.color = c;
				yield return null;
			}

			yield return null;
		}
	}

	public void Reveal ()
	{
		if (Solved.Length > 0) {
		}

		// Detached so the effect survives if the piece is destroyed below.
		RevealEffect.transform.parent = null;

		if (!RevealSoundsPlayed [puzzleGroup]) {
			RevealSoundsPlayed [puzzleGroup] = true;
			if (RevealSound) {
				SoundManager.current.PlaySound (RevealSound);
			}
		}

		if (!IsRevealEffectPlayed) {
			IsRevealEffectPlayed = true;
			RevealEffect.SetActive (true);
		}


		// An empty Replacement keeps the piece on the board with a glow; any other value explodes
		// it.
		if (Replacement == string.Empty) {
			StartCoroutine (AddGlowEffect (Glow));
		} else {

			if (DestroyEffect) {
				DestroyEffect.transform.parent = null;
				DestroyEffect.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));
				DestroyEffect.SetActive (true);

				for (int a=0; a< ExplosionBits.Length; a++) {
					// The force is applied two units below the piece's centre, so each bit is
					// pushed up and also spun by the torque.
					ExplosionBits [a].GetComponent<Rigidbody2D>().AddForceAtPosition (ExplosionForce, new Vector2 (transform.position.x, transform.position.y - 2));
					ExplosionBits [a].GetComponent<Rigidbody2D>().AddTorque (ExplosionTorque);
				}
			}

			if (Replacement == "Mystery2" && index == 6) {
				Replacement = "Switch";
			}

			// SwitchSmall becomes Switch for index 6 and above and Mystery for 0 to 5.
			if (Replacement == "SwitchSmall") {
				if (index > 5) {
					Replacement = "Switch";
				} else {
					Replacement = "Mystery";
				}
			}

			if (Replacement == "Switch") {
				// Only piece 4 of a multi-piece puzzle with a prefab, or a single-piece puzzle,
				// becomes a torch switch; other switch pieces become a Crate.
				if ((index == 4 && SwitchPrefab != null) || Scrambled.Length == 1) {
					GameObject Switch = GameObject.Instantiate (SwitchPrefab, new Vector3 (column, row, 0), Quaternion.identity);
					TorchSwitch SwitchScript = Switch.GetComponent<TorchSwitch> ();
					SwitchScript.SetLocation (column, row);

					if (Scrambled.Length == 1) {
						// Code steps by two per index: index 6 gives 81, 7 gives 83 and 8 gives
						// 85.
						SwitchScript.Code = 81 + (index - 6) * 2;
					} else {
						SwitchScript.Code = 81;
					}

					// Init runs after Code is set; the switch is then linked to the torch with
					// code one lower, written into the level map and registered with the level.
					SwitchScript.Init ();
					SwitchScript.TargetTorch = GameManager.current.getLevel ().GetTorchByCode (SwitchScript.Code - 1);
					GameManager.current.getLevel ().setLevelMapCodeAtLocation (SwitchScript.Code, column, row);
					GameManager.current.getLevel ().SetBlockLocation (SwitchScript, column, row);
					GameManager.current.getLevel ().AddTorchSwitch (SwitchScript);
				} else {
					GameManager.current.AddItem ("Crate", column, row);
				}
			} else {

				if (Replacement == "Mystery") {

					// Maps indexes 1 to 9 to item names; any other index leaves "Mystery", which
					// is passed to AddItem as it stands.
					if (index == 1) {
						Replacement = "Crate";
					}

					if (index == 2) {
						Replacement = "HardRock3";
					}

					if (index == 3) {
						Replacement = "HardRockChainLock";
					}

					if (index == 4) {
						Replacement = "SoftRock2";
					}

					if (index == 5) {
						Replacement = "Skull";
					}

					if (index == 6) {
						Replacement = "BlackGhost";
					}

					if (index == 7) {
						Replacement = "WanderingSpider";
					}

					if (index == 8) {
						Replacement = "PurpleGhostInferno";
					}

					if (index == 9) {
						Replacement = "Bat";
					}

				} else if (Replacement == "Mystery2") {

					if (index == 0) {
						Replacement = "AngryWall";
					}

					if (index == 1) {
						Replacement = "AngryRock";
					}

					if (index == 2) {
						Replacement = "Leaves";
					}

					if (index == 3) {
						Replacement = "BrownLeaves";
					}

					if (index == 4) {
						// Index 4 adds no item and only writes map code 1 at the cell.
						Replacement = string.Empty;
						GameManager.current.getLevel ().setLevelMapCodeAtLocation (1, column, row);
					}

					if (index == 5) {
						Replacement = "JungleFruit";
					}

					if (index == 6) {
					}

					if (index == 7) {
						Replacement = "Bomb";
					}

					if (index == 8) {
						Replacement = "WanderingSpiderHard";
					}

					if (index == 9) {
						Replacement = "Bug";
					}

				} else if (Replacement == "Mystery3") {
					// Indexes 0 to 3 map to items; any other index passes "Mystery3" to AddItem as
					// it stands.
					if (index == 0) {
						Replacement = "Flower";
					}

					if (index == 1) {
						Replacement = "WanderingSpiderHard";
					}

					if (index == 2) {
						Replacement = "Bug";
					}

					if (index == 3) {
						Replacement = "AngryWall";
					}
				}

				if (Replacement != string.Empty) {
					GameManager.current.AddItem (Replacement, column, row);
				}
				Destroy (gameObject);
			}
		}
	}

	IEnumerator Rotate ()
	{
		SoundManager.current.PlayPuzzleTurnSound ();

		// 18 frames of 5 degrees turn the piece by 90 degrees per hit.
		for (int a=0; a< 18; a++) {
			MyTransform.Rotate (new Vector3 (0, 0, 5), Space.Self);
			degree += 5;
			yield return null;
		}

		// Degree only grows in steps of 90, so wrapping keeps it at 0, 90, 180 or 270; e.g. 270
		// plus 90 gives 360, which becomes 0.
		if (degree >= 360) {
			degree = degree - 360;
		}

		if ((degree + PuzzleDegree) == 0) {
			GameManager.current.OnPuzzleResolve ();

			if (MysteryGlow != null) {
				MysteryGlow.SetActive (true);
			}
		}

		IsRotating = false;
		yield return null;
	}
}
