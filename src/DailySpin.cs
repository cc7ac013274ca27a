/*
 * Runs a prize wheel: a tap starts a free or paid spin, a second tap stops it, and the resting
 * angle picks a coin or booster prize that is credited and shown on a digit board. Coroutines move
 * nothing themselves. They set flags (clampSpinButton, dropSpinBoard, isSpinning, stoppingSpin)
 * and Speed, which Update turns into per-frame motion, and then poll those values to learn when a
 * move has ended. allowClick gates all input: it is cleared when an action starts and set again
 * when the board finishes dropping or the shop closes.
 */
using System.Collections;
using UnityEngine;

public class DailySpin : MonoBehaviour {
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable; being static, it reflects whichever instance was
	/// enabled or disabled last.
	/// </summary>
	public static bool IsDailySpinActive = false;
	
	public GameObject Wheel;
	public GameObject Flipper;
	public GameObject CloseButton;
	
	public GameObject PrizeBoard;
	public SpriteRenderer[] PrizeDigits;
	public Sprite[] AllDigits;
	public GameObject[] PrizeIcons;
	public AudioClip[] LaughSounds;

	private DroppingWindow window;

	private bool clampSpinButton;
	public GameObject SpinBoardPivot;
	/// <summary>
	/// Vertical speed of SpinBoardPivot, shared by the raise and drop phases in Update; each
	/// coroutine sets a starting value before raising a flag.
	/// </summary>
	private Vector3 SpinButtonVelocity;
	private bool isSpinning;
	private bool dropSpinBoard;
	
	/// <summary>
	/// Wheel turn rate in degrees per second, applied in Update; SpinWheel resets it to 250 and the
	/// stop phase decays it to 0.
	/// </summary>
	public float Speed = 200f;
	private bool stoppingSpin;
	/// <summary>
	/// Index 0 is tapped to start a free spin, 1 to stop and 2 to buy a spin; the shown code keeps
	/// one of them active at a time.
	/// </summary>
	public GameObject[] SpinButtons;
	public GameObject[] Prizes;
	public GameObject[] WinEffect;

	private AudioSource scoreSound;

	private float maxVelocity = 15f;
	private Vector3 gravity = new Vector3(0f, -9.8f, 0f);

	private bool allowClick = true;

	
	// Use this for initialization
	void Awake () {
		window = GetComponent<DroppingWindow>();

		scoreSound = GetComponent<AudioSource>();
		// The volume setting is divided by 100, treating it as a percentage for AudioSource's 0–1
		// volume.
		scoreSound.volume = SoundManager.current.SoundVolume / 100f;

		for (int i = 0; i < WinEffect.Length; i++) {
			WinEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";
			WinEffect[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 16;
		}

	}
	private void OnEnable(){
		IsDailySpinActive = true;
	}
	private void OnDisable(){
		IsDailySpinActive = false;
	}
	/// <summary>
	/// Offers the paid spin by default and swaps in the free-spin button when a free spin is ready,
	/// then drops the window in.
	/// </summary>
	public void DropBoard(){
		SpinButtons[0].SetActive (false);
		SpinButtons[1].SetActive (false);
		SpinButtons[2].SetActive (true);
		if (SessionManager.current.IsFreeSpinReady ()) {
			SpinButtons[0].SetActive (true);
			SpinButtons[2].SetActive (false);
		}
		window.DropBoard ();
	}
	/// <summary>
	/// The button swap waits for Update to clear clampSpinButton, so the stop button appears only
	/// once the board is raised. allowClick stays false until the later drop reaches its floor, so
	/// a stop tap cannot land before then.
	/// </summary>
	IEnumerator SpinWheel(){
		Speed = 250f;
		stoppingSpin = false;
		isSpinning = true;
		SoundManager.current.PlayClickSound ();
		SoundManager.current.PlayBoardMoveUpSound ();

		// Update adds 19.6 units/s² upward, so this small downward start makes the board dip for
		// about 0.1 s before it rises to y = -8.
		SpinButtonVelocity = new Vector3(0f, -2f, 0f);
		clampSpinButton = true;
		Flipper.transform.rotation = Quaternion.Euler(0f, 0f, -40f);
		while (clampSpinButton) {
			yield return null;
		}
		SpinButtons[0].SetActive (false);
		SpinButtons[1].SetActive (true);
		SpinButtons[2].SetActive (false);

		yield return new WaitForSeconds(1f);
		// The drop phase subtracts velocity from position, so a positive value moves the board
		// down, speeding up from 5 toward the cap of 15 until y ≤ -12.
		SpinButtonVelocity = new Vector3(0f, 5f, 0f);
		SoundManager.current.PlayBoardDropSound ();
		dropSpinBoard = true;

		yield return null;
	}

	/// <summary>
	/// Waits a random 0.1–0.5 s before slowing the wheel, then settles its angle, picks and credits
	/// the prize, and drops the board with the paid-spin and close buttons shown. isSpinning stays
	/// true, so the wheel halts only because Update holds Speed at 0.
	/// </summary>
	IEnumerator StopSpin(){
		clampSpinButton = true;
		SoundManager.current.PlayClickSound ();
		SoundManager.current.PlayBoardMoveUpSound ();

		yield return new WaitForSeconds (Random.Range (0.1f, 0.5f));
		stoppingSpin = true;
		while (Speed > 0f) {
			yield return null;
		}

		yield return new WaitForSeconds (1f);

		// The wheel has ten 36-degree sectors. This nudges the resting angle toward a remainder of
		// 26 within its sector, so the wheel stops at the same offset in every sector.
		float alignDegree = Wheel.transform.rotation.eulerAngles.z % 36f;
		// E.g. a rest at z = 100 gives 28, above 26, so the wheel turns back at 5°/s for about 0.4
		// s; a rest at 80 gives 8, so it turns forward to 98.
		if (alignDegree > 26f) {
			while (Wheel.transform.rotation.eulerAngles.z % 36f > 26f) {
				Wheel.transform.Rotate (new Vector3 (0f, 0f, -5f * Time.deltaTime));
				yield return null;
			}
		} else {
			while (Wheel.transform.rotation.eulerAngles.z % 36f < 26f) {
				Wheel.transform.Rotate (new Vector3 (0f, 0f, 5f * Time.deltaTime));
				yield return null;
			}
		}


		SoundManager.current.PlayItemRevealSound (2);
		yield return new WaitForSeconds(0.7f);

		float sector = Wheel.transform.rotation.eulerAngles.z / 36f;
		// First guess from the angle, e.g. z = 170 gives 170/36 = 4.7, rounded to 5, so index 4.
		int prizeIndex = Mathf.RoundToInt (sector)-1;

		// Overrides the guess with the last prize whose world rotation is within 10° of 0
		// (eulerAngles run 0–360, hence the > 350 test); if none qualifies, the guess stands.
		for (int i = 0; i < Prizes.Length; i++) {
			if ((Mathf.Abs (Prizes [i].transform.rotation.eulerAngles.z) < 10f) || (Mathf.Abs (Prizes [i].transform.rotation.eulerAngles.z) > 350f)) {
				prizeIndex = i;
			}
		}

		WinEffect [0].transform.position = Prizes [prizeIndex].transform.position;
		WinEffect [0].SetActive (true);

		yield return new WaitForSeconds(0.5f);
		PrizeBoard.SetActive (true);
		for (int i = 0; i < PrizeIcons.Length; i++) {
			PrizeIcons [i].SetActive (false);
		}
		int coinAddition = 0;
		int boosterIndex = -1;
		// Even indices grant coins, all shown with PrizeIcons[0]; odd indices grant one booster
		// with its own icon, e.g. index 5 shows PrizeIcons[4] and adds booster 3.
		switch (prizeIndex) {
		case 0: 
			PrizeIcons [0].SetActive (true);
			coinAddition = 10;
			break;
		case 1:
			PrizeIcons [1].SetActive (true);
			boosterIndex = 0;
			break;
		case 2:
			PrizeIcons [0].SetActive (true);
			coinAddition = 200;
			break;
		case 3:
			PrizeIcons [2].SetActive (true);
			boosterIndex = 1;
			break;
		case 4:
			PrizeIcons [0].SetActive (true);
			coinAddition = 25;
			break;
		case 5:
			PrizeIcons [4].SetActive (true);
			boosterIndex = 3;
			break;
		case 6:
			PrizeIcons [0].SetActive (true);
			coinAddition = 5;
			break;
		case 7:
			PrizeIcons [5].SetActive (true);
			boosterIndex = 4;
			break;
		case 8:
			PrizeIcons [0].SetActive (true);
			coinAddition = 15;
			break;
		case 9:
			PrizeIcons [3].SetActive (true);
			boosterIndex = 2;
			break;
		}

		// Counts up one coin per frame for display only, so a 25-coin prize takes 25 frames; the
		// real credit, lifetime total and save happen after the count ends.
		if (coinAddition > 0) {
			ShowDigit (ShopManager.current.GetCoins ());
			yield return new WaitForSeconds(0.5f);
			scoreSound.Play ();
			int currentCoins = ShopManager.current.GetCoins ();
			for (int i = 0; i < coinAddition; i++) {
				currentCoins += 1;
				ShowDigit (currentCoins);
				LevelMapUIManager.current.ShowCoinsCount (currentCoins);
				yield return null;
			}
			SessionManager.current.LifeTimeSpinWins +=coinAddition;
			ShopManager.current.AddCoins (coinAddition);
			SessionManager.current.SaveData ();

		} else if (boosterIndex >=0){
			ShowDigit (ScoreManager.instance().GetBoosterCount(boosterIndex));
			yield return new WaitForSeconds(0.5f);
			scoreSound.Play ();
			ScoreManager.instance().AddBooster(boosterIndex,1);
			ShowDigit (ScoreManager.instance().GetBoosterCount(boosterIndex));
			yield return new WaitForSeconds(0.1f);

		}
		scoreSound.Stop ();
		SoundManager.current.PlaySound (LaughSounds [Random.Range (0, LaughSounds.Length)]);
		yield return new WaitForSeconds(1.5f);

		PrizeBoard.SetActive (false);

		// Update reopens input when this drop ends and then swaps in the free button if a free
		// spin is ready.
		SpinButtons[0].SetActive (false);
		SpinButtons[1].SetActive (false);
		SpinButtons[2].SetActive (true);
		SpinButtonVelocity = new Vector3(0f, 5f, 0f);
		SoundManager.current.PlayBoardDropSound ();
		dropSpinBoard = true;
		CloseButton.SetActive (true);


		yield return null;
	}

	/// <summary>
	/// Shows a number on up to six digit sprites, PrizeDigits[0] holding the most significant digit
	/// and unused slots hidden; AllDigits must be indexed by digit value 0–9. E.g. 205 takes the
	/// &lt; 1000 branch: slot 0 gets 2, slot 1 gets 0, slot 2 gets 5.
	/// </summary>
	void ShowDigit(int number){
		// Negative values show as 0 and values above 999999 as 999999.
		number = Mathf.Clamp (number, 0, 999999); 

		if (number < 10) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 1)];
		} else if (number < 100) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 1)];

		} else if (number < 1000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 1)];
		} else if (number < 10000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 1)];
		} else if (number < 100000) {
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = false;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 5)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [4].sprite = AllDigits [GetDigit (number, 1)];
		} else {
			if (number > 999999) {
				number = 999999; 
			}
			PrizeDigits [0].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [1].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [2].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [3].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [4].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [5].GetComponent<Renderer> ().enabled = true;
			PrizeDigits [0].sprite = AllDigits [GetDigit (number, 6)];
			PrizeDigits [1].sprite = AllDigits [GetDigit (number, 5)];
			PrizeDigits [2].sprite = AllDigits [GetDigit (number, 4)];
			PrizeDigits [3].sprite = AllDigits [GetDigit (number, 3)];
			PrizeDigits [4].sprite = AllDigits [GetDigit (number, 2)];
			PrizeDigits [5].sprite = AllDigits [GetDigit (number, 1)];
		}
	}
	/// <summary>
	/// Counts positions from 1 at the ones place: 4821 with digit 3 gives 4821 / 100 = 48, then 48
	/// % 10 = 8.
	/// </summary>
	int GetDigit(int number, int digit){
		return number / (int)Mathf.Pow(10, digit-1) % 10;
	}
	// Update is called once per frame

	void Update(){
		// Runs only while input is open and the paid button shows, so buttons do not change during
		// a spin or drop.
		if (SessionManager.current.IsFreeSpinReady () && allowClick && SpinButtons[2].activeInHierarchy) {
			SpinButtons[0].SetActive (true);
			SpinButtons[2].SetActive (false);
		}
			
		// Raise phase ends when local y reaches -8; clearing the flag releases the waiting
		// coroutine.
		if (clampSpinButton) {
			SpinButtonVelocity -= gravity * Time.deltaTime * 2f;
			SpinButtonVelocity = Vector3.ClampMagnitude (SpinButtonVelocity, maxVelocity);
			if (SpinBoardPivot.transform.localPosition.y < -8f) {
				SpinBoardPivot.transform.localPosition += SpinButtonVelocity * Time.deltaTime;
			} else {
				clampSpinButton = false;
			}
		}
		if (dropSpinBoard) {
			SpinButtonVelocity -= gravity * Time.deltaTime * 2f;
			SpinButtonVelocity = Vector3.ClampMagnitude (SpinButtonVelocity, maxVelocity);
			if (SpinBoardPivot.transform.localPosition.y > -12f) {
				SpinBoardPivot.transform.localPosition -= SpinButtonVelocity * Time.deltaTime;
			} else {
				dropSpinBoard = false;
				allowClick = true;
			}
		}
		if (isSpinning) {
			Wheel.transform.Rotate (new Vector3 (0f, 0f, Time.deltaTime * Speed));
		}

		// At Speed 250 and 60 fps one frame removes (62.5 + 15) / 60 ≈ 1.3; the fixed 15/s term
		// makes Speed reach 0, where the clamp holds it.
		if (stoppingSpin && Speed > 0f) {
			Speed -= Time.deltaTime * (Speed / 4f) + Time.deltaTime * 15f;
			Speed = Mathf.Clamp (Speed, 0f, 1000f);
		}


		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (allowClick && CloseButton.activeInHierarchy)
			{
				allowClick = false;
				StartCoroutine (CloseDailySpin());
			}
		}

		// Clicks and single-touch starts both become a world point; if both occur in one frame,
		// the touch position wins.
		bool buttonpressed = false;
		Vector3 v = new Vector3(0.0f,0.0f,0.0f);
		if(Input.GetMouseButtonDown(0))
		{
			v = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			buttonpressed = true;
		}

		if(Input.touchCount == 1)
		{
			if(Input.touches[0].phase == TouchPhase.Began)
			{
				v = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
				buttonpressed = true;
			}
		}

		if (buttonpressed)
		{
			// Buttons are matched by collider name, so the scene objects must be named SpinButton
			// and CloseSpin.
			Collider2D collidedObject = Physics2D.OverlapPoint(new Vector2(v.x,v.y));

			if(collidedObject != null)
			{
				if(collidedObject.gameObject.name == "SpinButton" && allowClick)
				{
					// One SpinButton collider serves all three actions; which SpinButtons entry is
					// active decides between free spin, stop and paid spin.
					if (SpinButtons[0].activeInHierarchy){
						CloseButton.SetActive (false);
						allowClick = false;
						collidedObject.gameObject.GetComponent<Button> ().ShowClickEffect ();
						SessionManager.current.OnSpin (true);
						StartCoroutine (SpinWheel ());
					} else if (SpinButtons[1].activeInHierarchy){
						CloseButton.SetActive (false);
						allowClick = false;
						collidedObject.gameObject.GetComponent<Button> ().ShowClickEffect ();
						StartCoroutine (StopSpin ());
					}else if (SpinButtons[2].activeInHierarchy){
						allowClick = false;
						collidedObject.gameObject.GetComponent<Button> ().ShowClickEffect ();
						CloseButton.SetActive (false);
						StartCoroutine (BuySpin());
					}
				}
				if(collidedObject.gameObject.name == "CloseSpin" && allowClick){
					allowClick = false;
					collidedObject.gameObject.GetComponent<Button> ().ShowClickEffect ();
					StartCoroutine (CloseDailySpin());
				}

			}
		}
	}

	/// <summary>
	/// A paid spin costs 50 coins. When short, the window is parked far off-screen and the Shop
	/// prefab is opened; the loop ends once that object is destroyed, since a destroyed Unity
	/// object tests false. With enough coins it deducts and spins, and allowClick stays false
	/// through the spin.
	/// </summary>
	IEnumerator BuySpin(){
		if (ShopManager.current.GetCoins () < 50) {
			LevelMapUIManager.current.CoinsCounter.SetActive (false);
			Vector2 defPos = (Vector2)transform.position;
			transform.position =  new Vector2 (1000000, 1);

			GameObject ShopPrefab = (GameObject) Resources.Load ("Shop");
			GameObject shopInstanceObject = (GameObject)Instantiate (ShopPrefab);
			shopInstanceObject.GetComponent<DroppingWindow> ().HideYPositionMargin = 20f;
			shopInstanceObject.GetComponent<DroppingWindow> ().CalculateHideMargin ();
			// Gravity, scale and start height follow the camera's orthographic size; a local y of
			// twice that size starts the shop above the visible top edge.
			shopInstanceObject.GetComponent<DroppingWindow> ().gravity = new Vector3 (0f,-Camera.main.orthographicSize*3, 0f);
			shopInstanceObject.transform.parent = Camera.main.transform;
			shopInstanceObject.transform.localScale = new Vector3 (0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1);
			shopInstanceObject.transform.localPosition = new Vector3 (0f, Camera.main.orthographicSize*2f, 12);
			while(shopInstanceObject){
				yield return null;
			}
			transform.position = (Vector3)defPos;
			LevelMapUIManager.current.ShowCoinsCount (ShopManager.current.GetCoins ());
			LevelMapUIManager.current.CoinsCounter.SetActive (true);
			allowClick = true;
			CloseButton.SetActive (true);
		} else {
			SessionManager.current.OnSpin (false);
			ShopManager.current.DeductCoins (50);
			LevelMapUIManager.current.ShowCoinsCount (ShopManager.current.GetCoins ());
			CloseButton.SetActive (false);
			StartCoroutine (SpinWheel ());
		}
		yield return null;
	}
	
	/// <summary>
	/// Destroying the object also clears IsDailySpinActive through OnDisable.
	/// </summary>
	IEnumerator CloseDailySpin(){
		SoundManager.current.PlayClickSound();
		window.MoveUp ();
		while (window.isMovingUp) {
			yield return null;
		}
		Destroy (this.gameObject);
	}
}
