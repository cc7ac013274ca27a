/*
 * Runs one match-three level in a Unity scene. It loads the level model, builds the board from the
 * level's integer map, turns swipes and booster taps into jewel swaps, and drives the match,
 * refill and hint cycle every frame. A swipe passes SwipeJewels and IsMoveValid, and OnJewelMove
 * and OnJewelLand then track when the board moves and settles. Once every jewel has landed,
 * ProcessMatch clears matches until none remain, and CheckNoMoreMoves then ends the turn, opens
 * the out-of-moves flow or reshuffles through Spawn. The shared flags IsLanded, AllowMove,
 * GameRunning and allowHint, together with GameMode, decide when input, refill (DropJewels) and
 * the hint timer may run. The remaining coroutines drive the objectives, pause, shop,
 * out-of-moves, failure and level-cleared windows, and they reload or leave the scene after
 * WindowManager animations finish.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the Level model and the state flags for one board. Its public methods such as OnJewelLand,
/// OnJewelMove, OnValidSwipe, OnHit and AddItem are the entry points through which the match cycle
/// advances, and the static current field makes the one instance reachable from anywhere.
/// </summary>
public class GameManager : MonoBehaviour {

	//Camera to adjust on different screen sizes
	public Camera GameCamera;
	//Left gate which icluse the level usually for closeing purposes UI
	public RectTransform LeftGate;
	//right gate which icluse the level usually for closeing purposes UI
	public RectTransform RightGate;
	//used to play effects on different gates
	public GameObject[] GateDustEffects;
	//indicate the current game mode
	public GameManager.GameModes GameMode;
	//the game play background music
	private AudioSource levelMusic;
	//the delay before a hint is shown
	private float hintDelay = 10f;
	//gating booleans
	public bool AllowMove = true;
	//used to show swipe action hint to user to display which jewels to be swiped
	public GameObject HintHandObj;
	//prompt the user with a lvel complete message
	public GameObject LevelClearedMessageObj;
	//the current level model
	private Level level;
	//a boolean to indicate if the game is running or not
	private bool GameRunning;
	//a flag to indecate if all jewels in the grid are landed
	public bool IsLanded;
	
	/// <summary>
	/// Set false when a swipe is accepted. It becomes true again once ProcessMatch finds no further
	/// match or Spawn finishes, so the idle hint timer only runs between turns.
	/// </summary>
	private bool allowHint;
	//a flag used by the silver a gold boosters to recognise the swiping direction
	public bool LastSilverVertical;
	//game background els
	public GameObject GameBackground;
	//the level cells backgrounds
	public GameObject[] CellBackground;
	//the jewels combo count
	public int ComboCount;
	//the UI notifier for the player
	public RectTransform NoPossibleMovesRect;

	/// <summary>
	/// Resting camera position computed by adjustCamera. The slide-in stops on reaching its x, and
	/// the slide-out stops max + 4 units to the right of it.
	/// </summary>
	private Vector3 cameraLocation = Vector3.zero;

	/// <summary>
	/// When true, the hint delay drops to testModeHintDelay and ShowHint performs the hinted swap
	/// itself instead of only showing the hand.
	/// </summary>
	private bool testMode;

	private float testModeHintDelay = 0.3f;

	/// <summary>
	/// Set by SlideIn. Update moves the camera right every frame until it reaches cameraLocation.x,
	/// then clears it.
	/// </summary>
	private bool shouldSlideIn;

	/// <summary>
	/// Set by SlideOut. Update keeps moving the camera until it is max + 4 units right of
	/// cameraLocation, then clears it.
	/// </summary>
	private bool shoudSlideOut;
	//game effects for jewels
	public GameObject[] TeleporterPrefabs;
	//game effects for jewels
	public GameObject [] LeavePrefabs;
	//game effects for jewels
	public GameObject RopePrefab;
	//game effects for jewels
	public GameObject[] CratePrefabs;
	//game effects for jewels
	public GameObject[] ChainPrefabs;
	//game effects for jewels
	public GameObject[] FirePrefabs;
	//game effects for jewels
	public GameObject WebPrefab;
	//the slide in gravity
	private Vector3 slideGravity = new Vector3(9.8f, 0, 0);
	//the slide in current velocity
	private Vector3 slideVelocity = Vector3.zero;
	//the drop down jewels controller
	private int bombDropCounter;
	//the drop down jewels controller
	private int acornDropCounter;
	//A flag that indicats that the last successful move was vertical
	public bool LastMoveVertical;

	/// <summary>
	/// Reset to false at every StartGame.
	/// </summary>
	public static bool AllowExtraMovesVideo;

	/// <summary>
	/// Reset to zero in StartGame and increased each time an out-of-moves video finishes with
	/// VideoAdWatched set.
	/// </summary>
	public int ExtraMoveVideosWatched;

	public GameObject GrayWindow;

	public GameObject PauseWindow;

	public RectTransform GameboardHeaderRect;

	public RectTransform LevelObjectivesRect;

	public RectTransform LevelClearedWindowRect;

	public RectTransform HeaderRect;

	public Text HeaderTitle;

	public RectTransform MissionFailedRect;

	public Text MissionFailedText;

	public RectTransform OutOfMovesRect;

	public RectTransform ShopRect;

	public RectTransform LoadingRect;

	public Text LoadingText;

	public RectTransform InventoryRect;

	public GameObject BackButton;

	public RectTransform RateWindowRect;

	public GameObject Tutorial;

	/// <summary>
	/// Reset in StartGame and increased by one in OnValidSwipe for each accepted move.
	/// </summary>
	public int LevelMoveStats;

	/// <summary>
	/// Decremented once per valid swipe while above zero, so it never goes below zero.
	/// </summary>
	public int FireSpreadMovesCountDown;

	/// <summary>
	/// Decremented once per valid swipe while above zero, so it never goes below zero.
	/// </summary>
	public int SpiderSpreadMovesCountDown;

	/// <summary>
	/// Checked once, after the initial spawn. If set, it is cleared, a random plain jewel receives
	/// power-up level 3, and the session is marked as having used a booster.
	/// </summary>
	public bool AddVideoFreeBooster;

	/// <summary>
	/// Rope components created during the initial spawn. IsRopeExists and IsMoveValid search this
	/// list linearly to find a rope between two cells.
	/// </summary>
	private List<Rope> ropes = new List<Rope>();

	/// <summary>
	/// Cleared while the objectives back transition or an out-of-moves video runs, so AllowClick
	/// rejects every button and swipe. Only the video path sets it back.
	/// </summary>
	private bool _allowClick = true;

	/// <summary>
	/// Publishes this instance as current in Awake. Unity runs Awake before any Start, so other
	/// objects can already reach the manager in their Start.
	/// </summary>
	private void Awake(){
		current = this;
	}

	// Use this for initialization
	void Start () {

		// Subscribes OnSwipe to the input controller's swipe event. All board input from the
		// player enters through this handler.
		Elreno.ControlKit.current.OnSwipe += new Elreno.ControlKit.MultiDelegate(OnSwipe);

		// Applies only to positive (regular) levels. The chapter is the zero-based level index
		// divided by LevelsPerChapter and passed through Mathf.CeilToInt. Bonus levels and level 0
		// keep the previous chapter.
		if (LevelFactory.CurrentLevel > 0) {
			LevelFactory.CurrentChapter = Mathf.CeilToInt((LevelFactory.CurrentLevel - 1) / LevelFactory.LevelsPerChapter);
		}

		StartGame();
	}

	/// <summary>
	/// Accepts input only when clicks are allowed, the mode is Play or Hint, and the whole board
	/// has landed. Escape pauses only in Play mode, and because it is tested after the landing
	/// check it is ignored while jewels are still moving.
	/// </summary>
	void OnSwipe(Elreno.Actions _action){

		if (!AllowClick ())
			return;
		
		if (GameMode == GameModes.Paused || GameMode == GameModes.BuyOutOfMoves) {
			return;
		}

		if (GameMode != GameModes.Play && GameMode != GameModes.Hint) {
			return;
		}
		if(!IsLanded)
		{
			return;
		}
		if(GameMode == GameModes.Play)
		{
			if(_action == Elreno.Actions.Escape)
			{
				OnPauseClicked();
			}
		}
		// Each direction picks the neighbour one cell away. Left and Right change the column, Up
		// adds one to the row and Down subtracts one, because rows grow upward in world y. A plain
		// tap leaves destination null, so it never swaps.
		if(_action == Elreno.Actions.Up || _action == Elreno.Actions.Down || _action == Elreno.Actions.Right || _action == Elreno.Actions.Left || _action == Elreno.Actions.Tap)
		{
			// Jewels sit on integer world coordinates, so the touch point is converted to world
			// space before the pool looks up the jewel under the finger.
			Vector2 targetPoint = Camera.main.ScreenToWorldPoint(Elreno.ControlKit.current.TouchPosition);
			Jewel target = PoolManager.current.GetJewelAtPosition(targetPoint);
			if(!target)
				return;
			Jewel destination = null;
			// A tap with an active booster applies that booster to the touched jewel. No swap
			// follows, because destination stays null for taps.
			if (_action == Elreno.Actions.Tap && GameBoardHeader.current.ActiveBooster != string.Empty) {
				processBooster (target, GameBoardHeader.current.ActiveBooster);
			}
			if(_action == Elreno.Actions.Left)
			{
				destination = PoolManager.current.GetJewelAtLocation(target.column - 1, target.row);
			}
			if(_action == Elreno.Actions.Right)
			{
				destination = PoolManager.current.GetJewelAtLocation(target.column + 1, target.row);
			}
			if(_action == Elreno.Actions.Up)
			{
				destination = PoolManager.current.GetJewelAtLocation(target.column, target.row + 1);
			}
			if(_action == Elreno.Actions.Down)
			{
				destination = PoolManager.current.GetJewelAtLocation(target.column, target.row - 1);
			}
			if(destination)
			{
				SwipeJewels(target, destination);
			}
		}
	}

	/// <summary>
	/// Blocks input while WindowManager is animating a window or while _allowClick is cleared.
	/// Every button handler and OnSwipe check this first.
	/// </summary>
	bool AllowClick ()
	{
		if (WindowManager.current.IsMoving)
			return false;

		if (!_allowClick)
			return false;
		
		return true;
	}

	/// <summary>
	/// Returns the Level model built in StartGame, or null before StartGame has run.
	/// </summary>
	public Level getLevel(){
		return level;
	}

	// Start the game environment and initially spawn the jewels
	public void StartGame() {

		AllowExtraMovesVideo = false;

		ComboCount = 0;

		LevelMoveStats = 0;

		// Emptied because DropJewels refuses to refill while this string holds anything.
		Jewel.JewelLockIds = string.Empty;

		ExtraMoveVideosWatched = 0;

		GameMode = GameModes.Init;

		// Non-negative numbers are regular levels. A negative number selects bonus level -n, so
		// CurrentLevel -3 loads bonus level 3.
		if (LevelFactory.CurrentLevel >= 0) {
			level = LevelFactory.GetLevel (LevelFactory.CurrentLevel);
		} else if (LevelFactory.CurrentLevel < 0) {
			level = BonusLevelFactory.GetBonusLevel (-LevelFactory.CurrentLevel);
		}

		levelMusic = GetComponent<AudioSource> ();

		SessionManager.current.OnLevelStart();

		// The background depends on the level range. Levels 0 to 80 and anything above 320 keep
		// the default. The ranges 81-160, 161-240 and 241-320 each get their own background, and
		// any negative level uses the bonus background.
		string background = "Secret Path";

		if(LevelFactory.CurrentLevel >= 81 && LevelFactory.CurrentLevel <= 160)
			background = "Deep Jungle";

		if(LevelFactory.CurrentLevel >= 161 && LevelFactory.CurrentLevel <= 240)
			background = "Ancient Gate";

		if(LevelFactory.CurrentLevel >= 241 && LevelFactory.CurrentLevel <= 320)
			background = "Lost Temple";
		
		if(LevelFactory.CurrentLevel < 0)
			background = "Bonus Levels";

		// The background is parented to the camera so it follows the slide animations.
		// adjustCamera then scales and places it, so the background must exist before that call.
		GameBackground = Instantiate(Resources.Load("Background/" + background)) as GameObject;
		GameBackground.transform.parent = GameCamera.transform;
		
		// Needs level, for its size, and GameBackground, both set just above.
		adjustCamera();

		if (testMode) {
			hintDelay = testModeHintDelay;
		}
		// Refill stays off until Spawn finishes building the board.
		AllowMove = false;

		if (LevelFactory.CurrentLevel >= 0) {
			
			HeaderTitle.text = "Level " + LevelFactory.CurrentLevel;
		} else if (LevelFactory.CurrentLevel < 0) {

			HeaderTitle.text = " Bonus " + -LevelFactory.CurrentLevel;
		}

		// Opens the objectives window. Its Play button leads to OnObjectivesPlayClicked, which
		// starts the initial Spawn.
		StartCoroutine(WindowManager.current.SlideIn(HeaderRect, LevelObjectivesRect));

		GameBoardHeader.current.OnLevelStarted ();
	}
// Adjust the camera and env to fit any screen format
	void adjustCamera() {
		
		int max = level.Columns;
		if(level.Rows > max)
			max = level.Rows;

		if (GameCamera.aspect > 0.67f) {
			GameCamera.orthographicSize = (max + 0.4f) / 1.32f;
		} else {
			GameCamera.orthographicSize = (max + 0.4f) / 2 / GameCamera.aspect;
		}

		// The background scale follows the camera size linearly, so an orthographic size of 9.4
		// gives scale 1.
		GameBackground.transform.localScale = new Vector3(GameCamera.orthographicSize / 9.4f, GameCamera.orthographicSize / 9.4f, 1);


		float cameraMinY = GameCamera.ViewportToWorldPoint(new Vector3(0f, 0.56f, 0)).y;

		cameraMinY -= max / 9f;

		// Cells sit on integer coordinates 0 to Columns - 1, so -0.5 + Columns / 2 is the middle
		// column, 4 for 9 columns. The y position grows 0.55 per row beyond 4, giving 4.55 for 9
		// rows. z -9 keeps the camera in front of the board.
		cameraLocation = new Vector3(-0.5f + level.Columns / 2f, 1.8f + (level.Rows - 4) * 0.55f, -9f);


		GameCamera.transform.position = cameraLocation;

		// The background takes the camera's resting x and y but keeps its own depth.
		GameBackground.transform.position = new Vector3(GameCamera.transform.position.x, cameraLocation.y, GameBackground.transform.position.z);
	}

	/// <summary>
	/// The start velocity points left, but Update clamps it to at least 0.2 on the first frame. The
	/// camera therefore starts slowly and accelerates rightward to cameraLocation.
	/// </summary>
	public void SlideIn(){
		slideVelocity = new Vector3(-15f, 0f, 0f);
		shouldSlideIn = true;
	}

	/// <summary>
	/// Starts the slide-out with a small leftward velocity. Update's doubled acceleration soon
	/// turns the motion rightward, carrying the camera off the board.
	/// </summary>
	public void SlideOut(){
		SoundManager.current.PlayBoardMoveSound ();
		slideVelocity = new Vector3(-4f, 0f, 0f);
		shoudSlideOut = true;
	}

	/// <summary>
	/// Runs the camera slides, then the per-frame game loop. The loop checks completion and failure
	/// in Play mode, refills through DropJewels while the game runs, and counts down the idle hint
	/// timer.
	/// </summary>
	void Update(){


		if (shouldSlideIn) {
			
			int max = level.Columns;
			if (level.Rows > max)
				max = level.Rows;
			
			// Acceleration scales with board size. For max 8 it adds 9.8 * 4 = 39.2 units per
			// second, every second, and the clamp keeps the speed between 0.2 and 50.
			slideVelocity += slideGravity * Time.deltaTime * (max / 2f);
			slideVelocity.x = Mathf.Clamp (slideVelocity.x, 0.2f, 50f);

			if (GameCamera.transform.position.x < cameraLocation.x) {
				Vector3 pos = GameCamera.transform.position + slideVelocity * Time.deltaTime;
				// Only the upper bound is effective, so the camera stops exactly at
				// cameraLocation.x instead of overshooting on the last frame.
				pos.x = Mathf.Clamp (pos.x, pos.x, cameraLocation.x);
				GameCamera.transform.position = pos;
			} else {
				shouldSlideIn = false;
			}
		}

		if (shoudSlideOut) {

			int max = level.Columns;
			if (level.Rows > max)
				max = level.Rows;

			// Uses twice the slide-in acceleration and no clamp. With max 8 and a start velocity
			// of -4, the camera reverses after about 0.05 seconds and then keeps speeding up.
			slideVelocity += slideGravity * Time.deltaTime * (max / 2f) * 2f;

			if (GameCamera.transform.position.x < cameraLocation.x + max + 4f) {
				Vector3 pos = GameCamera.transform.position + slideVelocity * Time.deltaTime;
				GameCamera.transform.position = pos;
			} else {
				shoudSlideOut = false;
			}
		}

		// Paused and BuyOutOfMoves freeze refill, the completion checks and the hint timer.
		if (GameMode == GameModes.Paused || GameMode == GameModes.BuyOutOfMoves) {
			return;
		}

		if (GameMode == GameModes.Play) {
			
			// Completion is tested before failure, so it wins in the same frame. Switching to
			// LevelCleared ends these checks, because they only run in Play, so OnLevelCompleted
			// starts once.
			if (level.IsLevelCompleted()) {
				if (GameMode != GameModes.LevelCleared) {
					GameMode = GameModes.LevelCleared;
					StartCoroutine (OnLevelCompleted ());
				}
				return;
			} else if (level.IsLevelFailed()) {
				// OnMissionFailed switches the mode to MissionFailed, so this branch does not fire
				// again on later frames.
				OnMissionFailed (false, "failed");
			}
		}
		// Refill continues in every mode not filtered above, including LevelCleared and TimeUp, so
		// the end-of-level power-up cascade still gets refilled.
		if (GameRunning) {
			DropJewels();
		}

		if (GameMode != GameModes.Play && GameMode != GameModes.Hint) {
			return;
		}

		// Hint mode accepts swipes but has no idle timer, since the tutorial already shows its own
		// guidance.
		if (GameMode == GameModes.Hint) {
			return;
		}

		// The timer runs only while hints are allowed and the board is still, and any other frame
		// resets it to the full delay. With the default 10 seconds, a hint appears after 10 idle
		// seconds and again every 10 seconds after that.
		if (allowHint && IsLanded) {
			
			hintDelay -= Time.deltaTime;

			if (hintDelay <= 0f) {

				if (testMode) {
					hintDelay = testModeHintDelay;
				} else {
					hintDelay = 10f;
				}
				
				StartCoroutine(ShowHint());
			}
		} else {
			if (testMode) {
				hintDelay = testModeHintDelay;
			} else {
				hintDelay = 10f;
			}
		}

	}

	/// <summary>
	/// Plays the level-complete sequence once the board settles. It shows the cleared message,
	/// stores the score, spends leftover moves on bonus power-ups, fires every power-up still on
	/// the board, then slides the board away and opens the level-cleared window. Each stage waits
	/// on IsLanded so that cascades from one stage finish before the next begins.
	/// </summary>
	IEnumerator OnLevelCompleted(){

		while (!IsLanded) {
			yield return null;
		}

		// Silences the bomb warning sound, since no bomb can fail the level any more.
		SoundManager.current.PlayBombWarningSound (false);

		LevelClearedMessageObj.SetActive (true);
		SoundManager.current.PlayBoardMoveSound ();
		yield return new WaitForSeconds (1.6f);
		SoundManager.current.PlayBoardMoveSound ();
		// The score is stored before the move bonus below adds to it.
		level.PreScores = GameBoardHeader.current.GetScore ();

		// Waits for the cleared message object to deactivate itself before spending moves.
		while (LevelClearedMessageObj.activeSelf) {
			yield return null;
		}

		if (level.MaxMoves > 0) {
			level.MovesLeft = GameBoardHeader.current.GetMovesLeft ();
			// Each leftover move turns a random plain jewel into a level-1 power-up with random
			// orientation, consumes the move and scores 100 plus Score3Star / MaxMoves. With
			// Score3Star 30000 and 25 moves, each leftover move adds 100 + 1200.
			while(GameBoardHeader.current.GetMovesLeft() > 0){
				while (!IsLanded) {
					yield return null;	
				}
				Jewel nonePowerUpJewel = level.GetRandomNonePowerUpJewel();
				// Stops early only when the board has neither plain jewels nor power-ups left.
				if(nonePowerUpJewel == null && IsLanded && level.GetRandomPowerUpJewel() == null){
					break;
				}
				if (nonePowerUpJewel != null) {
					GameBoardHeader.current.OnMove();
					nonePowerUpJewel.SetPowerUp (1, UnityEngine.Random.Range (0, 2) == 1, false);
					GameBoardHeader.current.AddScore (100, nonePowerUpJewel.MyTransform.position, false);

					int extraScore = Mathf.FloorToInt (level.Score3Star / level.MaxMoves);
					
					GameBoardHeader.current.AddScore (extraScore, nonePowerUpJewel.MyTransform.position, true);
					yield return new WaitForSeconds (0.1f);
				} else {
					bool gotPowerUp = true;
					while (gotPowerUp) {
						Jewel powerUpJewel = level.GetRandomPowerUpJewel ();
						if (powerUpJewel != null) {
							powerUpJewel.OnHit (null, 0);
						} else {
							gotPowerUp = false;
						}
						yield return null;
					}
					while (!IsLanded) {
						yield return null;
					}
				}
				yield return null;
			}
		}else{
			// Levels without a move limit record zero moves left.
			level.MovesLeft = 0;
		}

		bool hasPowerUp = true;

		// Fires the remaining power-ups at one every 0.08 seconds. Clearing IsLanded before each
		// hit keeps the following wait from passing before the resulting matches and refills
		// settle.
		while (hasPowerUp) {

			Jewel powerUpJewel = level.GetRandomPowerUpJewel ();
			
			if(powerUpJewel){
				IsLanded = false;
				powerUpJewel.OnHit (null, 0);
			}else{
				hasPowerUp = false;
			}

			yield return new WaitForSeconds (0.08f);
		}

		while (!IsLanded) {
			yield return null;	
		}

		yield return new WaitForSeconds (0.5f);

		// Starts the camera slide-out, which Update animates while this coroutine continues.
		SlideOut ();

		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(WindowManager.current.SlideUp(GameboardHeaderRect));

		levelMusic.Stop ();

		if (LevelFactory.CurrentLevel > 0) {
			HeaderTitle.text = "Level " + level.LevelNumber;
		} else if (LevelFactory.CurrentLevel < 0) {
			HeaderTitle.text = "Bonus " + level.LevelNumber;
		}

		yield return StartCoroutine(WindowManager.current.SlideUp(GameboardHeaderRect));

		SoundManager.current.PlayLevelCompleteMusic ();

		// An interstitial is shown only when the ad rotator exists, allows interstitials and has
		// one loaded, and the player has unlocked more than 10 levels.
		if (Elreno.Adrotator.MyAdRotator.current != null && Elreno.Adrotator.MyAdRotator.current.CanShowInterstitials() && Elreno.Adrotator.MyAdRotator.current.CanShowInterstitials() && Elreno.Adrotator.MyAdRotator.current.IsInterstitialsLoaded() && ScoreManager.instance().GetLastUnlockedLevel() > 10) {
			Elreno.Adrotator.MyAdRotator.current.ShowInterstitials (false);
			yield return new WaitForSeconds (1f);
		}

		yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, LevelClearedWindowRect));

		// Keeps refill off while the level-cleared window is open.
		AllowMove = false;

		yield return null;
	}

	// Swipe jewels action when triggered by the user input
	void SwipeJewels(Jewel target, Jewel destination) {
		// In Hint mode only the move HintManager expects is accepted. If no HintManager exists,
		// any valid move passes.
		if (GameMode == GameModes.Hint  && HintManager.current && !HintManager.current.IsMoveValid(target, destination)) {
			return;
		}

		if (!target.IsLanded || !destination.IsLanded)
			return;
		
		if(!IsLanded || !PoolManager.current.AllJewelsLanded())
			return;
		
		// Passing true makes a rope that blocks the swap visibly swing.
		if(!IsMoveValid(target, destination, true))
			return;

		ComboCount = 0;

		if(!testMode)
			HintHandObj.SetActive (false);
		
		// Clearing IsLanded here blocks new swipes and the hint timer until OnJewelLand sees every
		// jewel landed again.
		IsLanded = false;

		GameObject targetTouchEffect = PoolManager.current.GetPooledTouchEffect ();
		if (targetTouchEffect) {
			targetTouchEffect.transform.position = target.MyTransform.position;
			targetTouchEffect.SetActive (true);
		}

		GameObject desTouchEffect = PoolManager.current.GetPooledTouchEffect ();
		if (desTouchEffect) {
			desTouchEffect.transform.position = destination.MyTransform.position;
			desTouchEffect.SetActive (true);
		}

		// A shared column means an up or down swap.
		if(target.column == destination.column){
			LastMoveVertical = false;
		}else{
			LastMoveVertical = true;
		}

		allowHint = false;

		target.Swipe(destination);
	}

	// check if rope tile exist in the specific cell on the board
	public bool IsRopeExists(int _column, int _row, bool _horizontal = false){
		for (int index = 0; index < ropes.Count; index++) {
			if (ropes [index].Column == _column && ropes [index].Row == _row && ropes[index].IsHorizontal == _horizontal) {
				return true;
			}
		}
		return false;
	}

	// check if the move is valid 
	public bool IsMoveValid(Jewel target, Jewel destination, bool swingRopes) {
		
		if(!target || !destination)
			return false;
		
		if (!target.MyGameObject.activeInHierarchy || !destination.MyGameObject.activeInHierarchy)
			return false;
		
		if (target.IsDestroyed || destination.IsDestroyed)
			return false;
		
		if (target.IsLocked () || destination.IsLocked ())
			return false;
		
		if (!target.AllowMove || !destination.AllowMove)
			return false;

		if(target.id == destination.id)
			return false;

		if (target.IsDirt || destination.IsDirt)
			return false;

		// Only the first blocking rope is swung and reported, because the method returns as soon
		// as it finds one.
		for(int index = 0; index < ropes.Count; index++){
			if(target.column == destination.column){
				if(ropes[index].Column ==  target.column && ropes[index].IsHorizontal){
					// Target above destination: the rope must sit at the lower row, the
					// destination's.
					if(target.row > destination.row){
						if(ropes[index].Row ==  destination.row){
							if(swingRopes){
								ropes[index].SwingRight();
							}
							return false;
						}
					}else{
						if(ropes[index].Row ==  target.row){
							if(swingRopes){
								ropes[index].SwingLeft();
							}
							return false;
						}
					}
				}
			}else{
				// Left and right swaps keep the row, so testing target.row covers both jewels.
				if(ropes[index].Row == target.row && !ropes[index].IsHorizontal){
					if(target.column > destination.column){
						if(ropes[index].Column ==  destination.column){
							if(swingRopes){
								ropes[index].SwingRight();
							}
							return false;
						}
					}else{
						if(ropes[index].Column ==  target.column){
							if(swingRopes){
								ropes[index].SwingLeft();
							}
							return false;
						}
					}
				}
			}

		}

		return true;
	}

	/// <summary>
	/// Counts an accepted move. It adds to the move statistic, ticks the fire and spider countdowns
	/// toward zero and lets the header consume a move.
	/// </summary>
	public void OnValidSwipe(){
		
		LevelMoveStats++;

		if (FireSpreadMovesCountDown > 0) {
			FireSpreadMovesCountDown--;
		}
		if (SpiderSpreadMovesCountDown > 0) {
			SpiderSpreadMovesCountDown--;
		}

		GameBoardHeader.current.OnMove ();
	}

	// check if all jewels landed an raise a hit event which initiate the matching process
	public void OnJewelLand(Jewel jewel){
		
		if(!IsLanded && PoolManager.current.AllJewelsLanded()){
			ComboCount++;
			ProcessMatch(level.FindBestMatch (string.Empty, string.Empty));
		}
	}

	// process the matched jewels on the grid identified and raise events to crate booster if needed
	public void ProcessMatch(Match match){
		// Marks the board as busy while jewels are being hit.
		IsLanded = false;
		for(int index = 0; index < match.length; index++){
			if(match.jewels[index].id == match.powerUpId &&
				match.powerUp > match.jewels[index].PowerUp && GameMode != GameModes.LevelCleared){
				LastSilverVertical = !LastSilverVertical;
				match.jewels[index].SetPowerUp(match.powerUp, LastMoveVertical, false);
				// Level 3 gives 100 points. Other levels give powerUp * 20 + 20, so level 1 gives
				// 40 and level 2 gives 60.
				if(match.powerUp == 3){
					GameBoardHeader.current.AddScore (100,match.jewels[index].MyTransform.position, false);
				}else{
					GameBoardHeader.current.AddScore (match.powerUp * 20 + 20, match.jewels[index].MyTransform.position, false);
				}
				OnHit(match.jewels[index], match.jewels[index].column, match.jewels[index].row, true, 0);		
			}else{
				match.jewels[index].OnHit (null, 0);
			}
		}
		
		// The recursion goes one level deeper per successive match found. Once none is left, hints
		// are re-enabled and IsLanded is re-read from the pool, because hit jewels may already
		// have started falling.
		if (match.length > 0) {
			ProcessMatch (level.FindBestMatch (string.Empty, string.Empty));
		} else {
			allowHint = true;
			IsLanded = PoolManager.current.AllJewelsLanded();
			// Only a settled board in Play mode checks for running out of moves or a dead board.
			if(IsLanded && GameMode == GameModes.Play){
				CheckNoMoreMoves();
			}
		}
	}

	// check if no more possible moves are on the grid 
	public void CheckNoMoreMoves(){

		Match match = level.GetHint ();

		if (GameMode == GameModes.Play && level.MaxMoves > 0) {
			// OnOutOfMoves immediately replaces OutOfMoves with BuyOutOfMoves, which Update treats
			// as frozen.
			if (GameBoardHeader.current.GetMovesLeft () <= 0 && !level.IsLevelCompleted()) {
				GameMode = GameModes.OutOfMoves;
				OnOutOfMoves ();
				return;
			}
		}

		if (match.length == 0) {
			GameRunning = false;
			AllowMove = false;
			IsLanded = false;
			StartCoroutine(Spawn(false));
		}
	}

	/// <summary>
	/// Shows the hint hand over the best available move if the board is still landed when the
	/// coroutine runs. In test mode it waits 0.1 seconds, shows the hand, waits again and swaps the
	/// first two jewels of the hint match.
	/// </summary>
	IEnumerator ShowHint() {
		Match match = level.GetHint();
		if (testMode && match.length > 0 && IsLanded) {
			yield return new WaitForSeconds (0.1f);
			HintHandObj.SetActive (true);
			HintHand.current.ShowHint(match);
			yield return new WaitForSeconds (0.1f);
			SwipeJewels(match.jewels[0], match.jewels[1]);
			yield break;
		}
		if (match.length > 0 && IsLanded) {
			HintHandObj.SetActive (true);
			HintHand.current.ShowHint(match);
		}
		yield return null;
	}

	/// <summary>
	/// Any jewel starting to move marks the board as not landed, which pauses swipes and the hint
	/// timer.
	/// </summary>
	public void OnJewelMove() {
		
		IsLanded = false;
	}

	// Spawn the level elements into the grid with all needed effects
	IEnumerator Spawn(bool initial) {
		if(HintHandObj)
			HintHandObj.SetActive (false);
		
		int[,] map = level.Map;

		if (initial) {
			GameMode = GameModes.Spawn;
			for (int column = 0; column < level.Columns; column++) {
				for (int row = 0; row < level.Rows; row++) {
					// Backgrounds go on playable cells: every positive code, and the negative
					// codes -1, -23 and -3 to -9. Code 0 and other negative codes get none.
					if (map [column, row] > 0 || map [column, row] == -1 || map [column, row] == -23 || (map [column, row] <= -3 && map [column, row] >= -9)) {
						int cellIndex = 0;
						// Checkerboard pattern. Cells whose column and row have the same parity,
						// such as (0, 0) or (1, 1), use background 1, and the others use
						// background 0.
						if ((column % 2 == 0 && row % 2 == 0) || (row % 2 == 1 && column % 2 == 1)) {
							cellIndex = 1;
						}



						GameObject cellBg = Instantiate (CellBackground [cellIndex]);
						cellBg.transform.position = new Vector2 (column, row);
						cellBg.SetActive (true);
					}
				}
			}
		} else {
			
			// A reshuffle also sets Spawn mode, so swipes and the completion checks pause until it
			// ends.
			GameMode = GameModes.Spawn;
                
			// The notice is started only if it is not already showing, so back-to-back reshuffles
			// do not stack it.
			if(!NoPossibleMovesRect.gameObject.activeInHierarchy){
                StartCoroutine(WindowManager.current.ShowNoMoreMoves(NoPossibleMovesRect));
            }

			yield return new WaitForSeconds (0.5f);
		}

		// Walks anti-diagonals: slice s covers the cells whose column plus row equals s, and z
		// trims the start once s passes the grid length. With grid length 3, slice 1 visits (0, 1)
		// then (1, 0), and slice 3 visits (1, 2) then (2, 1). Every cell therefore comes after the
		// cells below and to its left.
		for (int slice = 0; slice < 2 * level.getGridLength() - 1; ++slice) {
			int z = slice < level.getGridLength() ? 0 : slice - level.getGridLength() + 1;
			bool shouldYield = false;
			for (int j = z; j <= slice - z; ++j) {
				
				int i = slice - j;
				Jewel jewel = level.GetJewel (j, i);
				// Only plain jewels are removed. Power-ups, locked jewels, bombs, fruit, acorns
				// and dirt keep their cells, which stay occupied and are skipped by the refill
				// pass.
				if (jewel && jewel.PowerUp == 0 && !jewel.IsLocked () && !jewel.IsBomb && !jewel.IsFruit && !jewel.IsAcorn && !jewel.IsDirt) {
					int itemCode = level.getLevelMapItemAtLocation (jewel.column, jewel.row);
					// Code -1 and the three teleporter ranges are reset to 1, so the refill pass
					// treats these cells as ordinary jewel cells.
					if(itemCode == -1){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					if(itemCode >= 100 && itemCode < 110){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					if(itemCode >= 200 && itemCode < 210){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					if(itemCode >= 300 && itemCode < 310){
						level.setLevelMapCodeAtLocation(1, jewel.column, jewel.row);
					}
					jewel.MyGameObject.SetActive (false);
					GameObject effect = PoolManager.current.GetPooledSpawnStarEffect ();
					if (effect) {
						effect.transform.position = jewel.MyTransform.position;
						effect.SetActive (true);
					}
					// Yields after every second removed jewel, spreading the removal over several
					// frames.
					if (shouldYield) {
						yield return null;
						shouldYield = false;
					} else {
						shouldYield = true;
					}
				}
			}
		}

		// Reads the map again because the removal pass may have rewritten codes.
		map = level.Map;

		// A short pause between the removal and the refill of a reshuffle.
		if(!initial)
			yield return new WaitForSeconds (0.3f);

		for (int slice = 0; slice < 2 * level.getGridLength() - 1; ++slice) {
			int z = slice < level.getGridLength() ? 0 : slice - level.getGridLength() + 1;

			for (int j = z; j <= slice - z; ++j) {
				
				int i = slice - j;

				int itemCode = map [j, i];

				// Map items are placed only on the initial call. A reshuffle goes straight to the
				// leaves codes and the jewel refill.
				if (initial) {

					if(itemCode == 20){
						this.AddItem("Crate", j, i);
					}

					if(itemCode == 21){
						this.AddItem("CrateChain", j, i);
					}

					if(itemCode == 22){
						this.AddItem("CrateChainLock", j, i);
					}

					if(itemCode == 25){
						this.AddItem("ColorCrate", j, i);
					}

					if(itemCode == -23){
						this.AddItem("BlueColorCrate", j, i);
					}

					if(itemCode == 26){
						this.AddItem("ColorCrateLock", j, i);
					}

					if(itemCode == 27){
						this.AddItem("ColorCrateChainLock", j, i);
					}

					// Creature codes such as 28, 68 to 79 and 111 to 114 place their object and
					// then continue as code 1, so an ordinary jewel is spawned in the same cell.
					if(itemCode == 28){
						this.AddItem("Bug", j, i);

						itemCode = 1;
					}

					if(itemCode == 30){
						this.AddItem("Fire", j, i);
					}

					if(itemCode == 31){
						this.AddItem("FireChain", j, i);
					}

					if(itemCode == 32){
						this.AddItem("FireChainLock", j, i);
					}

					if(itemCode == 33){
						this.AddItem("Inferno", j, i);
					}

					if(itemCode == 34){
						this.AddItem("InfernoChain", j, i);
					}

					if(itemCode == 35){
						this.AddItem("InfernoChainLock", j, i);
					}

					if(itemCode == 40){
						this.AddItem("SoftRock1", j, i);
					}

					if(itemCode == 41){
						this.AddItem("SoftRock2", j, i);
					}

					if(itemCode == 42){
						this.AddItem("SoftRockChain", j, i);
					}

					if(itemCode == 43){
						this.AddItem("SoftRockChainLock", j, i);
					}

					if(itemCode == 44){
						this.AddItem("HardRock1", j, i);
					}

					if(itemCode == 45){
						this.AddItem("HardRock2", j, i);
					}

					if(itemCode == 46){
						this.AddItem("HardRock3", j, i);
					}

					if(itemCode == 47){
						this.AddItem("HardRockChain", j, i);
					}

					if(itemCode == 48){
						this.AddItem("HardRockChainLock", j, i);
					}

					if(itemCode == 49){
						this.AddItem("Blaze", j, i);
					}

					if(itemCode == 50){
						this.AddItem("BlazeChain", j, i);
					}

					if(itemCode == 51){
						this.AddItem("BlazeChainLock", j, i);
					}

					if(itemCode == 52){
						this.AddItem("SoftBoulder", j, i);
					}

					if(itemCode == 54){
						this.AddItem("HardBoulder", j, i);
					}

					if(itemCode == 56){
						this.AddItem("Skull", j, i);
					}

					if(itemCode == 57){
						this.AddItem("SkullChain", j, i);
					}

					if(itemCode == 58){
						this.AddItem("SkullChainLock", j, i);
					}

					if(itemCode == 59){
						this.AddItem("FireSkull", j, i);
					}

					if(itemCode == 60){
						this.AddItem("FireSkullChain", j, i);
					}

					if(itemCode == 61){
						this.AddItem("FireSkullChainLock", j, i);
					}

					if(itemCode == 62){
						this.AddItem("InfernoSkull", j, i);
					}

					if(itemCode == 63){
						this.AddItem("InfernoSkullChain", j, i);
					}

					if(itemCode == 64){
						this.AddItem("InfernoSkullChainLock", j, i);
					}

					if(itemCode == 65){
						this.AddItem("BlazeSkull", j, i);
					}

					if(itemCode == 66){
						this.AddItem("BlazeSkullChain", j, i);
					}

					if(itemCode == 67){
						this.AddItem("BlazeSkullChainLock", j, i);
					}

					if(itemCode == 68){
						this.AddItem("BlackGhost", j, i);
						itemCode = 1;
					}

					if(itemCode == 69){
						this.AddItem("FireGuardian", j, i);
						itemCode = 1;
					}

					if(itemCode == 70){
						this.AddItem("PurpleGhostInferno", j, i);
						itemCode = 1;
					}

					if(itemCode == 71){
						this.AddItem("PurpleGhostBlaze", j, i);
						itemCode = 1;
					}

					if(itemCode == 72){
						this.AddItem("WanderingSpider", j, i);
						itemCode = 1;
					}

					if(itemCode == 73){
						this.AddItem("WanderingSpiderHard", j, i);
						itemCode = 1;
					}

					if(itemCode == 74){
						this.AddItem("BombGuardian", j, i);
						itemCode = 1;
					}

					if(itemCode == 75){
						this.AddItem("AngryWall", j, i);
						itemCode = 1;
					}

					if(itemCode == 76){
						this.AddItem("AngryRock", j, i);
						itemCode = 1;
					}

					if(itemCode == 77){
						this.AddItem("AngryRockChain", j, i);
						itemCode = 1;
					}

					if(itemCode == 78){
						this.AddItem("AngryRockChainLock", j, i);
						itemCode = 1;
					}

					if(itemCode == 79){
						this.AddItem("BlackGhostSythe", j, i);
						itemCode = 1;
					}

					// Codes 80 to 89 are torches when even and torch switches when odd. Each keeps
					// its full code and is registered with the level both as a block and in its
					// torch or switch list.
					if (itemCode >= 80 && itemCode < 90) {
						if (itemCode % 2 == 0) {

							GameObject gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/Torch"), new Vector3 (j, i, 0), Quaternion.identity);
							Torch torch = gameObj.GetComponent<Torch> ();
							torch.Code = itemCode;
							torch.SetLocation (j, i);
							level.SetBlockLocation (torch, j, i);
							level.AddTorch (torch);
						} else {
							GameObject gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/Switch"), new Vector3 (j, i, 0), Quaternion.identity);
							TorchSwitch torchSwitch = gameObj.GetComponent<TorchSwitch> ();
							torchSwitch.SetLocation (j, i);
							torchSwitch.Code = itemCode;
							torchSwitch.Init ();
							level.SetBlockLocation (torchSwitch, j, i);
							level.AddTorchSwitch(torchSwitch);
						}
					}

					// Teleporter codes use the second prefab when even and the first when odd.
					// Only on pre-spawn levels does the cell also get a jewel, through code 1.
					if((itemCode >= 100 && itemCode < 110) || (itemCode >= 200 && itemCode < 210) || (itemCode >= 300 && itemCode < 310)){
						GameObject teleporterPref = TeleporterPrefabs[0];
						if(itemCode % 2 == 0){
							teleporterPref = TeleporterPrefabs[1];
						}
						
						GameObject teleporter = Instantiate(teleporterPref);
						
						teleporter.transform.position = new Vector3(j, i, 0);
						
						Teleporter teleporterObj = teleporter.GetComponent<Teleporter>();

						teleporterObj.Code = itemCode;
						
						teleporterObj.Column = j;

						teleporterObj.Row = i;
						
						level.AddTeleporter(teleporterObj);

						if(level.PreSpawnLevel){
							itemCode = 1;
						}
					}
					
					// Puzzle codes come in four ranges: a base of 90, 190, 290 or 390 plus an
					// index from 0 to 9. Each range is a group from 0 to 3 using its own type,
					// degree and lock settings from the level. Lock 1 adds a chain and lock 2 a
					// chain lock, and code 193, for example, is piece 3 of group 1.
					if (itemCode >= 90 && itemCode < 100) {
						
						GameObject gameObj = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType), new Vector3 (j, i, 1), Quaternion.identity);
						Puzzle puzzle = gameObj.GetComponent<Puzzle> ();
						puzzle.SetLocation (j, i);
						puzzle.SetIndex (itemCode - 90);
						puzzle.SetDegree(level.PuzzleDegree);
						puzzle.SetGroup(0);
						if(level.PuzzleLock == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation (puzzle, j, i);
						
					}
					if(itemCode == 111){
						this.AddItem("BlackGhostSytheFire", j, i);
						itemCode = 1;
					}

					if(itemCode == 112){
						this.AddItem("BlackGhostSytheInferno", j, i);
						itemCode = 1;
					}

					if(itemCode == 113){
						this.AddItem("BlackGhostSytheBlaze", j, i);
						itemCode = 1;
					}

					if(itemCode == 114){
						this.AddItem("Flower", j, i);
						itemCode = 1;
					}

					if (itemCode >= 190 && itemCode < 200) {
						
						GameObject gameObj = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType2), new Vector3 (j, i, 1), Quaternion.identity);
						Puzzle puzzle = gameObj.GetComponent<Puzzle> ();
						puzzle.SetLocation (j, i);
						puzzle.SetIndex (itemCode - 190);
						puzzle.SetDegree(level.PuzzleDegree2);
						puzzle.SetGroup(1);
						if(level.PuzzleLock2 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock2 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation (puzzle, j, i);
						
					}

					if (itemCode >= 290 && itemCode < 300) {
						
						GameObject gameObj = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType3), new Vector3 (j, i, 1), Quaternion.identity);
						Puzzle puzzle = gameObj.GetComponent<Puzzle> ();
						puzzle.SetLocation (j, i);
						puzzle.SetIndex (itemCode - 290);
						puzzle.SetDegree(level.PuzzleDegree3);
						puzzle.SetGroup(2);
						if(level.PuzzleLock3 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock3 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation (puzzle, j, i);
						
					}

					if (itemCode >= 390 && itemCode < 400) {
						
						GameObject gameObj = Instantiate(ResourceManager.current.LoadPuzzle(level.PuzzleType4), new Vector3 (j, i, 1), Quaternion.identity);
						Puzzle puzzle = gameObj.GetComponent<Puzzle> ();
						puzzle.SetLocation (j, i);
						puzzle.SetIndex (itemCode - 390);
						puzzle.SetDegree(level.PuzzleDegree4);
						puzzle.SetGroup(3);
						if(level.PuzzleLock4 == 1){
							puzzle.AddChain();
						}
						if(level.PuzzleLock4 == 2){
							puzzle.AddChainLock();
						}
						level.SetBlockLocation (puzzle, j, i);
						
					}

				}

				// Codes 1017 to 5017, in steps of 1000, put leaves on the cell and become the
				// fixed-colour codes -3 to -7, so the jewel under the leaves gets a preset colour.
				// This block runs on reshuffles as well.
				if (itemCode > 1000) {
					if(itemCode == 1017){
						AddItem("Leaves", j, i);
						itemCode = -3;
					}
					if(itemCode == 2017){
						AddItem("Leaves", j, i);
						itemCode = -4;
					}
					if(itemCode == 3017){
						AddItem("Leaves", j, i);
						itemCode = -5;
					}
					if(itemCode == 4017){
						AddItem("Leaves", j, i);
						itemCode = -6;
					}
					if(itemCode == 5017){
						AddItem("Leaves", j, i);
						itemCode = -7;
					}
				}

				// && binds tighter than ||, so code 116 always qualifies, while codes -9 to -3 and
				// 1 to 20 qualify only in an empty cell. For example, code 5 in an empty cell
				// spawns a jewel, and code 21 never does.
				if(itemCode == 116 || (itemCode <= -3 && itemCode >= -9 || itemCode >= 1) && (itemCode <= 20 && level.IsCellEmpty(j, i))){
					
					
					
					// On a reshuffle every empty cell gets a plain random jewel, whatever the map
					// code says.
					if (!initial){
						itemCode = 1;//restart
					}

					// Chain and chain-lock codes only add the overlay here. The jewel itself is
					// chosen by the checks further down, so code 6 still becomes a bomb and code
					// 14 an orb.
					if(itemCode == 10 || itemCode == 6 || itemCode == 9 || itemCode == 12 || itemCode == 13 || itemCode == 14){
						AddItem("Chain", j, i);
					}

					if(itemCode == 11 || itemCode == 7){
						AddItem("ChainLock", j, i);
					}

					if(itemCode == 15){
						AddItem("Web", j, i);
					}

					if(itemCode == 19){
						AddItem("Bamboo", j, i);
					}

					// Leaves codes 17 and 18: on levels that are not pre-spawned the cell is
					// marked -1 and left without a jewel. On pre-spawn levels a jewel is spawned
					// under the leaves.
					if(itemCode == 17){
						AddItem("Leaves", j, i);
						if(!level.PreSpawnLevel){
							level.setLevelMapCodeAtLocation(-1, j, i);
							continue;
						}
					}

					if(itemCode == 18){
						AddItem("BrownLeaves", j, i);
						if(!level.PreSpawnLevel){
							level.setLevelMapCodeAtLocation(-1, j, i);
							continue;
						}
					}

					// The colour choice avoids instant matches. If the two jewels below share a
					// colour, or the two to the left do, that colour is excluded. The diagonal
					// order guarantees those four cells are already filled.
					String belowColor = string.Empty;
					String leftColor = string.Empty;
					
					Jewel jewel1V1 = PoolManager.current.GetJewelAtCoordination(j, i - 1);
					Jewel jewel2V1 = PoolManager.current.GetJewelAtCoordination(j, i - 2);
					if(jewel1V1 && jewel2V1 && jewel1V1.MyGameObject.tag == jewel2V1.MyGameObject.tag){
						belowColor = jewel1V1.MyGameObject.tag;
					}

					Jewel jewel1H1 = PoolManager.current.GetJewelAtCoordination(j - 1, i);
					Jewel jewel2H1 = PoolManager.current.GetJewelAtCoordination(j - 2, i);
					if(jewel1H1 && jewel2H1 && jewel1H1.MyGameObject.tag == jewel2H1.MyGameObject.tag){
						leftColor = jewel1H1.MyGameObject.tag;
					}

					string[] exclude = {belowColor, leftColor};

					String ranColor = PoolManager.current.GetRandomColor(exclude, level.JewelTypes);
					
					// Fixed-colour codes -3 to -8 override the random colour and then turn into
					// code 1 in the map.
					if(itemCode == -3){
						ranColor = "blue";
					}

                    if (itemCode == -4)
                    {
                        ranColor = "green";
                    }

                    if (itemCode == -5)
                    {
                        ranColor = "red";
                    }

                    if (itemCode == -6)
                    {
                        ranColor = "pink";
                    }

                    if (itemCode == -7)
                    {
                        ranColor = "yellow";
                    }

                    if (itemCode == -8)
                    {
                        ranColor = "white";
                    }

					// Code -9 gives a blue jewel and continues as code 3, which makes it a level-2
					// power-up below.
					if (itemCode == -9)
					{
						ranColor = "blue";
						itemCode = 3;
						level.setLevelMapCodeAtLocation(1, j, i);
					}

					if (itemCode <= -3 && itemCode >= -8){
						itemCode = 1;
						level.setLevelMapCodeAtLocation(1, j, i);
					}

					Jewel jewel = PoolManager.current.GetPooledJewel(ranColor);

					// Codes 4 and 14 spawn an orb instead of a coloured jewel.
					if(itemCode == 4 || itemCode == 14){
						jewel = PoolManager.current.GetPooledJewel("orb");
					}

					// Bomb codes take a bomb from the pool, give it the chosen colour and start
					// its countdown. The map then reads 1 for a plain bomb, 10 for code 6 and 11
					// for code 7.
					if (itemCode == JEWEL_TYPES.BOMB || itemCode == 6 || itemCode == 7) {
						jewel = PoolManager.current.GetPooledBomb();
						jewel.color = jewel.tag = ranColor;
						if(itemCode == JEWEL_TYPES.BOMB)
							level.setLevelMapCodeAtLocation(1, j, i);
						else if (itemCode == 6)
							level.setLevelMapCodeAtLocation(10, j, i);
						else if (itemCode == 7)
							level.setLevelMapCodeAtLocation(11, j, i);
						jewel.BombPref.SetColor(ranColor);
						jewel.MyGameObject.SetActive (true);
						jewel.BombPref.CountDown();
					}

					// Banana codes 8 and 9 use up one of the level's remaining bananas. Code 9
					// leaves 10 in the map instead of 1.
					if(itemCode == 8 || itemCode == 9){
						jewel = PoolManager.current.GetPooledFruit("banana");
						level.setLevelMapCodeAtLocation(1, j, i);
						level.BananaLeft--;
						if(itemCode == 9){
							level.setLevelMapCodeAtLocation(10, j, i);
						}
					}

					// Code 116 places dirt, and code 16 below places an acorn. Both reset the cell
					// code to 1.
					if(itemCode == 116){
						jewel = PoolManager.current.GetPooledDirt();
						level.setLevelMapCodeAtLocation(1, j, i);
					}

					if(itemCode == 16){
						jewel = PoolManager.current.GetPooledAcorn();
						level.setLevelMapCodeAtLocation(1, j, i);
					}

					// Every spawned piece is placed directly on its cell and marked landed, so
					// nothing falls during the build.
					jewel.column = j;
					jewel.row = i;
					jewel.MyTransform.position = new Vector2(jewel.column, jewel.row);
					jewel.MyGameObject.SetActive (true);
					jewel.IsLanded = true;

					// Codes 2 and 12 give level-1 power-ups whose orientation alternates through
					// LastSilverVertical, and codes 3 and 13 give level 2. No power-ups are added
					// once the level is cleared.
					if (GameMode != GameModes.LevelCleared) {
						if (itemCode == 2 || itemCode == 12) {
							LastSilverVertical = !LastSilverVertical;
							jewel.SetPowerUp (1, LastSilverVertical, false);
						} else if (itemCode == 3 || itemCode == 13) {
							jewel.SetPowerUp (2, false, false);
						}
					}
				}
			}
			// A reshuffle yields once per diagonal, so the refill visibly sweeps across the board.
			if(!initial)
				yield return null;
		}
		
		if(initial){

			// Vertical ropes are rotated by -90 degrees and nudged 0.05 units left. Both kinds go
			// into the ropes list that IsMoveValid consults.
			for(int index =0; index < level.VerticalRopes.Count; index ++){
				GameObject ropeObg = Instantiate(RopePrefab, new Vector3(level.VerticalRopes[index].column - 0.05f, level.VerticalRopes[index].row, 0f), Quaternion.identity);
				ropeObg.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,-90f));
				Rope rope = ropeObg.GetComponent<Rope>();
				rope.Init(false, level.VerticalRopes[index].column,level.VerticalRopes[index].row, level.VerticalRopes);
				ropes.Add(rope);
			}

			for(int index =0; index < level.HorizontalRopes.Count; index ++){
				GameObject ropeObg = Instantiate(RopePrefab, new Vector3(level.HorizontalRopes[index].column, level.HorizontalRopes[index].row, 0f), Quaternion.identity);
				Rope rope = ropeObg.GetComponent<Rope>();
				rope.Init(true, level.HorizontalRopes[index].column,level.HorizontalRopes[index].row, level.HorizontalRopes);
				ropes.Add(rope);
			}

			// Runs only once every initial piece and rope is placed.
			level.InitLevel();
		}
		
		// From here on, refill, hints and swipes may run.
		IsLanded = true;
		allowHint = true;
		GameRunning = true;
        AllowMove = true;
		
		// Refreshes dirt now that all neighbouring jewels are in place.
		PoolManager.current.RefreshDirts ();

		// Tutorial mode applies only on the initial spawn of a level that has ShowHint and is also
		// the player's last unlocked level.
		if (level.ShowHint && initial && level.LevelNumber == ScoreManager.instance().GetLastUnlockedLevel()) {
			GameMode = GameModes.Hint;
			Tutorial.SetActive (true);
		} else {
			GameMode = GameModes.Play;
		}

		// The gates open after the board is complete and playable.
		yield return StartCoroutine(WindowManager.current.OpenGates(LeftGate, RightGate));

		// Grants the free booster at most once, on the initial spawn only.
		if (AddVideoFreeBooster && initial) {
			AddVideoFreeBooster = false;
			Jewel nonePowerUpJewel = level.GetRandomNonePowerUpJewel();
			nonePowerUpJewel.SetPowerUp (3, false, false);
			SoundManager.current.PlayOrbCreationSound ();
			SessionManager.current.LevelBoosterUsed = true;
		}

		
		// Waits for the board to settle before testing for moves, since refill or the free booster
		// may still be moving pieces.
		while(!IsLanded)
			yield return null;

		CheckNoMoreMoves ();

		yield return null;
	}

	/// <summary>
	/// Creates the named map item at the cell, registers it with the level as a block, ghost or
	/// leaves, and usually writes a map code for the cell. Most blocks sit at z 1 behind the
	/// jewels. Ghost-like creatures write code 1 so the cell stays a jewel cell. Dirt, JungleFruit
	/// and Bomb place pooled jewels instead, and an unknown name does nothing.
	/// </summary>
	public void AddItem(string name, int column, int row){

		switch (name) {

		case "Crate":
			// All three crate variants use the same prefab and write code 20. The variants differ
			// only in the chain or chain lock added.
			GameObject gameObj = Instantiate(CratePrefabs[0], new Vector3 (column, row, 1), Quaternion.identity);
			Crate crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (20, column, row);
			break;
		case "CrateChain":
			gameObj = Instantiate(CratePrefabs[0], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (20, column, row);
			break;
		case "CrateChainLock":
			gameObj = Instantiate(CratePrefabs[0], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);	
			level.setLevelMapCodeAtLocation (20, column, row);
			break;
		case "ColorCrate":
			gameObj = Instantiate(CratePrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			ColorCrate colorCrate = gameObj.GetComponent<ColorCrate> ();

			// Colour crates take a random colour from the level, except BlueColorCrate, which is
			// always blue.
			colorCrate.SetColor(level.GetRandomJewelColor());
			
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (25, column, row);
			break;
		case "BlueColorCrate":
			gameObj = Instantiate(CratePrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			colorCrate = gameObj.GetComponent<ColorCrate> ();
			
			colorCrate.SetColor("blue");

			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (25, column, row);
			break;
		case "ColorCrateLock":
			gameObj = Instantiate(CratePrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			colorCrate = gameObj.GetComponent<ColorCrate> ();
			
			colorCrate.SetColor(level.GetRandomJewelColor());
			
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (25, column, row);
			break;
		case "ColorCrateChainLock":
			gameObj = Instantiate(CratePrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			colorCrate = gameObj.GetComponent<ColorCrate> ();
			
			colorCrate.SetColor(level.GetRandomJewelColor());
			
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (25, column, row);
			break;

		// Chain, ChainLock and Bamboo use the chain prefabs. Chain and ChainLock leave the map
		// code unchanged, so the cell keeps the code that requested them.
		case "Chain":
			gameObj = Instantiate(ChainPrefabs[0], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			break;
		case "ChainLock":
			gameObj = Instantiate(ChainPrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			break;
		case "Fire":
			gameObj = Instantiate(FirePrefabs[0]);

			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (30, column, row);

			// Fire placed on a cell destroys any active leaves there and shows the crate's break
			// effect.
			Leaves leaves = current.getLevel ().GetLeavesAtLocation (column, row);
			if (leaves && leaves.gameObject && leaves.gameObject.activeInHierarchy) {
				Destroy (leaves.gameObject);
				if (crate.BreakEffect) {
					crate.BreakEffect.SetActive (true);
				}
			}
			break;
		case "FireChain":
			gameObj = Instantiate(FirePrefabs[0]);
			
			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (30, column, row);
			break;
		case "FireChainLock":
			gameObj = Instantiate(FirePrefabs[0]);
			
			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (30, column, row);
			break;
		case "Inferno":
			gameObj = Instantiate(FirePrefabs[1]);
			
			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (33, column, row);
			break;
		case "InfernoChain":
			gameObj = Instantiate(FirePrefabs[1]);
			
			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (33, column, row);
			break;
		case "InfernoChainLock":
			gameObj = Instantiate(FirePrefabs[1]);
			
			gameObj.transform.position = new Vector3 (column, row, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (33, column, row);
			break;
		// SoftRock1 sets one life explicitly, while SoftRock2 and the chained variants keep the
		// prefab's default lives.
		case "SoftRock1":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			crate.SetLives (1);
			level.setLevelMapCodeAtLocation (40, column, row);
			break;
		case "SoftRock2":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (41, column, row);
			break;
		case "SoftRockChain":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (41, column, row);
			break;
		case "SoftRockChainLock":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/SoftRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (41, column, row);
			break;
		// HardRock1 and HardRock2 set one and two lives. HardRock3 and the chained variants keep
		// the prefab's default.
		case "HardRock1":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.SetLives (1);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (44, column, row);
			break;
		case "HardRock2":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.SetLives (2);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (45, column, row);
			break;
		case "HardRock3":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (46, column, row);
			break;
		case "HardRockChain":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (46, column, row);
			break;
		case "HardRockChainLock":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/HardRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (46, column, row);
			break;
		case "Blaze":
			gameObj = Instantiate(FirePrefabs[2]);
			gameObj.transform.position = new Vector3 (column, row, 1);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (49, column, row);
			break;
		case "BlazeChain":
			gameObj = Instantiate(FirePrefabs[2]);
			gameObj.transform.position = new Vector3 (column, row, 1);
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChain ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (49, column, row);
			break;
		case "BlazeChainLock":
			gameObj = Instantiate(FirePrefabs[2]);
			gameObj.transform.position = new Vector3 (column, row, 1);
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChainLock();
			crate.SetLocation(column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (49, column, row);
			break;
		case "Mystery":
			// Picks one of these 21 names with equal chance and places it through a recursive
			// call. Random.Range on ints excludes the upper bound, giving indices 0 to 20.
			String[] pickFrom = {"Crate", "CrateChain", "CrateChainLock", "Fire", "FireChain", "FireChainLock", 
				"Inferno", "InfernoChain", "InfernoChainLock", "SoftRock1", "SoftRock2", "SoftRockChain", "SoftRockChainLock", 
				"HardRock1", "HardRock2", "HardRock3", "HardRockChain", "HardRockChainLock", "Blaze", "BlazeChain", "BlazeChainLock"};
			AddItem(pickFrom[UnityEngine.Random.Range(0, pickFrom.Length)], column, row);
			break;

		// Boulders span two by two cells. The object is centred between them, the same block is
		// registered at all four cells, and the map code is written only on the lower-left one.
		case "SoftBoulder":
			gameObj = Resources.Load("Blocks/SoftBoulder") as GameObject;

			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column + 0.5f, row + 0.5f, 1);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.SetBlockLocation (crate, column+1, row);
			level.SetBlockLocation (crate, column, row+1);
			level.SetBlockLocation (crate, column+1, row+1);
			level.setLevelMapCodeAtLocation (52, column, row);
			break;
		case "HardBoulder":
			gameObj = Resources.Load("Blocks/HardBoulder") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column + 0.5f, row + 0.5f, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.SetBlockLocation (crate, column+1, row);
			level.SetBlockLocation (crate, column, row+1);
			level.SetBlockLocation (crate, column+1, row+1);
			level.setLevelMapCodeAtLocation (54, column, row);
			break;
		case "Skull":
			gameObj = Resources.Load("Blocks/Skull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (55, column, row);
			break;
		case "SkullChain":
			gameObj = Resources.Load("Blocks/Skull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChain();
			// Chained skulls let their chain layer take neighbour hits too. The chain-lock variant
			// sets this on both nested layers.
			crate.Child.GetComponent<Crate>().AllowNeighborHit = true;
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (56, column, row);
			break;
		case "SkullChainLock":
			gameObj = Resources.Load("Blocks/Skull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChainLock();
			crate.Child.GetComponent<Crate>().AllowNeighborHit = true;
			crate.Child.GetComponent<Crate>().Child.GetComponent<Crate>().AllowNeighborHit = true;
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (56, column, row);
			break;
		case "FireSkull":
			gameObj = Resources.Load("Blocks/FireSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (56, column, row);
			break;
		case "FireSkullChain":
			gameObj = Resources.Load("Blocks/FireSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChain();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (56, column, row);
			break;
		case "FireSkullChainLock":
			gameObj = Resources.Load("Blocks/FireSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChainLock();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (56, column, row);
			break;
		case "InfernoSkull":
			gameObj = Resources.Load("Blocks/InfernoSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (57, column, row);
			break;
		case "InfernoSkullChain":
			gameObj = Resources.Load("Blocks/InfernoSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChain();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (57, column, row);
			break;
		case "InfernoSkullChainLock":
			gameObj = Resources.Load("Blocks/InfernoSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChainLock();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (57, column, row);
			break;
		case "BlazeSkull":
			gameObj = Resources.Load("Blocks/BlazeSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (58, column, row);
			break;
		case "BlazeSkullChain":
			gameObj = Resources.Load("Blocks/BlazeSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChain();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (58, column, row);
			break;
		case "BlazeSkullChainLock":
			gameObj = Resources.Load("Blocks/BlazeSkull") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.AddChainLock();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (58, column, row);
			break;
		// Ghosts are registered through SetGhostLocation, apart from blocks. Their cell is written
		// as 1 so a jewel can share it.
		case "BlackGhost":
			gameObj = Resources.Load("Blocks/BlackGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);

			gameObj.transform.position = new Vector3 (column, row, 1);

			Ghost ghost = gameObj.GetComponent<Ghost> ();

			BlackGhost blackGhost = gameObj.GetComponent<BlackGhost>();

			blackGhost.EnableSythe(false);

			ghost.SetLocation (column, row);

			level.SetGhostLocation (ghost, column, row);

			level.setLevelMapCodeAtLocation (1, column, row);

			break;
		case "BlackGhostSythe":
			gameObj = Resources.Load("Blocks/BlackGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			blackGhost = gameObj.GetComponent<BlackGhost>();
			
			blackGhost.EnableSythe(true);
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "BlackGhostSytheFire":
			gameObj = Resources.Load("Blocks/BlackGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			blackGhost = gameObj.GetComponent<BlackGhost>();
			
			blackGhost.EnableSythe(true);

			// The scythe ghost variants differ only in the EnableFire level: 1 for Fire, 2 for
			// Inferno and 3 for Blaze.
			blackGhost.EnableFire(1);
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "BlackGhostSytheInferno":
			gameObj = Resources.Load("Blocks/BlackGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			blackGhost = gameObj.GetComponent<BlackGhost>();
			
			blackGhost.EnableSythe(true);

			blackGhost.EnableFire(2);
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "BlackGhostSytheBlaze":
			gameObj = Resources.Load("Blocks/BlackGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			blackGhost = gameObj.GetComponent<BlackGhost>();
			
			blackGhost.EnableSythe(true);

			blackGhost.EnableFire(3);
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "FireGuardian":
			gameObj = Resources.Load("Blocks/FireGuardian") as GameObject;

			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "PurpleGhostInferno":
			gameObj = Resources.Load("Blocks/PurpleGhost") as GameObject;

			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			PurpleGhost purpleGhostInferno = gameObj.GetComponent<PurpleGhost>();

			// The two purple ghost variants share one prefab and differ only in which flag,
			// IsInferno or IsBlaze, is set.
			purpleGhostInferno.IsInferno = true;
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;

		case "PurpleGhostBlaze":
			gameObj = Resources.Load("Blocks/PurpleGhost") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			PurpleGhost purpleGhostBlaze = gameObj.GetComponent<PurpleGhost>();
			
			purpleGhostBlaze.IsBlaze = true;
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "Web":
			gameObj = Instantiate(WebPrefab, new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (15, column, row);
			break;
		case "Bamboo":
			gameObj = Instantiate(ChainPrefabs[2], new Vector3 (column, row, 1), Quaternion.identity);
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			level.setLevelMapCodeAtLocation (19, column, row);
			break;

		case "WanderingSpider":
			gameObj = Resources.Load("Blocks/WanderingSpider") as GameObject;
			
			gameObj = Instantiate(gameObj);

			// Only the easy spider calls MakeOneHitPoint. The hard variant keeps the prefab's
			// default.
			gameObj.GetComponent<Spider>().MakeOneHitPoint();

			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;
		case "WanderingSpiderHard":
			gameObj = Resources.Load("Blocks/WanderingSpider") as GameObject;
			
			gameObj = Instantiate(gameObj);

			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;

		case "BombGuardian":
			gameObj = Resources.Load("Blocks/BombGuardian") as GameObject;
			
			gameObj = Instantiate(gameObj);
			
			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;

		case "AngryWall":

			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryWall"), new Vector3 (column, row, 1), Quaternion.identity);

			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			// AngryWall gets two lives, and every AngryRock variant gets three.
			crate.SetLives (2);
			level.setLevelMapCodeAtLocation (75, column, row);
			break;

		case "AngryRock":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			crate.SetLives (3);
			level.setLevelMapCodeAtLocation (76, column, row);
			break;
		case "AngryRockChain":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChain ();
			level.SetBlockLocation (crate, column, row);
			crate.SetLives (3);
			level.setLevelMapCodeAtLocation (76, column, row);
			break;
		case "AngryRockChainLock":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/AngryRock"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			crate.AddChainLock ();
			level.SetBlockLocation (crate, column, row);
			crate.SetLives (3);
			level.setLevelMapCodeAtLocation (76, column, row);
			break;

		case "Flower":
			gameObj = Instantiate(ResourceManager.current.LoadGameObject("Blocks/Flower"), new Vector3 (column, row, 1), Quaternion.identity);
			
			crate = gameObj.GetComponent<Crate> ();
			crate.SetLocation (column, row);
			level.SetBlockLocation (crate, column, row);
			crate.SetLives (2);
			level.setLevelMapCodeAtLocation (114, column, row);
			break;

		// Leaves go into the level's separate leaves layer and set the cell code to 1. Spawn may
		// then overwrite that code with -1.
		case "Leaves":
			gameObj = Instantiate(LeavePrefabs[0], new Vector3 (column, row, 1), Quaternion.identity);
			leaves = gameObj.GetComponent<Leaves>();
			level.SetLeavesLocation(leaves, column, row);
			leaves.SetLocation(column, row);
			level.setLevelMapCodeAtLocation(1, column, row);
			break;

		case "BrownLeaves":
			gameObj = Instantiate(LeavePrefabs[1], new Vector3 (column, row, 1), Quaternion.identity);
			leaves = gameObj.GetComponent<Leaves>();
			level.SetLeavesLocation(leaves, column, row);
			leaves.SetLocation(column, row);
			level.setLevelMapCodeAtLocation(1, column, row);
			break;

		// Dirt, JungleFruit and Bomb take a jewel from the pool and place it, already landed, on
		// the cell with the code set to 1.
		case "Dirt":
			Jewel Dirt = PoolManager.current.GetPooledDirt();
			level.setLevelMapCodeAtLocation(1, column, row);
			Dirt.column = column;
			Dirt.row = row;
			Dirt.MyTransform.position = new Vector2(Dirt.column, Dirt.row);
			Dirt.MyGameObject.SetActive(true);
			Dirt.IsLanded = true;
			break;

		case "JungleFruit":
			Jewel JungleFruit = PoolManager.current.GetPooledAcorn();
			level.setLevelMapCodeAtLocation(1, column, row);
			JungleFruit.column = column;
			JungleFruit.row = row;
			JungleFruit.MyTransform.position = new Vector2(JungleFruit.column, JungleFruit.row);
			JungleFruit.MyGameObject.SetActive(true);
			JungleFruit.IsLanded = true;
			break;

		case "Bomb":
			// The bomb's colour comes from the level's jewel colours and is applied to both its
			// tag and its bomb visual.
			string ranColor = level.GetRandomJewelColor();
			Jewel joBomb = PoolManager.current.GetPooledBomb();
					
			joBomb.color = joBomb.tag = ranColor;

			level.setLevelMapCodeAtLocation(1, column, row);
			joBomb.column = column;
			joBomb.row = row;

			joBomb.MyTransform.position = new Vector2(joBomb.column, joBomb.row);
			joBomb.MyGameObject.SetActive (true);
			joBomb.IsLanded = true;

			joBomb.BombPref.SetColor(ranColor);
			joBomb.BombPref.CountDown ();

			break;

		case "Bug":

			gameObj = Resources.Load("Blocks/Bug") as GameObject;
			
			gameObj = Instantiate(gameObj);

			gameObj.transform.position = new Vector3 (column, row, 1);
			
			ghost = gameObj.GetComponent<Ghost> ();
			
			ghost.SetLocation (column, row);
			
			level.SetGhostLocation (ghost, column, row);
			
			level.setLevelMapCodeAtLocation (1, column, row);
			
			break;

		}
	}

	/// <summary>
	/// Applies a hit at a cell to every layer there: the leaves (unless the cell is locked), dirt,
	/// the block, an acorn, then a ghost. With neighbors set, the four orthogonal blocks are hit
	/// with the neighbour flag, and neighbouring acorns and dirt are hit as well. Diagonal cells
	/// are never touched.
	/// </summary>
	public void OnHit(Jewel jewel, int column, int row, bool neighbors, int powerup) {

		Leaves leaves = level.GetLeavesAtLocation (column, row);
		if(leaves != null && !level.IsCellLocked(column, row)) {
			leaves.OnHit(jewel, powerup);
		}

		// Dirt and acorns are jewels, so they are looked up with GetJewel and recognised by their
		// flags.
		Jewel dirt = level.GetJewel(column, row);
		if(dirt && dirt.IsDirt){
			dirt.OnHit (jewel, 0);
		}

		Block block = level.GetBlockAtLocation(column, row);
		if (block!= null) {
			block.OnHit(jewel, false, powerup);
		}

		Jewel fruit = level.GetJewel(column, row);
		if(fruit && fruit.IsAcorn){
			fruit.OnHit (jewel, 0);
		}

		if (neighbors) {
			block = level.GetBlockAtLocation(column - 1, row);
			if (block!= null) {
				block.OnHit(jewel, true, powerup);
			}
			block = level.GetBlockAtLocation(column + 1, row);
			if (block!= null) {
				block.OnHit(jewel, true, powerup);
			}
			block = level.GetBlockAtLocation(column, row - 1);
			if (block!= null) {
				block.OnHit(jewel, true, powerup);
			}
			block = level.GetBlockAtLocation(column, row + 1);
			if (block!= null) {
				block.OnHit(jewel, true, powerup);
			}

			fruit = level.GetJewel(column - 1, row);
			if(fruit && fruit.IsAcorn){
				fruit.OnHit (jewel, 0);
			}

			fruit = level.GetJewel(column + 1, row);
			if(fruit && fruit.IsAcorn){
				fruit.OnHit (jewel, 0);
			}

			fruit = level.GetJewel(column, row + 1);
			if(fruit && fruit.IsAcorn){
				fruit.OnHit (jewel, 0);
			}

			fruit = level.GetJewel(column, row - 1);
			if(fruit && fruit.IsAcorn){
				fruit.OnHit (jewel, 0);
			}

			dirt = level.GetJewel(column - 1, row);
			if(dirt && dirt.IsDirt){
				dirt.OnHit (jewel, 0);
			}
			
			dirt = level.GetJewel(column + 1, row);
			if(dirt && dirt.IsDirt){
				dirt.OnHit (jewel, 0);
			}
			
			dirt = level.GetJewel(column, row + 1);
			if(dirt && dirt.IsDirt){
				dirt.OnHit (jewel, 0);
			}
			
			dirt = level.GetJewel(column, row - 1);
			if(dirt && dirt.IsDirt){
				dirt.OnHit (jewel, 0);
			}
		}

		Ghost ghost = level.GetGhostAtLocation(column, row);
		if (ghost != null) {
			ghost.OnHit(powerup);
		}

		// Dirt display is refreshed after every hit, since hits can remove dirt or the jewels next
		// to it.
		PoolManager.current.RefreshDirts ();
	}

	/// <summary>
	/// Only switches the mode. Update then skips the completion checks and hints, while refill
	/// keeps running.
	/// </summary>
	public void OnTimeUp() {
		
		GameMode = GameModes.TimeUp;
	}

	/// <summary>
	/// Tests all four puzzle groups independently and reveals each group that reports solved.
	/// </summary>
	public void OnPuzzleResolve () {
		if (level.IsPuzzleSolved ()) {
			level.RevealPuzzles ();
		}
		if (level.IsPuzzle2Solved ()) {
			level.RevealPuzzles2 ();
		}
		if (level.IsPuzzle3Solved ()) {
			level.RevealPuzzles3 ();
		}
		if (level.IsPuzzle4Solved ()) {
			level.RevealPuzzles4 ();
		}
			
	}

	/// <summary>
	/// Runs every frame while the game is running, moves are allowed and no jewel lock is held. It
	/// spawns at most one jewel per column per call. A column spawns at the top when its top cell
	/// is empty with a code below 100. On levels that allow it, a column can spawn into the second
	/// row when that cell is empty with code 1 and the top-row cells there and on both sides are
	/// code 0.
	/// </summary>
	private void DropJewels() {
		if (!GameRunning || !AllowMove || Jewel.JewelLockIds != String.Empty) {
			return;
		}
		for (int column = 0; column < level.Columns; column++) {

			// row is one past the target cell. The jewel gets logical row row - 1 but is drawn at
			// row, one cell higher, so it falls into place.
			int row = level.Rows;

			bool shouldDrop = false;

			if(level.IsCellEmpty(column, level.Rows -1) && level.getLevelMapItemAtLocation(column, level.Rows -1) < 100){
				shouldDrop = true;
				row = level.Rows;
			}else if (level.IsCellEmpty(column, level.Rows -2) && level.getLevelMapItemAtLocation(column, level.Rows-2) < 100 && level.AllowSecondRowDrop &&
			         level.getLevelMapItemAtLocation(column, level.Rows-2) == 1 && 
			         level.getLevelMapItemAtLocation(column, level.Rows-1) == 0 && 
			         level.getLevelMapItemAtLocation(column-1, level.Rows-1) == 0 && 
			         level.getLevelMapItemAtLocation(column+1, level.Rows-1) == 0){
				shouldDrop = true;
				row = level.Rows - 1;
			}

			// A top-row code above 100 blocks top spawning in that column, though a drop location
			// can still supply jewels.
			if(level.getLevelMapItemAtLocation(column, level.Rows-1) > 100){
				shouldDrop = false;
			}

			if(!shouldDrop){
				// Extra spawn points apply only when the top did not drop. If several empty drop
				// locations share a column, the last one in the list wins.
				for(int index =0; index < level.DropLocations.Count; index++){
					if(level.DropLocations[index].column == column){
						if(level.IsCellEmpty(column, level.DropLocations[index].row)){
							shouldDrop = true;
							row = level.DropLocations[index].row + 1;
						}
					}
				}
			}

			if(shouldDrop){

				// Refill colours are fully random, so a drop can land straight into a match.
				String ranColor = PoolManager.current.GetRandomColor(new string[]{}, level.JewelTypes);

				Jewel jewel = PoolManager.current.GetPooledJewel(ranColor);

				// The counter advances only while the level has a bomb interval. With interval 5,
				// the 5th, 10th and 15th spawns become bombs.
				if (level.BombDropInterval > 0) {
					bombDropCounter++;
					if(bombDropCounter % level.BombDropInterval == 0){
						jewel = PoolManager.current.GetPooledBomb();
					}
				}

				// A banana replaces the jewel whenever bananas remain and none is active,
				// overriding a bomb. An acorn on its interval overrides both, unless the level is
				// already complete.
				if (level.BananaLeft > 0 && PoolManager.current.GetActiveFruitCount() == 0) {
					jewel = PoolManager.current.GetPooledFruit("banana");
					level.BananaLeft --;
				}

				if (level.AcornDropInterval > 0) {
					acornDropCounter++;
					if(acornDropCounter % level.AcornDropInterval == 0 && !level.IsLevelCompleted()){
						jewel = PoolManager.current.GetPooledAcorn();
					}
				}

				if(jewel != null){

					jewel.column = column;
					jewel.row = row - 1;
					jewel.MyTransform.position = new Vector2(column, row);
					jewel.MyGameObject.SetActive (true);

					// A bomb takes the colour picked for this drop and starts counting down. Only
					// non-bomb spawns advance the time-bonus countdown, so with interval 3 every
					// third such jewel gets a time bonus and the countdown restarts.
					if (jewel.IsBomb) {
						jewel.tag = jewel.color = ranColor;
						jewel.BombPref.SetColor(ranColor);
						jewel.MyGameObject.SetActive (true);
						jewel.BombPref.CountDown();
					} else {
						if (level.TimeBonusInterval > 0) {
							level.TimeBonusLeft --;
							if (level.TimeBonusLeft == 0) {
								jewel.AddTimeBonus ();
								level.TimeBonusLeft = level.TimeBonusInterval;
							}
						}
					}
				}

				// Marks the board as moving whenever the column spawned, so the next landing
				// starts another matching round.
				IsLanded = false;
			}
		}
	}

	/// <summary>
	/// Forces a reshuffle with the same steps CheckNoMoreMoves takes on a dead board.
	/// </summary>
	public void ForceReSpawn () {
		GameRunning = false;
		AllowMove = false;
		IsLanded = false;
		StartCoroutine (Spawn (false));
	}

	/// <summary>
	/// Opens the pause window only in Play mode. This method does not change GameMode itself.
	/// </summary>
	public void OnPauseClicked () {
		if (GameMode != GameModes.Play) {
			return;
		}
		SoundManager.current.PlayClickSound ();
		GrayWindow.SetActive (true);
		OnGamePause (true);
	}

	/// <summary>
	/// Showing the pause window also hides the hint hand. Unpausing only hides the gray overlay.
	/// </summary>
	public void OnGamePause (bool paused) {
		if (paused) {
			PauseWindow.SetActive (true);
			HintHandObj.SetActive (false);
		} else {
			GrayWindow.SetActive (false);
		}

	}

	public void OpenShop () {

		if (!AllowClick ())
			return;
		
		SoundManager.current.PlayClickSound ();

		StartCoroutine (_OpenShop());
	}

	/// <summary>
	/// Hides the pause window and makes sure the store is ready. It then shows the shop until
	/// OnBackButtonPressed hides the back button, and afterwards returns to the window that matches
	/// GameMode: the out-of-moves offer, the pause window or the inventory.
	/// </summary>
	IEnumerator _OpenShop () {

		PauseWindow.SetActive (false);

		// If the store is not ready, a loading panel appears. An earlier store error shows Error!
		// with the back button; otherwise the store is initialised and awaited.
		if (!ShopManager.current.IsUnibillReady) {

			LoadingText.text = "Loading...";
			LoadingRect.gameObject.SetActive (true);

			if (ShopManager.current.UnibillError) {
				LoadingText.text = "Error!";
				BackButton.SetActive (true);
			} else {
				ShopManager.current.InitUnibill ();
				// Waits up to 10 seconds of real time for the store to become ready or report an
				// error. Real time keeps counting even if the time scale is zero.
				float startTime = Time.realtimeSinceStartup;
				while (!ShopManager.current.IsUnibillReady && Time.realtimeSinceStartup - startTime < 10f && !ShopManager.current.UnibillError) {
					yield return null;
				}
			}
		}

		if (ShopManager.current.IsUnibillReady) {
			LoadingRect.gameObject.SetActive (false);
			HeaderTitle.text = "Shop";
			yield return StartCoroutine (WindowManager.current.SlideUp (GameboardHeaderRect));
			ShopRect.gameObject.SetActive (true);
			yield return StartCoroutine (WindowManager.current.SlideIn (HeaderRect, ShopRect));
			BackButton.SetActive (true);
			// OnBackButtonPressed deactivates BackButton, and that is the signal ending this wait.
			while (BackButton.activeInHierarchy) {
				yield return null;
			}
			yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, ShopRect));
			ShopRect.gameObject.SetActive (false);
			// The board header returns only when the shop was opened from the pause state.
			if (GameMode == GameModes.Paused) {
				yield return StartCoroutine (WindowManager.current.SlideDown (GameboardHeaderRect));
			}
		} else {
			LoadingText.text = "Error!";
			BackButton.SetActive (true);
			while (BackButton.activeInHierarchy) {
				yield return null;
			}
			LoadingRect.gameObject.SetActive (false);
			ShopRect.gameObject.SetActive (false);
		}
		// Reached after _OnOutOfMovesBuy found too few coins. The mode is still BuyOutOfMoves, so
		// the out-of-moves window opens again.
		if (GameMode == GameModes.BuyOutOfMoves) {
			OnOutOfMoves();
		}
		if (GameMode == GameModes.Paused) {
			PauseWindow.SetActive (true);
		}
		if (GameMode == GameModes.Inventory) {
			OpenInventory();
		}
		yield return null;
	}

	public void OnBackButtonPressed () {
		if (!AllowClick ())
			return;
		
		SoundManager.current.PlayClickSound ();
		BackButton.SetActive (false);
	}

	public void OpenInventory() {

		if (!AllowClick ())
			return;

		// A second request while the inventory is already open is ignored.
		if (InventoryRect.gameObject.activeSelf) {
			return;
		}

		StartCoroutine (_OpenInventory());
	}

	IEnumerator _OpenInventory () {
		yield return StartCoroutine (WindowManager.current.SlideUp (GameboardHeaderRect));
		GrayWindow.SetActive (true);
		HeaderTitle.text = "Boosters";
		yield return StartCoroutine (WindowManager.current.SlideIn (HeaderRect, InventoryRect));
		BackButton.SetActive (true);
		yield return null;
	}

	/// <summary>
	/// Applies the active booster to the tapped jewel. A missing jewel or fruit is rejected at
	/// once. Curse is handled before the bomb, acorn and dirt check, so it reaches those jewels
	/// too. Potion needs a jewel without a power-up, Inferno and Vines one below level 2, Whirlpool
	/// and Storm one below level 3, and OrbBooster has no such limit. Rejections play the
	/// incorrect-move sound and skip the final CancelBoosters call.
	/// </summary>
	public void processBooster(Jewel jewel, String booster) {
		bool isValidMove = true;
		if (!jewel || jewel.IsFruit) {
			isValidMove = false;
			SoundManager.current.PlayIncorrectMoveSound ();
			return;
		}
		if (booster == "Curse") {
			SoundManager.current.PlayBoosterSound (0);
			AddThunderBolt (jewel.column, jewel.row);
			ScoreManager.instance().OnBoosterUse (0);
			GameBoardHeader.current.ShowBoosterCounts ();
			GameBoardHeader.current.HighlightBooster (0);
			GameBoardHeader.current.CancelBoosters ();
		}
		if (jewel.IsBomb || jewel.IsAcorn || jewel.IsDirt) {
			isValidMove = false;
			SoundManager.current.PlayIncorrectMoveSound ();
			return;
		}
		if (booster == "Potion" && jewel.PowerUp == 0) {
			SoundManager.current.PlayBoosterSound (1);
			AddSilverBooster (jewel.column, jewel.row);
			ScoreManager.instance().OnBoosterUse (1);
			GameBoardHeader.current.ShowBoosterCounts ();
			GameBoardHeader.current.HighlightBooster (1);
			GameBoardHeader.current.CancelBoosters ();
		}
		// Inferno turns the jewel into a level-1 power-up with orientation true, fires it at once,
		// and sends two fire effects toward points 14 units left and right.
		if (booster == "Inferno") {
			if (jewel.PowerUp < 2) {
				SoundManager.current.PlayBoosterSound (2);
				jewel.SetPowerUp (1, true, false);
				jewel.OnHit (null, 0);
				ScoreManager.instance().OnBoosterUse (2);
				GameBoardHeader.current.ShowBoosterCounts ();
				GameBoardHeader.current.HighlightBooster (2);
				GameBoardHeader.current.CancelBoosters ();

					GameObject booster_one = PoolManager.current.GetFireBooster ();
					if(booster_one){
						booster_one.transform.position = jewel.MyTransform.position;
						booster_one.GetComponent<FireBooster>().destination = jewel.MyTransform.position + Vector3.right * 14;
						booster_one.SetActive (true);
					}

					GameObject booster_two = PoolManager.current.GetFireBooster ();
					if(booster_two){
						booster_two.transform.position = jewel.MyTransform.position;
						booster_two.GetComponent<FireBooster>().destination = jewel.MyTransform.position + Vector3.left * 14;
						booster_two.SetActive (true);
					}
			} else {
				isValidMove = false;
				SoundManager.current.PlayIncorrectMoveSound ();
			}
		}
		// Vines works like Inferno but with orientation false. Its two effects start half a cell
		// right and head 10 units up and down.
		if (booster == "Vines") {
			if (jewel.PowerUp < 2) {
				SoundManager.current.PlayBoosterSound (3);
				jewel.SetPowerUp (1, false, false);
				jewel.OnHit (null, 0);
				ScoreManager.instance().OnBoosterUse (2);
				GameBoardHeader.current.ShowBoosterCounts ();
				GameBoardHeader.current.HighlightBooster (2);
				GameBoardHeader.current.CancelBoosters ();

				GameObject booster_one = PoolManager.current.GetVineBooster ();
				if(booster_one){
					booster_one.transform.position = jewel.MyTransform.position + Vector3.right * 0.5f;
					booster_one.GetComponent<FireBooster>().destination = jewel.MyTransform.position + Vector3.up * 10 + Vector3.right * 0.5f;
					booster_one.SetActive (true);
				}

				GameObject booster_two = PoolManager.current.GetVineBooster ();
				if(booster_two){
					booster_two.transform.position = jewel.MyTransform.position + Vector3.right * 0.5f;
					booster_two.GetComponent<FireBooster>().destination = jewel.MyTransform.position + Vector3.down * 10 + Vector3.right * 0.5f;
					booster_two.SetActive (true);
				}
			} else {
				isValidMove = false;
				SoundManager.current.PlayIncorrectMoveSound ();
			}
		}
		// Whirlpool sets level 3 with the third SetPowerUp argument true and does not hit the
		// jewel.
		if (booster == "Whirlpool") {
			if (jewel.PowerUp < 3) {
				SoundManager.current.PlayBoosterSound (4);
				GameObject booster_one = PoolManager.current.GetWhirlpoolBooster ();
				if(booster_one){
					booster_one.transform.position = jewel.MyTransform.position;
					booster_one.SetActive (true);
				}
				jewel.SetPowerUp (3, false, true);
				ScoreManager.instance().OnBoosterUse (2);
				GameBoardHeader.current.ShowBoosterCounts ();
				GameBoardHeader.current.HighlightBooster (2);
				GameBoardHeader.current.CancelBoosters ();
			} else {
				isValidMove = false;
				SoundManager.current.PlayIncorrectMoveSound ();
			}

		}
		// Storm runs as a coroutine, so its booster use and power-up are recorded only after the
		// 1.5 second build-up.
		if (booster == "Storm") {
			if (jewel.PowerUp < 3) {
				StartCoroutine (AddStormBooster (jewel));
			} else {
				isValidMove = false;
				SoundManager.current.PlayIncorrectMoveSound ();
			}
		}
		// OrbBooster records booster use 3, and the final CancelBoosters call clears the
		// selection.
		if(booster == "OrbBooster"){
			AddOrbBooster (jewel.column, jewel.row);
			ScoreManager.instance().OnBoosterUse (3);
			GameBoardHeader.current.ShowBoosterCounts ();
			GameBoardHeader.current.HighlightBooster (3);
		}
		if (isValidMove) {
			GameBoardHeader.current.CancelBoosters ();
		}
	}

	/// <summary>
	/// Dims the background over 50 frames, 0.01 alpha each, for a total drop of 0.5. After 1.5
	/// seconds it turns the jewel into a level-2 power-up and fires it with the storm effect, then
	/// restores the alpha over another 50 frames. AllowMove stays off for the whole sequence, which
	/// pauses refill.
	/// </summary>
	IEnumerator AddStormBooster(Jewel jewel) {
		AllowMove = false;
		SoundManager.current.PlayBoosterSound (5);
		GameObject prestorm = PoolManager.current.GetPreStormBooster ();
		prestorm.transform.position = jewel.MyTransform.position;
		prestorm.SetActive (true);
		SpriteRenderer bg = GameBackground.GetComponent<SpriteRenderer> ();
		Color bgColor = bg.color;
		for(int index=0; index < 50; index ++){
			bgColor.a -= 0.01f;
			bg.color = bgColor;
			yield return null;
		}
		yield return new WaitForSeconds (1.5f);
		jewel.SetPowerUp (2, false, false);
		jewel.OnHit (null, 0);
		ScoreManager.instance().OnBoosterUse (2);
		GameBoardHeader.current.ShowBoosterCounts ();
		GameBoardHeader.current.HighlightBooster (2);
		GameObject storm = PoolManager.current.GetStormBooster ();
		storm.transform.position = jewel.MyTransform.position;
		storm.SetActive (true);
		for(int index=0; index < 50; index ++){
			bgColor.a += 0.01f;
			bg.color = bgColor;
			yield return null;
		}

		// Sets alpha to exactly 1 at the end, whatever value the repeated float steps produced.
		bgColor.a = 1f;
		bg.color = bgColor;

		AllowMove = true;
		yield return null;
	}

	/// <summary>
	/// Hits only when both a pooled bolt and a jewel at the cell exist. The hit passes 0.2 as its
	/// second argument, whereas the other hits in this class pass 0.
	/// </summary>
	void AddThunderBolt(int column, int row) {
		GameObject bolt = PoolManager.current.GetPooledThunderbolt ();
		if (bolt) {
			Jewel jewel = level.GetJewel(column, row);
			if (jewel) {
				bolt.transform.position = new Vector3 (column, row, 0);
				bolt.SetActive (true);
				jewel.OnHit (null, 0.2f);
				SoundManager.current.PlayBombExplosionSound ();
			}
		}
	}

	/// <summary>
	/// Uses LastSilverVertical so that consecutive silver boosters alternate orientation.
	/// </summary>
	void AddSilverBooster(int column, int row) {
		Jewel jewel = level.GetJewel(column, row);
		if (jewel) {
			LastSilverVertical = !LastSilverVertical;
			jewel.SetPowerUp (1, LastSilverVertical, false);
		}
	}

	void AddGoldBooster(int column, int row) {
		Jewel jewel = level.GetJewel(column, row);
		if (jewel) {
			jewel.SetPowerUp (2, false, false);
		}
	}

	void AddOrbBooster(int column, int row) {
		Jewel jewel = level.GetJewel(column, row);
		if (jewel) {
			jewel.SetPowerUp (3, false, false);
		}
	}

	/// <summary>
	/// Records booster use 4, starts the thunderbolt sweep in _ShowStorm and cancels the booster
	/// selection straight away, without waiting for the sweep.
	/// </summary>
	public void AddStorm() {

		ScoreManager.instance().OnBoosterUse (4);
		GameBoardHeader.current.ShowBoosterCounts ();
		GameBoardHeader.current.HighlightBooster (4);
		StartCoroutine (_ShowStorm ());
		GameBoardHeader.current.CancelBoosters ();
	}
	
	/// <summary>
	/// Hits one column per step for 9 steps, 0.2 seconds apart. Even rows use column i and odd rows
	/// column 8 - i, so step 0 hits column 0 on even rows and column 8 on odd rows. Cells without a
	/// jewel, or without a pooled bolt, are skipped. AllowMove is cleared again at the start of
	/// every step, so refill stays off until the sweep ends.
	/// </summary>
	IEnumerator _ShowStorm() {
		for (int i = 0; i < 9; i ++) {
			AllowMove = false;
			for (int j = 0; j < 9; j ++) {
				Jewel jewel = level.GetJewel(i, j); 
				if (j%2 == 1)
				{
					jewel = level.GetJewel((9-(i+1)), j); 
				}
				if (jewel) {
					GameObject bolt = PoolManager.current.GetPooledThunderbolt ();
					if (bolt) {
						bolt.transform.position = new Vector3 (jewel.column, jewel.row, 0);
						bolt.SetActive (true);
						jewel.OnHit (null, 0);
					}
				}
			}
			SoundManager.current.PlayBombExplosionSound ();
			yield return new WaitForSeconds (0.2f);
			AllowMove = true;
		}
		
		yield return null;
	}

	/// <summary>
	/// Pressing Play on the objectives window is what builds the board.
	/// </summary>
	public void OnObjectivesPlayClicked () {
		if (!AllowClick ())
			return;

		StartCoroutine (_OnObjectivesPlayClicked ());
	}

	IEnumerator _OnObjectivesPlayClicked () {

		SoundManager.current.PlayClickSound ();

		yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, LevelObjectivesRect));
		LevelObjectivesRect.gameObject.SetActive (false);

		// Spawn runs as its own coroutine while this one ends.
		StartCoroutine (Spawn (true));

		yield return null;
	}

	/// <summary>
	/// Blocks any further clicks while the scene is being left.
	/// </summary>
	public void OnObjectivesBackClicked () {
		if (!AllowClick ())
			return;

		_allowClick = false;

		StartCoroutine (_OnObjectivesBackClicked());
	}

	IEnumerator _OnObjectivesBackClicked () {

		SoundManager.current.PlayClickSound ();

		yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, LevelObjectivesRect));
		StartCoroutine (_GoBackToMenu(HeaderRect, LevelObjectivesRect, false));
		yield return null;
	}

	public void OnLevelCompleteBackClicked () {
		if (!AllowClick ())
			return;

		SoundManager.current.PlayClickSound ();

		StartCoroutine (_GoBackToMenu(HeaderRect, LevelClearedWindowRect, true));
	}

	/// <summary>
	/// Moves the header to the first sibling position, so it draws beneath the other windows, and
	/// optionally closes the gates. It then loads the level map for regular levels or the bonus map
	/// for bonus levels. With CurrentLevel 0 no scene is loaded.
	/// </summary>
	IEnumerator _GoBackToMenu(RectTransform _header, RectTransform _body, bool _closeGate) {

		_header.transform.SetSiblingIndex (0);

		if (_closeGate) {
			yield return StartCoroutine (WindowManager.current.CloseGates (LeftGate, RightGate));
		}

		if (LevelFactory.CurrentLevel > 0) {
			SceneManager.LoadSceneAsync ("Level Map");
		} else if (LevelFactory.CurrentLevel < 0) {
			SceneManager.LoadSceneAsync ("Bonus Levels");
		}





		yield return null;
	}

	public void OnLevelCompleteRetryClicked () {
		if (!AllowClick ())
			return;
		
		SoundManager.current.PlayClickSound ();
		
		StartCoroutine (_Retry(HeaderRect, LevelClearedWindowRect));
	}

	/// <summary>
	/// Closes the gates and reloads the current scene, which restarts whatever level CurrentLevel
	/// names at that moment.
	/// </summary>
	IEnumerator _Retry(RectTransform _header, RectTransform _body) {

		_header.transform.SetSiblingIndex (0);

		yield return StartCoroutine (WindowManager.current.CloseGates (LeftGate, RightGate));

		// The rating prompt appears after a clear when UnlockLevelEffect is 10 or a multiple of
		// 20.
		if (GameMode == GameModes.LevelCleared && !RateUs.IsRated ()) {
			// The > 1 test keeps 0 out, since 0 % 20 is also 0. Values 10, 20, 40 and 60 qualify,
			// and the prompt is skipped once RateUs reports a rating.
			if (LevelFactory.UnlockLevelEffect == 10 || (LevelFactory.UnlockLevelEffect > 1 && LevelFactory.UnlockLevelEffect % 20 == 0)) {
				yield return StartCoroutine (WindowManager.current.SlideIn (null, RateWindowRect));
				// Waits until the rate window deactivates itself.
				while (RateWindowRect.gameObject.activeInHierarchy) {
					yield return null;
				}
				yield return StartCoroutine (WindowManager.current.SlideOut (null, RateWindowRect));
			}
		}

		SceneManager.LoadScene(SceneManager.GetActiveScene().name);

		yield return null;
	}

	/// <summary>
	/// Advances by incrementing CurrentLevel and reloading the scene. The last regular level and
	/// every bonus level return to their map instead.
	/// </summary>
	public void OnLevelCompletedNextClicked () {

		if (!AllowClick ())
			return;

		SoundManager.current.PlayClickSound ();

		if (LevelFactory.CurrentLevel > 0) {
			if (LevelFactory.CurrentLevel < LevelFactory.TotalLevels) {
				LevelFactory.CurrentLevel ++;
				StartCoroutine (_Retry(HeaderRect, LevelClearedWindowRect));
			} else {
				StartCoroutine (_GoBackToMenu (HeaderRect, LevelClearedWindowRect, false));
			}
		} else if (LevelFactory.CurrentLevel < 0) {
			StartCoroutine (_GoBackToMenu (HeaderRect, LevelClearedWindowRect, false));
		}

	}

	/// <summary>
	/// BuyOutOfMoves freezes Update, so refill and hints stop while the offer is shown.
	/// </summary>
	public void OnOutOfMoves () {
		GameMode = GameModes.BuyOutOfMoves;
		StartCoroutine (_OnOutOfMoves ());
	}

	IEnumerator _OnOutOfMoves () {
		HeaderTitle.text = "Out of Moves";
        GrayWindow.SetActive(true);
		yield return StartCoroutine (WindowManager.current.SlideUp (GameboardHeaderRect));
		yield return StartCoroutine (WindowManager.current.SlideIn (HeaderRect, OutOfMovesRect));
		yield return null;
	}

	/// <summary>
	/// Closing the offer counts as a failure and passes the reason moves, which shows the generic
	/// failure text.
	/// </summary>
	public void OnOutOfMovesClose () {
		if (!AllowClick ())
			return;

		StartCoroutine (_OnOutOfMovesMissionFailed("moves"));
	}

	IEnumerator _OnOutOfMovesMissionFailed (String reason) {
		yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, OutOfMovesRect));
		OnMissionFailed (true, reason);
		yield return null;
	}

	/// <summary>
	/// Reports a failure with reason moves, including the moves left (0 on unlimited levels), and
	/// reloads the level.
	/// </summary>
	public void OnOutOfMovesRetry () {

		if (!AllowClick ())
			return;

		SoundManager.current.PlayClickSound ();

		int movesLeft = 0;

		if (GameManager.current.getLevel ().MaxMoves > 0) {
			movesLeft = GameBoardHeader.current.GetMovesLeft ();
		}

		ScoreManager.instance().OnMissionFailed (GameManager.current.getLevel().LevelNumber, 0, 0, movesLeft, 0, "moves");

		StartCoroutine (_Retry (HeaderRect, OutOfMovesRect));
	}

	public void OnOutOfMovesBuy () {
		if (!AllowClick ())
			return;

		StartCoroutine (_OnOutOfMovesBuy ());
	}

	/// <summary>
	/// Costs 100 coins. Without enough coins, the offer closes and the shop opens, and _OpenShop
	/// reopens the offer afterwards because the mode is still BuyOutOfMoves. Otherwise the coins
	/// are deducted, the board header slides back, and the move count is set to 1 through 5 on
	/// successive frames, ending at 5 moves, before Play resumes.
	/// </summary>
	IEnumerator _OnOutOfMovesBuy () {
		int cost = 100;
		if (ShopManager.current.GetCoins () < cost) {
			SoundManager.current.PlayClickSound ();
			yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, OutOfMovesRect));
			StartCoroutine (_OpenShop ());
		} else {
			SessionManager.current.ExtraMovesBought++;
			// The logged amount is cost / 100, so 100 coins log as 1.
			SocialManager.current.LogEvent (SocialManager.AppEventName.CoinSpend, (float)cost / 100f, "Extra Moves");
			ShopManager.current.DeductCoins (cost);
			SoundManager.current.PlayBuyBoosterSound ();
			yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, OutOfMovesRect));
            GrayWindow.SetActive(false);
			yield return StartCoroutine (WindowManager.current.SlideDown (GameboardHeaderRect));
			for(int index = 1; index <= 5; index++) {
				GameBoardHeader.current.SetMoves (index);
				yield return null;
			}

			HeaderBoard.current.RefreshCoins ();

			GameManager.current.GameMode = GameManager.GameModes.Play;
		}
	}

	/// <summary>
	/// Ignored while moves remain. Otherwise clicks are disabled until the ad coroutine finishes.
	/// </summary>
	public void OnOutOfMovesWatchAd () {
		if (!AllowClick ())
			return;

		if (GameBoardHeader.current.GetMovesLeft () > 0) {
			return;
		}

		SoundManager.current.PlayClickSound ();

		_allowClick = false;

		StartCoroutine (_OnOutOfMovesWatchAd ());
	}

	/// <summary>
	/// Grants 5 moves the same way as buying, but only if a video was loaded and the rotator
	/// reports it was watched. Another video is requested in every case, and clicks come back 0.5
	/// seconds later. If no video played, the out-of-moves window stays open.
	/// </summary>
	IEnumerator _OnOutOfMovesWatchAd () {

		if (Elreno.Adrotator.MyAdRotator.current != null && Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded()) {
			SoundManager.current.PlayClickSound ();
			yield return new WaitForSeconds(0.1f);

			yield return StartCoroutine (Elreno.Adrotator.MyAdRotator.current.ShowVideo ());
			
			if (Elreno.Adrotator.MyAdRotator.current.VideoAdWatched) {
				GameManager.current.ExtraMoveVideosWatched++;
				SessionManager.current.OnAdView (true);
				Elreno.Adrotator.MyAdRotator.current.OnInterstitialShown ();
				SocialManager.current.LogEvent (SocialManager.AppEventName.AdView, 1f, string.Empty);
				SoundManager.current.PlaySound (SoundManager.current.BuyItemSuccessSound);
				SessionManager.current.LevelBoosterUsed = true;
				current.GameMode = GameModes.Play;
				yield return StartCoroutine (WindowManager.current.SlideOut (HeaderRect, OutOfMovesRect));
				GrayWindow.SetActive (false);
				yield return StartCoroutine (WindowManager.current.SlideDown (GameboardHeaderRect));
				for (int index = 1; index <= 5; index++) {
					GameBoardHeader.current.SetMoves (index);
					yield return null;
				}
			}
		}

		if (Elreno.Adrotator.MyAdRotator.current != null) {
			Elreno.Adrotator.MyAdRotator.current.RequestVideo ();
		}

		yield return new WaitForSeconds (0.5f);

		_allowClick = true;
	}

	/// <summary>
	/// Starts the failure flow once. force runs it even when the mode is already MissionFailed, and
	/// the out-of-moves close path always passes true.
	/// </summary>
	public void OnMissionFailed (bool force, String reason) {
		if (GameMode != GameModes.MissionFailed || force) {
			GameMode = GameModes.MissionFailed;
			
			SoundManager.current.PlayBombWarningSound (false);

			StartCoroutine (_OnMissionFailed (reason));
		}
	}

	IEnumerator _OnMissionFailed (String reason) {
		yield return StartCoroutine (WindowManager.current.SlideUp (GameboardHeaderRect));
		HeaderTitle.text = "Level Failed!";
		// The reason bomb gets its own message, and every other reason gets the generic one.
		if (reason == "bomb") {
			MissionFailedText.text = "A bomb exploded!";
		} else {
			MissionFailedText.text = "Mission Failed!";
		}

		// Same interstitial rule as on completion: the rotator must exist, allow and have loaded
		// one, and more than 10 levels must be unlocked.
		if (Elreno.Adrotator.MyAdRotator.current != null && Elreno.Adrotator.MyAdRotator.current.CanShowInterstitials() && Elreno.Adrotator.MyAdRotator.current.IsInterstitialsLoaded() && ScoreManager.instance().GetLastUnlockedLevel() > 10) {
			Elreno.Adrotator.MyAdRotator.current.ShowInterstitials (false);
			yield return new WaitForSeconds (0.1f);
		}

		yield return StartCoroutine (WindowManager.current.SlideIn (HeaderRect, MissionFailedRect));

		yield return null;
	}

	/// <summary>
	/// Reports the failure to ScoreManager with the moves left (0 on levels without a move limit),
	/// then closes the gates and returns to the map.
	/// </summary>
	public void OnMissionFailedClose () {
		if (!AllowClick ())
			return;

		SoundManager.current.PlayClickSound ();

		int movesLeft = 0;

		if (GameManager.current.getLevel ().MaxMoves > 0) {
			movesLeft = GameBoardHeader.current.GetMovesLeft ();
		}

		ScoreManager.instance().OnMissionFailed (GameManager.current.getLevel().LevelNumber, 0, 0, movesLeft, 0, "failed");

		StartCoroutine (_GoBackToMenu(HeaderRect, MissionFailedRect, true));
	}

	/// <summary>
	/// Makes the same failure report as closing, then reloads the scene to replay the level.
	/// </summary>
	public void OnMissionFailedRetry () {
		if (!AllowClick ())
			return;

		SoundManager.current.PlayClickSound ();

		int movesLeft = 0;

		if (GameManager.current.getLevel ().MaxMoves > 0) {
			movesLeft = GameBoardHeader.current.GetMovesLeft ();
		}

		ScoreManager.instance().OnMissionFailed (GameManager.current.getLevel().LevelNumber, 0, 0, movesLeft, 0, "failed");

		StartCoroutine (_Retry (HeaderRect, MissionFailedRect));
	}

	/// <summary>
	/// Set in Awake, so the most recently awakened GameManager replaces any earlier one.
	/// </summary>
	public static GameManager current = null;
	
	/// <summary>
	/// Update runs the completion checks and the hint timer only in Play, and it freezes refill and
	/// checks in Paused and BuyOutOfMoves. Hint accepts swipes like Play but has neither. Init and
	/// Spawn cover level start and board building, and OutOfMoves is replaced by BuyOutOfMoves as
	/// soon as it is set.
	/// </summary>
	public enum GameModes {
		Init,
		Spawn,
		Hint,
		Play,
		Paused,
		BuyOutOfMoves,
		Inventory,
		TimeUp,
		OutOfMoves,
		MissionFailed,
		LevelCleared,
		GameOver
	}
}
