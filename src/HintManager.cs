/*
 * Runs a scripted tutorial on top of the game board for the player's newest unlocked level, then
 * hands control back to normal play. OnEnable decides whether a script runs at all, covers every
 * playable board cell with a gray overlay, and starts the one coroutine whose level number
 * matches. Each script follows the same pattern. It slides this panel up or down, sets the
 * tutorial text, and uncovers only the cells or icons involved. It then polls shared state until
 * the player does the step: the continue button going inactive, correctMove turning true, the
 * active booster name changing, or the board settling. Moves are checked through IsMoveValid
 * against the targetJewel and destinationJewel pair that the current hint loop last stored. At the
 * end each script slides the panel off screen, switches the game to Play mode and deactivates this
 * object, which also stops the arrow animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintManager : MonoBehaviour {

	/// <summary>
	/// Points at the most recently enabled instance, because OnEnable assigns it each time the
	/// object is enabled.
	/// </summary>
	public static HintManager current;
	/// <summary>
	/// This panel's own RectTransform; SlideUp and SlideDown move only its anchored y to bring the
	/// text box on and off screen.
	/// </summary>
	RectTransform rect;
	/// <summary>
	/// Holds the single booster or spell name the current step expects ("Curse", "Potion",
	/// "SpellBook", "Inferno", "Vines", "Whirlpool", "Storm"); it starts empty, and within this
	/// class it is only ever written.
	/// </summary>
	public string AllowedBooster = string.Empty;
	/// <summary>
	/// Moved on a loop by AnimateArrow; each script places it next to the item being introduced and
	/// hides it again afterwards.
	/// </summary>
	public RectTransform ArrowRect;
	/// <summary>
	/// Acts as a gate: a script activates it and then polls activeInHierarchy until
	/// OnContinueButtonPressed deactivates it.
	/// </summary>
	public GameObject ContinueButton;
	public Text TutotialText;
	public GameObject HintHandObj;
	/// <summary>
	/// Template cloned once per playable cell by InstantiateCells; an active clone grays out the
	/// cell it covers.
	/// </summary>
	public GameObject CellOverGround;
	/// <summary>
	/// One overlay per playable cell, each placed at world position (column, row), so a cell can be
	/// found by comparing its x and y with a jewel's column and row.
	/// </summary>
	List<GameObject> cellOvergrounds = new List<GameObject>();


	Camera gameCamera;
	Level level;
	/// <summary>
	/// Stays false while a hint loop keeps replaying. OnMove sets it true only after an expected
	/// swap has been accepted and the board has settled, and scripts reset it before each new step.
	/// </summary>
	bool correctMove;
	/// <summary>
	/// Together with destinationJewel, stores the expected swap pair for the current step; every
	/// pass of a hint loop overwrites both, and IsMoveValid compares them against the player's
	/// move.
	/// </summary>
	Jewel targetJewel;
	Jewel destinationJewel;

	void OnEnable () {
		
		// Assigned before any early exit, so the static reference is set even when the object is
		// about to be destroyed.
		current = this;
		rect = GetComponent<RectTransform>();
		gameCamera = Camera.main;
		// Without a level there is nothing to overlay or explain, so the object removes itself;
		// the other branch does the same once the tutorial for this level is judged already seen.
		level = GameManager.current.getLevel ();
		if (level == null) {
			Destroy (gameObject);
			return;
		}
		// Play mode must be set here because the scripts normally set it when they finish, and
		// none of them runs on this path.
		if (IsHintShown (level.LevelNumber)) {
			GameManager.current.GameMode = GameManager.GameModes.Play;
			Destroy (gameObject);
			return;
		}
		// The overlays must exist before a script starts, since the scripts immediately gray and
		// ungray them. Each clone starts active, so the whole board begins grayed.
		InstantiateCells ();
		// Only the level numbers listed here have a script; for any other number the overlays and
		// the arrow loop are set up, but no tutorial coroutine starts.
		if (level.LevelNumber == 1) StartCoroutine (ShowHint1 ());
		if (level.LevelNumber == 2) StartCoroutine (ShowHint2 ());
		if (level.LevelNumber == 3) StartCoroutine (ShowHint3 ());
		if (level.LevelNumber == 4) StartCoroutine (ShowHint4 ());
		if (level.LevelNumber == 5) StartCoroutine (ShowHint5 ());
		if (level.LevelNumber == 6) StartCoroutine (ShowHint6 ());
		if (level.LevelNumber == 7) StartCoroutine (ShowHint7 ());
		if (level.LevelNumber == 8) StartCoroutine (ShowHint8 ());
		if (level.LevelNumber == 9) StartCoroutine (ShowHint9 ());
		if (level.LevelNumber == 11) StartCoroutine (ShowHint11 ());
		if (level.LevelNumber == 12) StartCoroutine (ShowHint12 ());
		if (level.LevelNumber == 14) StartCoroutine (ShowHint14 ());
		if (level.LevelNumber == 15) StartCoroutine (ShowHint15 ());
		if (level.LevelNumber == 18) StartCoroutine (ShowHint18 ());
		if (level.LevelNumber == 23) StartCoroutine (ShowHint23 ());
		if (level.LevelNumber == 99) StartCoroutine (ShowHint99 ());

		// Runs alongside the script for the object's whole active life, whether or not the arrow
		// is visible; deactivating the object at the end of a script stops it.
		StartCoroutine (AnimateArrow());
	}

	/// <summary>
	/// Each cycle nudges the arrow 3 units left and 3 up per frame for 15 frames, a total of (-45,
	/// +45), then undoes it over 15 frames and pauses one more frame. Because it counts frames, its
	/// speed depends on the frame rate. Every forward step is matched by a backward step, so the
	/// arrow always returns to wherever a script last placed it.
	/// </summary>
	IEnumerator AnimateArrow(){
		while (true) {
			for(int i=0 ; i<15 ; i++){
				ArrowRect.anchoredPosition += new Vector2 (-3, 3);
				yield return null;
			}
			for(int i=0 ; i<15 ; i++){
				ArrowRect.anchoredPosition -= new Vector2 (-3, 3);
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Releases any script waiting on the continue gate: the script sees the button go inactive on
	/// its next polled frame.
	/// </summary>
	public void OnContinueButtonPressed(){
		SoundManager.current.PlayClickSound ();
		ContinueButton.SetActive (false);
	}

	/// <summary>
	/// Moves the panel up with an accelerating speed until its anchored y reaches _yPosition. The
	/// speed starts at 30 units per frame and grows by 50 per real second. It uses
	/// realtimeSinceStartup, so the motion still runs when Time.timeScale is changed. For example,
	/// going from -1500 to -100 at about 60 fps, the first frame moves about 30.8 units and the
	/// steps keep growing. The clamp lands the panel exactly on -100, so the loop ends. If the
	/// panel already sits at or above the target, nothing moves.
	/// </summary>
	public IEnumerator SlideUp(float _yPosition){
		float gravity = 50f;
		float velocity = 30f;
		float lastTime = Time.realtimeSinceStartup;
		while (rect.anchoredPosition.y < _yPosition) {
			velocity += gravity * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			Vector2 _pos = rect.anchoredPosition;
			// Clamping to the target prevents overshoot and guarantees the loop condition becomes
			// false; the lower bound of -2000 only matters if the panel starts below it.
			_pos.y = Mathf.Clamp (_pos.y + velocity, -2000, _yPosition);
			rect.anchoredPosition = _pos;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Mirror of SlideUp: it moves down with the same growing speed and clamps to _yPosition from
	/// above. Scripts use -1500 to park the panel off screen, and small values such as -400 to move
	/// the text out of the way of the highlighted cells.
	/// </summary>
	public IEnumerator SlideDown(float _yPosition){
		float gravity = 50f;
		float velocity = 30f;
		float lastTime = Time.realtimeSinceStartup;
		while (rect.anchoredPosition.y > _yPosition) {
			velocity += gravity * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			Vector2 _pos = rect.anchoredPosition;
			_pos.y = Mathf.Clamp (_pos.y - velocity, _yPosition, 2000);
			rect.anchoredPosition = _pos;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Returns false only when the given level equals the last unlocked level, so a tutorial plays
	/// only on the player's newest level. For example, if the last unlocked level is 5, replaying
	/// level 3 returns true and OnEnable skips straight to Play mode.
	/// </summary>
	public bool IsHintShown(int level)
	{
		if (ScoreManager.instance().GetLastUnlockedLevel() == level) return false;
		return true;
	}

	/// <summary>
	/// Level 1 script: an intro message, then a pointer at the moves and score area, two guided
	/// swaps, and a final goal message showing the level's target score.
	/// </summary>
	IEnumerator ShowHint1(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "The secrets of the \njungle await you, \nbrave explorer!";
		yield return StartCoroutine (SlideUp (-100));
		ContinueButton.SetActive (true);
		// Polling once per frame keeps the script paused on this message until the player taps
		// continue.
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Remaining moves and current score appear here.";
		yield return StartCoroutine (SlideUp (300));
		// Set in anchored UI coordinates, unlike the booster scripts, which place the arrow by
		// world position next to an icon.
		ArrowRect.anchoredPosition = new Vector2 (-273, 345);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-400));
		TutotialText.text = "Match 3 or more gems to score points.";
		// Each pass rebuilds the hint from whatever jewels currently occupy these cells and
		// replays the hand animation, once a second, until the expected swap is made. Jewel order
		// matters: index 0 and 1 are the swap pair that IsMoveValid checks, and the rest are the
		// jewels the swap will line up.
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (4, 4);
			destinationJewel = level.GetJewel (4, 5);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (3, 5);
			hint.jewels [3] = level.GetJewel (5, 5);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		// Re-grays the board after the first swap so the next step can uncover only its own cells.
		GrayAll ();
		// Waits for the board to settle before sliding the panel, so the message does not move
		// while jewels are still falling.
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideUp (200));
		TutotialText.text = "Well done!\nNow try this one.";
		// Must be reset before the next loop, or it would exit at once using the previous step's
		// success.
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (6, 3);
			destinationJewel = level.GetJewel (5, 3);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (5, 2);
			hint.jewels [3] = level.GetJewel (5, 1);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		// TargetScore is read at this moment, so the message shows the level's current target as a
		// plain number.
		TutotialText.text = "Impressive!\nKeep going to score " + level.TargetScore + " points.";
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		correctMove = false;
		HintHandObj.SetActive (false);
		// The whole board is uncovered before handing over, since normal play has no overlays.
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		// -1500 is the off-screen parking position that all scripts end with before switching to
		// Play mode.
		yield return StartCoroutine (SlideDown (-1500));

		GameManager.current.GameMode = GameManager.GameModes.Play;

		// Deactivating the object ends this coroutine and AnimateArrow; OnEnable would run the
		// whole decision again if it were re-enabled.
		gameObject.SetActive (false);
		yield return null;
	}
	/// <summary>
	/// Level 2 script: one swap that lines up four gems, then a second swap that matches the
	/// resulting piece; the panel moves from -500 up to 300 between the two steps.
	/// </summary>
	IEnumerator ShowHint2(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match 4 gems to\ncreate a silver Power-Up!";
		yield return StartCoroutine (SlideUp (-500));
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 5;
			hint.jewels = new Jewel[5];
			targetJewel = level.GetJewel (3, 5);
			destinationJewel = level.GetJewel (4, 5);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (4, 3);
			hint.jewels [3] = level.GetJewel (4, 4);
			hint.jewels [4] = level.GetJewel (4, 6);
			UnGray (hint);

			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match Power-Ups to use them.\nTry it now!";
		yield return StartCoroutine (SlideUp (300));
		// Grayed after the slide, so the player first sees the result of the previous step on the
		// uncovered board.
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (4, 3);
			destinationJewel = level.GetJewel (3, 3);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (1, 3);
			hint.jewels [3] = level.GetJewel (2, 3);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		HintHandObj.SetActive (false);
		UnGrayAll ();
		yield return new WaitForSeconds (0.5f);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));

		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 3 script: one swap completing both a row and a column through the shared cell (six
	/// jewels in the hint), then a follow-up swap that uses the resulting piece.
	/// </summary>
	IEnumerator ShowHint3(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Create a cross match to make a gold Power-Up!";
		yield return StartCoroutine (SlideUp (-500));
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 6;
			hint.jewels = new Jewel[6];
			targetJewel = level.GetJewel (4, 3);
			destinationJewel = level.GetJewel (3, 3);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (1, 3);
			hint.jewels [3] = level.GetJewel (2, 3);
			hint.jewels [4] = level.GetJewel (3, 4);
			hint.jewels [5] = level.GetJewel (3, 5);
			UnGray (hint);

			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Now match the gold Power-Up to use it!";
		yield return StartCoroutine (SlideUp (300));
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (3, 3);
			destinationJewel = level.GetJewel (3, 2);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (3, 1);
			hint.jewels [3] = level.GetJewel (3, 0);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		HintHandObj.SetActive (false);
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));

		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 4 script: two guided swaps next to fixed board items, then a continue gate before play
	/// starts.
	/// </summary>
	IEnumerator ShowHint4(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "match next to fruits to pop them";
		yield return StartCoroutine (SlideUp (-500));
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (7, 6);
			destinationJewel = level.GetJewel (6, 6);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (6, 5);
			hint.jewels [3] = level.GetJewel (6, 4);
			UnGray (hint);

			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Use power-ups to pop obsticles";
		yield return StartCoroutine (SlideUp (300));
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (6, 4);
			destinationJewel = level.GetJewel (6, 3);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (6, 2);
			hint.jewels [3] = level.GetJewel (6, 1);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		HintHandObj.SetActive (false);
		GrayAll ();
		TutotialText.text = "Good Job!\nNow pop them all.";
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}		
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));

		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 5 script: three guided swaps, each explained with its own message. Only the two
	/// swapped jewels are set in each hint. Unset slots stay null, and UnGray skips them.
	/// </summary>
	IEnumerator ShowHint5(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Lets try matching silver power-ups!";
		yield return StartCoroutine (SlideUp (-200));
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 2;
			hint.jewels = new Jewel[2];
			targetJewel = level.GetJewel (7, 7);
			destinationJewel = level.GetJewel (7, 6);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		UnGrayAll ();
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Now try matching gold power-ups!";
		yield return StartCoroutine (SlideUp (300));
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (4, 3);
			destinationJewel = level.GetJewel (4, 4);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		UnGrayAll ();
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match silver and gold Power-Ups for the ultimate blast!";
		yield return StartCoroutine (SlideUp (400));
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (1, 1);
			destinationJewel = level.GetJewel (1, 2);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		UnGrayAll ();
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Booster tutorial for slot 0. It points at the icon, explains it over two continue gates,
	/// then waits for the player to select the booster and use it on one highlighted tile.
	/// </summary>
	IEnumerator ShowHint6(){
		// Index 0 matches the booster slot introduced here; the same index is passed to
		// GetBoosterGameObject below.
		GameBoardHeader.current.HideCounter (0);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Well done!\nYou just unlocked the curse booster.";
		yield return StartCoroutine (SlideUp (300));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (0);
		// Placed in world space at a fixed offset (+1.2, -1.5) from the icon; the tap hand further
		// down uses a smaller offset (+1.0, -0.8) from the same icon.
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		TutotialText.text = "Curse boosters can pop one tile!";
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		// Set before the tap hint is shown, so the expected name is already in place while the
		// script waits for ActiveBooster to become "Curse".
		AllowedBooster = "Curse";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap on the curse icon to select it.";
		while (GameBoardHeader.current.ActiveBooster != "Curse") {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		var _jewel = level.GetJewel (4, 4);

		Match hint = new Match();
		hint.length = 1;
		hint.jewels = new Jewel[1];
		hint.jewels[0] = _jewel;
		UnGray (hint);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (_jewel.transform.position.x + 1.0f, _jewel.transform.position.y - 0.8f));

		yield return StartCoroutine (SlideDown (-400));
		TutotialText.text = "Now tap this tile to use it!";
		// An empty ActiveBooster after selecting means the booster has been used on the board, so
		// the script then only has to wait for the board to settle.
		while (GameBoardHeader.current.ActiveBooster != String.Empty) {
			yield return null;
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		HintHandObj.SetActive (false);
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 7 script: a swap lining up five gems (six jewels in the hint, including the moved
	/// one), then a swap of the resulting piece with a neighbour, then a continue gate.
	/// </summary>
	IEnumerator ShowHint7(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Line up 5 gems to create a Super-Gem";
		yield return StartCoroutine (SlideUp (-500));
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 6;
			hint.jewels = new Jewel[6];
			targetJewel = level.GetJewel (3, 5);
			destinationJewel = level.GetJewel (4, 5);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (4, 3);
			hint.jewels [3] = level.GetJewel (4, 4);
			hint.jewels [4] = level.GetJewel (4, 6);
			hint.jewels [5] = level.GetJewel (4, 7);
			UnGray (hint);

			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Incredible! Now match the Super-Gem with another gem.";
		yield return StartCoroutine (SlideUp (300));
		GrayAll ();
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 2;
			hint.jewels = new Jewel[2];
			targetJewel = level.GetJewel (4, 3);
			destinationJewel = level.GetJewel (5, 3);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1.2f);
		}
		UnGrayAll ();
		while (!GameManager.current.IsLanded) {
			yield return null;
		}
		HintHandObj.SetActive (false);
		TutotialText.text = "Use Super-Gems to pop all gems of one color.";
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Booster tutorial for slot 1. It works like the slot 0 script, but finishes as soon as a
	/// power-up jewel appears on the board rather than on a booster-name change.
	/// </summary>
	IEnumerator ShowHint8(){
		GameBoardHeader.current.HideCounter (1);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Fantastic!\nYou just unlocked the Potion booster.";
		yield return StartCoroutine (SlideUp (300));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (1);
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		TutotialText.text = "Potion boosters upgrade one gem to a Power-Up.";
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		AllowedBooster = "Potion";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap the Potion icon to use it now!";

		// The board gaining any power-up jewel is taken as proof that the booster was used.
		// getLevel is called again on each poll instead of reusing the cached level.
		while (GameManager.current.getLevel().GetRandomPowerUpJewel() == null) {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1);

		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 9 script: a single guided swap with no continue gate, then a direct return to play.
	/// </summary>
	IEnumerator ShowHint9(){
		
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match gems next to obstacles to damage them.";
		yield return StartCoroutine (SlideUp (-100));
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 5;
			hint.jewels = new Jewel[5];
			targetJewel = level.GetJewel (4, 8);
			destinationJewel = level.GetJewel (4, 7);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (3, 7);
			hint.jewels [3] = level.GetJewel (5, 7);
			hint.jewels [4] = level.GetJewel (4, 7);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Spell tutorial chain, also used by levels 15, 18 and 23 with a different spell index and
	/// tile. The script points at slot 2, waits for the book to open, then narrows AllowedBooster
	/// to one spell and waits for it to be selected. Finally it highlights one tile and waits until
	/// ActiveBooster stops being that spell.
	/// </summary>
	IEnumerator ShowHint11(){
		GameBoardHeader.current.HideCounter (2);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Excellent!\nYou just unlocked your Spell Book!";
		yield return StartCoroutine (SlideUp (200));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (2);
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		AllowedBooster = "SpellBook";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap the spell book to open it!";
		// The book must be open before GetSpellObject is called, so the spell icon's position can
		// be read for the tap hint.
		while (!GameBoardHeader.current.IsSpellBookOpen) {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		// AllowedBooster moves from the book to the specific spell only after the book is open, so
		// each stage expects exactly one choice.
		AllowedBooster = "Inferno";
		boosterIcon = GameBoardHeader.current.GetSpellObject (0);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Now tap the Inferno spell to select it.";
		while (GameBoardHeader.current.ActiveBooster != "Inferno") {
			yield return null;
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		var _jewel = level.GetJewel (4, 4);

		Match hint = new Match();
		hint.length = 1;
		hint.jewels = new Jewel[1];
		hint.jewels[0] = _jewel;
		UnGray (hint);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (_jewel.transform.position.x + 1.0f, _jewel.transform.position.y - 0.8f));

		yield return StartCoroutine (SlideDown (-400));
		TutotialText.text = "Now tap this tile to use it!";
		UnGray (hint);
		// Waits until the selection is no longer "Inferno", which happens once it has been cast or
		// cleared.
		while (GameBoardHeader.current.ActiveBooster == "Inferno") {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 12 script: a single guided swap, then the panel leaves and play starts.
	/// </summary>
	IEnumerator ShowHint12(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match this gem to clear the leaves behind them.";
		yield return StartCoroutine (SlideUp (-400));
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 5;
			hint.jewels = new Jewel[5];
			targetJewel = level.GetJewel (4, 3);
			destinationJewel = level.GetJewel (4, 4);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (3, 4);
			hint.jewels [3] = level.GetJewel (5, 4);
			hint.jewels [4] = level.GetJewel (4, 4);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 14 script: a single guided swap, then play starts after a short pause.
	/// </summary>
	IEnumerator ShowHint14(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Match this gem to collect the Relic.";
		yield return StartCoroutine (SlideUp (100));
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 5;
			hint.jewels = new Jewel[5];
			targetJewel = level.GetJewel (3, 1);
			destinationJewel = level.GetJewel (4, 1);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (4, 0);
			hint.jewels [3] = level.GetJewel (4, 2);
			hint.jewels [4] = level.GetJewel (4, 3);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		// The extra 1.5 seconds lets the effect of the swap play out before the panel slides away.
		yield return new WaitForSeconds (1.5f);
		UnGrayAll ();
		HintHandObj.SetActive (false);
		UnGrayAll ();
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Same chain as level 11, for spell index 1 and tile (1, 0); after the cast it waits one more
	/// second before sliding away.
	/// </summary>
	IEnumerator ShowHint15(){
		GameBoardHeader.current.HideCounter (2);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Excellent!\nYou just unlocked your second Spell!";
		yield return StartCoroutine (SlideUp (300));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (2);
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		AllowedBooster = "SpellBook";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap the spell book to open it!";
		while (!GameBoardHeader.current.IsSpellBookOpen) {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		AllowedBooster = "Vines";
		boosterIcon = GameBoardHeader.current.GetSpellObject (1);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Now tap the Vines spell to select it.";
		while (GameBoardHeader.current.ActiveBooster != "Vines") {
			yield return null;
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		var _jewel = level.GetJewel (1, 0);

		Match hint = new Match();
		hint.length = 1;
		hint.jewels = new Jewel[1];
		hint.jewels[0] = _jewel;
		UnGray (hint);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (_jewel.transform.position.x + 1.0f, _jewel.transform.position.y - 0.8f));

		yield return StartCoroutine (SlideDown (-200));
		TutotialText.text = "Now tap this tile to use it!";
		UnGray (hint);
		while (GameBoardHeader.current.ActiveBooster == "Vines") {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Same chain as level 11, for spell index 2 and tile (1, 1), with the panel moved to -100 so
	/// the tile stays visible.
	/// </summary>
	IEnumerator ShowHint18(){
		GameBoardHeader.current.HideCounter (2);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Great!\nYou just unlocked your third Spell!";
		yield return StartCoroutine (SlideUp (300));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (2);
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		AllowedBooster = "SpellBook";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap the spell book to open it!";
		while (!GameBoardHeader.current.IsSpellBookOpen) {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		AllowedBooster = "Whirlpool";
		boosterIcon = GameBoardHeader.current.GetSpellObject (2);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Now tap the Whirlpool spell to select it.";
		while (GameBoardHeader.current.ActiveBooster != "Whirlpool") {
			yield return null;
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		var _jewel = level.GetJewel (1, 1);

		Match hint = new Match();
		hint.length = 1;
		hint.jewels = new Jewel[1];
		hint.jewels[0] = _jewel;
		UnGray (hint);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (_jewel.transform.position.x + 1.0f, _jewel.transform.position.y - 0.8f));

		yield return StartCoroutine (SlideDown (-100));
		TutotialText.text = "Now tap this tile to use it!";
		UnGray (hint);
		while (GameBoardHeader.current.ActiveBooster == "Whirlpool") {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Same chain as level 11, for spell index 3 and tile (4, 4), with the panel moved to -600.
	/// </summary>
	IEnumerator ShowHint23(){
		GameBoardHeader.current.HideCounter (2);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		TutotialText.text = "Wonderful!\nYou just unlocked the last Spell!";
		yield return StartCoroutine (SlideUp (300));
		var boosterIcon = GameBoardHeader.current.GetBoosterGameObject (2);
		ArrowRect.transform.position = new Vector2 (boosterIcon.transform.position.x + 1.2f, boosterIcon.transform.position.y - 1.5f);
		ArrowRect.gameObject.SetActive (true);
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		ArrowRect.gameObject.SetActive (false);
		AllowedBooster = "SpellBook";
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Tap the spell book to open it!";
		while (!GameBoardHeader.current.IsSpellBookOpen) {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		AllowedBooster = "Storm";
		boosterIcon = GameBoardHeader.current.GetSpellObject (3);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (boosterIcon.transform.position.x + 1.0f, boosterIcon.transform.position.y - 0.8f));
		TutotialText.text = "Now tap the Storm spell to select it.";
		while (GameBoardHeader.current.ActiveBooster != "Storm") {
			yield return null;
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		var _jewel = level.GetJewel (4, 4);

		Match hint = new Match();
		hint.length = 1;
		hint.jewels = new Jewel[1];
		hint.jewels[0] = _jewel;
		UnGray (hint);
		HintHandObj.SetActive (true);
		HintHand.current.ShowTap (new Vector2 (_jewel.transform.position.x + 1.0f, _jewel.transform.position.y - 0.8f));

		yield return StartCoroutine (SlideDown (-600));
		TutotialText.text = "Now tap this tile to use it!";
		UnGray (hint);
		while (GameBoardHeader.current.ActiveBooster == "Storm") {
			yield return null;
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;
		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Level 99 script: it first reveals three chosen cells while showing the message, then walks
	/// through two swaps. The cell at (4, 6) is kept uncovered throughout, because it is ungrayed
	/// again after each GrayAll.
	/// </summary>
	IEnumerator ShowHint99(){
		yield return new WaitForSeconds (1);
		SoundManager.current.PlayBoardMoveSound ();
		GrayAll ();
		// UnGrayCell takes column then row, which matches how the overlays are positioned.
		UnGrayCell (4, 6);
		UnGrayCell (5, 6);
		UnGrayCell (3, 5);
		TutotialText.text = "Use Power-Ups to destroy Skulls!";
		yield return StartCoroutine (SlideUp (-300));
		ContinueButton.SetActive (true);
		while (ContinueButton.activeInHierarchy) {
			yield return null;
		}
		GrayAll ();
		TutotialText.text = "Match this gem to use the Power-Up.";
		UnGrayCell (4, 6);
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (6, 5);
			destinationJewel = level.GetJewel (6, 6);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (5, 6);
			hint.jewels [3] = level.GetJewel (7, 6);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		GrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1);
		TutotialText.text = "Now Match this one to destroy the Skull!";
		UnGrayCell (4, 6);
		// Reset needed because the first loop of this script left correctMove true.
		correctMove = false;
		while (!correctMove) {
			HintHandObj.SetActive (true);
			Match hint = new Match ();
			hint.length = 4;
			hint.jewels = new Jewel[4];
			targetJewel = level.GetJewel (2, 6);
			destinationJewel = level.GetJewel (2, 5);
			hint.jewels [0] = targetJewel;
			hint.jewels [1] = destinationJewel;
			hint.jewels [2] = level.GetJewel (1, 5);
			hint.jewels [3] = level.GetJewel (3, 5);
			UnGray (hint);
			HintHand.current.ShowHint (hint);
			yield return new WaitForSeconds (1);
		}
		UnGrayAll ();
		HintHandObj.SetActive (false);
		yield return new WaitForSeconds (1.5f);
		SoundManager.current.PlayBoardMoveSound ();
		yield return StartCoroutine (SlideDown (-1500));
		GameManager.current.GameMode = GameManager.GameModes.Play;

		gameObject.SetActive (false);
		yield return null;
	}

	/// <summary>
	/// Pulses an object's scale 10 times. Each pulse grows x and y by 0.01 per frame for 25 frames
	/// (+0.25), then shrinks back the same way, and the scale ends at exactly 1.
	/// </summary>
	IEnumerator highlight(GameObject myObject){
		for (int j = 0; j < 10; j++) {
			for (int i = 0; i < 25; i++) {
				// Unity objects test false once destroyed, so the pulse stops touching the object
				// if it disappears mid-animation; the loops then finish without yielding.
				if (myObject) {
					myObject.transform.localScale += new Vector3 (.01f, .01f, 0f);
					yield return null;
				}
			}
			for (int i = 0; i < 25; i++) {
				if (myObject) {
					myObject.transform.localScale -= new Vector3 (.01f, .01f, 0f);
					yield return null;
				}
			}
			yield return null;
		}
		if (myObject) {
			myObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}
		yield return null;
	}

	void InitMessages(float yPosition){
		Level level = GameManager.current.getLevel ();
		int maxLimit = level.Columns;
		if (level.Rows > maxLimit) {
			maxLimit = level.Rows;
		}
	}

	/// <summary>
	/// Converts a fraction of screen height to a world y, then lowers it by a tenth of the larger
	/// board dimension. For example, a 9-by-9 board at yPercent 0.5 gives the world y of the
	/// screen's middle minus 0.9.
	/// </summary>
	float GetYPosition(float yPercent){
		int maxLimit = level.Columns;
		if (level.Rows > maxLimit) {
			maxLimit = level.Rows;
		}
		float y = gameCamera.ViewportToWorldPoint (new Vector3 (0, yPercent, 0)).y;
		return (y - maxLimit / 10f);
	}

	/// <summary>
	/// Polls every 0.1 s until the board has settled, then sets correctMove, which ends the current
	/// hint loop on its next check.
	/// </summary>
	IEnumerator OnMove(){
		while (!GameManager.current.IsLanded) {
			yield return new WaitForSeconds (0.1f);
		}
		correctMove = true;
	}

	/// <summary>
	/// Returns true when the player's swap uses the same two cells as the stored expected pair, in
	/// either direction. It compares row and column, not object identity, so a jewel that has since
	/// been replaced in the same cell still counts.
	/// </summary>
	public bool IsMoveValid(Jewel target, Jewel destination){
		// If any of the four jewels is missing (for example, before any hint loop has set the
		// stored pair), every move is rejected.
		if (target && destination  && targetJewel && destinationJewel) {
			if ((target.row == targetJewel.row && target.column == targetJewel.column
			     && destination.row == destinationJewel.row && destination.column == destinationJewel.column)
			    || (destination.row == targetJewel.row && destination.column == targetJewel.column
				    && target.row == destinationJewel.row && target.column == destinationJewel.column)) {				
				// correctMove is not set here directly; OnMove sets it later, so a hint loop ends
				// only after the accepted move has landed.
				StartCoroutine (OnMove());
				return true;
			} 
		} 
		return false;
	}

	/// <summary>
	/// Covers every playable cell; scripts call it before uncovering the cells of the next step.
	/// </summary>
	void GrayAll(){
		for(int i=0 ; i<cellOvergrounds.Count ; i++){
			cellOvergrounds [i].SetActive (true);
		}
	}

	/// <summary>
	/// Uncovers the cell under each jewel in the hint, matching an overlay's x to the jewel's
	/// column and its y to its row. Only the first hint.length entries are read, so length must not
	/// exceed the array size.
	/// </summary>
	void UnGray(Match hint){
		for(int i=0 ; i<hint.length ; i++){
			for (int j = 0; j < cellOvergrounds.Count; j++) {
				// Null slots are skipped, which lets a hint set only the swap pair and leave the
				// other slots empty.
				if (hint.jewels [i]) {
					// Exact float comparison works because the overlays were placed at
					// whole-number positions from integer loop indices.
					if (cellOvergrounds [j].transform.position.x == hint.jewels[i].column) {
						if (cellOvergrounds [j].transform.position.y == hint.jewels[i].row) {
							cellOvergrounds [j].SetActive(false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same position match as UnGray, for a single cell given by column and row, without needing a
	/// Jewel.
	/// </summary>
	void UnGrayCell(int column, int row){
		for (int j = 0; j < cellOvergrounds.Count; j++) {
			if (cellOvergrounds [j].transform.position.x == column) {
				if (cellOvergrounds [j].transform.position.y == row) {
					cellOvergrounds [j].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Hides every overlay, leaving the whole board visible.
	/// </summary>
	void UnGrayAll(){
		for(int i=0 ; i<cellOvergrounds.Count ; i++){
			cellOvergrounds [i].SetActive (false);
		}
	}

	/// <summary>
	/// Walks the level map by column and row and clones one overlay for each cell whose map value
	/// is in the listed set. Cells with other values get no overlay, so they are never grayed.
	/// </summary>
	void InstantiateCells(){
		int[,] map = level.Map;
		for (int i = 0; i < level.Columns; i++) {
			for (int j = 0; j < level.Rows; j++) {
				// A cell qualifies when its value is positive, equals -1 or -23, or lies in -8
				// through -3 inclusive.
				if (map [i, j] > 0 || map [i, j] == -1 || map [i, j] == -23 || (map [i, j] <= -3 && map [i, j] >= -8)) {
					GameObject obj = GameObject.Instantiate(CellOverGround);
					// Positioned at world (column, row), which is the coordinate pair that UnGray
					// and UnGrayCell later compare against.
					obj.transform.position = new Vector2 (i, j);
					obj.SetActive (true);
					cellOvergrounds.Add (obj);
				}
			}
		}
	}

}
