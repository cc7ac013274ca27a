/*
 * Runs a prize wheel where each spin costs one watched video ad. Spin starts _WatchVideoAd, which
 * on a completed ad runs _Spin: the wheel winds back, speeds up, coasts, slows to a stop, snaps to
 * the centre of its segment and awards coins or a booster. Update turns the wheel by Speed each
 * frame, tunes the turning sound and, every 30 frames, refreshes the tip text and ad button.
 * IsSpinning and noAdtime keep spins from overlapping and hold off those refreshes while an ad
 * starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Elreno.Adrotator;

public class SpinningWheel : MonoBehaviour 
{
	public static SpinningWheel current;
	public RectTransform WheelRect;
	private float Speed;
	private bool IsSpinning;
	public RectTransform BackButtonRect;
	private Vector3 backButtonPosition;
	public Image SpinButton;
	public Sprite[] SpinButtonSprites;
	public RectTransform TipRect;
	private Vector2 TipsDefaultPosition;
	public Text TipText;
	public RectTransform PrizeRect;
	public Text PrizeCount;
	public GameObject[] Prizes;
	private Vector2 _prizeRectDefaultPosition;
	public GameObject ViewAdButton;
	public GameObject LoadingButton;
	
	private float noAdtime;

	public AudioSource turningSound;

	private bool _playAdLoadedSound;

	//Coins
	public GameObject PrizeCoinPrefab;
	public RectTransform _coinSpawnPoint;
	public RectTransform _coinDestination;
	
	// Use this for initialization
	void Start () 
	{
		// Registers the instance, clears running coroutines and records the default positions that
		// _Spin later puts back.
		current = this;
		StopAllCoroutines();
		WheelRect.transform.rotation = Quaternion.Euler(Vector3.zero);

		backButtonPosition = BackButtonRect.anchoredPosition;
		TipsDefaultPosition = TipRect.anchoredPosition;

		_prizeRectDefaultPosition = PrizeRect.anchoredPosition;

		SpinButton.sprite = SpinButtonSprites[1];
		LoadingButton.SetActive(true);
		ViewAdButton.SetActive(false);

		// SoundVolume is divided by 100 to fit AudioSource volume's 0 to 1 range, e.g. 50 gives
		// 0.5.
		turningSound.volume = SoundManager.current.SoundVolume/100.0f;
	}

	void OnEnable()
	{
		WheelRect.transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	// Update is called once per frame
	void Update () 
	{
		//Wheel
		WheelRect.Rotate(Vector3.back * Speed);

		// Pitch stays at 1 above speed 4 and drops linearly below it: speed 1 gives 1 - 3/15 =
		// 0.8.
		if (Speed > 0.0f)
		{
			if (Speed > 4.0f)
			{
				turningSound.pitch = 1.0f;
			}
			else
			{
				turningSound.pitch = 1.0f - (4.0f - Speed)/15.0f;
			}

			if (!turningSound.isPlaying)
			{
				turningSound.Play();
			}

		}
		else if (turningSound.isPlaying)
		{
			turningSound.Stop();
		}

		//Get another spin button
		if (noAdtime > 0.0f)
		{	
			// For two seconds after Spin, the tip and button refreshes below are skipped while
			// this counts down.
			noAdtime -= Time.deltaTime;
		}
		else if (Time.frameCount % 30 == 0)
		{
			//Timer text
			if (SessionManager.current.SpinTimer > 0)
			{
				// A SpinTimer of 125 seconds gives 2 minutes and 5 seconds, shown as "02:05" after
				// the zero padding below.
				int _minutes = Mathf.FloorToInt(SessionManager.current.SpinTimer/60.0f);
				int _seconds = Mathf.FloorToInt(SessionManager.current.SpinTimer % 60.0f);

				string _text = string.Empty;

				if (_minutes < 10)
				{
					_text += "0";
				}
				_text += _minutes + ":";

				if (_seconds < 10)
				{
					_text += "0";
				}
				_text += _seconds;

				TipText.text = "Get your free spins in:\n<size=50>" + _text + "</size>";
			}
			else
			{
				if (SessionManager.current.FreeReadySpins > 1)
				{
					TipText.text = "Watch 2 ads, get 2 spins!\n" + SessionManager.current.FreeReadySpins + " spins remaining!";
				}
				else
				{
					TipText.text = "Watch 2 ads, get 2 spins!\n" + SessionManager.current.FreeReadySpins + " spin remaining!";
				}
			}

			//Update ad button
			UpdateAdButton();
		}
	}

	/// <summary>
	/// The ad button is offered only when a video is loaded, no spin is running, free spins remain
	/// and the spin timer is zero.
	/// </summary>
	private void UpdateAdButton()
	{
		bool _isVideoReady = false;
		if (MyAdRotator.current != null && MyAdRotator.current.IsVideoLoaded())
		{
			_isVideoReady = true;
		}

		if (IsSpinning)
		{
			_isVideoReady = false;
		}
		if (SessionManager.current.FreeReadySpins == 0 || SessionManager.current.SpinTimer > 0 )
		{
			_isVideoReady = false;
		}
		
		if (_isVideoReady)
		{
			SpinButton.sprite = SpinButtonSprites[0];
			LoadingButton.SetActive(false);
			ViewAdButton.SetActive(true);
			
			if (_playAdLoadedSound)
			{
				_playAdLoadedSound = false;
				SoundManager.current.PlayJewelLandSound();
			}
		}
		else
		{
			SpinButton.sprite = SpinButtonSprites[1];
			
			// During a spin the view button stays shown and the sound flag is set, so the jewel
			// sound plays once when the button next becomes ready.
			if (IsSpinning)
			{
				ViewAdButton.SetActive(true);
				LoadingButton.SetActive(false);
				_playAdLoadedSound = true;
			}
			else
			{
				ViewAdButton.SetActive(false);
				LoadingButton.SetActive(true);
			}
		}
	}
	
	public void Spin()
	{
		// Ignores taps while a spin runs or during the two seconds after one is requested.
		if (IsSpinning || noAdtime > 0.0f) {return;}

		//Watch ad, then spin
		if (SessionManager.current.FreeReadySpins > 0 && MyAdRotator.current != null && MyAdRotator.current.IsVideoLoaded())
		{
			IsSpinning = true;
			// Reset to zero in _WatchVideoAd when the ad is not watched, so the button does not
			// stay blocked.
			noAdtime = 2.0f;

			ViewAdButton.SetActive(false);
			LoadingButton.SetActive(true);

			SpinButton.sprite = SpinButtonSprites[1];

			StartCoroutine(_WatchVideoAd());
		}
	}

	private IEnumerator _WatchVideoAd()
	{
		SoundManager.current.PlayClickSound();
			
		bool _didWatched = false;
		if (MyAdRotator.current != null && MyAdRotator.current.IsVideoLoaded())
		{	
			ViewAdButton.SetActive(true);
			LoadingButton.SetActive(false);
			SpinButton.sprite = SpinButtonSprites[1];

			yield return new WaitForSeconds(0.1f);
			
			yield return StartCoroutine(MyAdRotator.current.ShowVideo());
			
			if (MyAdRotator.current.VideoAdWatched)
			{
				_didWatched = true;

				// A spin is charged only after the ad is completed.
				SessionManager.current.FreeReadySpins -= 1;
				
				// Moves the back button far off screen until _Spin puts it back at its end.
				BackButtonRect.anchoredPosition = new Vector2(-5000.0f, -5000.0f);
				WindowManager.current.MoveDownRect(TipRect, -800.0f);

				//analytics
				SessionManager.current.OnAdView(false);
				SessionManager.current.OnSpin(true);
				SocialManager.current.LogEvent(SocialManager.AppEventName.AdView, 1.0f, string.Empty);
				
				yield return StartCoroutine(_Spin());
			}
		}
		// Without a completed ad the spin flags are cleared at once; after a spin, _Spin clears
		// IsSpinning itself.
		if (!_didWatched)
		{
			IsSpinning = false;
			noAdtime = 0.0f;
			UpdateAdButton();
		}
		if (MyAdRotator.current != null)
		{
			MyAdRotator.current.RequestVideo();
		}
		
		yield return null;
	}
	
	private IEnumerator _Spin()
	{
		// Waits until WindowManager's moves, such as the tip sliding down, have finished.
		while (WindowManager.current.IsMoving)
		{
			yield return null;
		}
		SpinButton.sprite = SpinButtonSprites[1];

		// A small negative speed turns the wheel backwards for half a second before it
		// accelerates.
		Speed = -0.4f;
		yield return new WaitForSeconds(0.5f);
		
		// Accelerates by 10 per second within the clamp of -1 to 20; from -0.4 it passes 10 after
		// about 1.04 seconds.
		while (Speed < 10.0f)
		{
			Speed = Mathf.Clamp(Speed + Time.deltaTime * 10.0f, -1.0f, 20.0f);
			yield return null;
		}

		yield return new WaitForSeconds(Random.Range(0.1f, 0.8f));
		// After a random 0.1 to 0.8 second hold it slows by 2 per second, so from about 10 it
		// stops after roughly 5 seconds.
		while (Speed > 0.0f)
		{
			Speed = Mathf.Clamp(Speed - Time.deltaTime * 2.0f, 0.0f, 20.0f);
			yield return null;
		}

		//Determine prize
		Quaternion start = WheelRect.transform.rotation;
		Quaternion end = start;

		// The final z angle picks the segment, and each segment snaps to its centre angle, e.g.
		// 100 degrees lies in 94 to 137 and snaps to 116 for 5 coins.
		float degree = start.eulerAngles.z;
		if (degree < 0)
		{
			degree += 360.0f;
		}

		int _prizeNumber = -1; //0 = yarrow, 1 = bobby, 2 = cherry, 3 = coins
		int _prizeCount = 0;
		
		//Coins 1 - 0deg
		if (degree >= 350.0f || degree < 10.0f)
		{
			// This segment wraps across 360 and snaps to 0.
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 0.0f));
			int prize = 0;
			// Integer Random.Range excludes the maximum, so 0 to 3 come out: 1, 2 and 3 give one
			// booster of types 0, 1 and 2, and 0 gives 100 coins.
			prize = Random.Range(0, 4);
			
			if (prize == 1)
			{
				_prizeNumber = 0;
				_prizeCount = 1;
			}
			else if (prize == 2)
			{
				_prizeNumber = 1;
				_prizeCount = 1;
			}
			else if (prize == 3)
			{
				_prizeNumber = 2;
				_prizeCount = 1;
			}
			else
			{
				_prizeNumber = 3;
				_prizeCount = 100;
			}
			
		}
		//Coins 3 - 31deg
		else if (degree >= 10.0f && degree <51.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 31.0f));
			_prizeNumber = 3;
			_prizeCount = 5;
		}
		//Coins 4 - 74deg
		else if (degree >= 51.0f && degree <94.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 74.0f));
			_prizeNumber = 3;
			_prizeCount = 10;
		}
		//Coins 3 - 116deg
		else if (degree >= 94.0f && degree <137.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 116.0f));
			_prizeNumber = 3;
			_prizeCount = 5;
		}
		//Coins 5 - 158deg
		else if (degree >= 137.0f && degree <180.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 158.0f));
			_prizeNumber = 3;
			_prizeCount = 25;
		}
		//Coins 3 - 202deg
		else if (degree >= 180.0f && degree <223.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 202.0f));
			_prizeNumber = 3;
			_prizeCount = 5;
		}
		//Coins 4 - 244deg
		else if (degree >= 223.0f && degree <265.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 244.0f));
			_prizeNumber = 3;
			_prizeCount = 10;
		}
		//Coins 3 - 286deg
		else if (degree >= 265.0f && degree <307.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 286.0f));
			_prizeNumber = 3;
			_prizeCount = 5;
		}
		//Coins 6 - 329deg
		else if (degree >= 307.0f && degree <350.0f)
		{
			end = Quaternion.Euler(new Vector3(start.eulerAngles.x, start.eulerAngles.y, 329.0f));
			_prizeNumber = 3;
			_prizeCount = 15;
		}

		SoundManager.current.PlayBuyCoinSound();
		// Eases the wheel from its stop angle toward the segment centre over 60 frames.
		for (int i = 0; i < 60; i ++)
		{
			WheelRect.transform.rotation = Quaternion.Lerp(start, end, i/60.0f);
			yield return null;
		}

		//Show final prize
		if (_prizeNumber >= 0)
		{
			PrizeCount.text = "<size=40>x</size>" + _prizeCount;
			// Shows only the prize object whose index matches the prize number.
			for (int i = 0; i < Prizes.Length; i++)
			{
				if (i == _prizeNumber)
				{
					Prizes[i].SetActive(true);
				}
				else
				{
					Prizes[i].SetActive(false);
				}
			}
		}
		
		SoundManager.current.PlayBoardMoveSound();
		PrizeRect.anchoredPosition = _prizeRectDefaultPosition;
		WindowManager.current.MoveLeftRect(PrizeRect, 0.0f);
		
		while (WindowManager.current.IsMoving)
		{
			yield return null;
		}

		//Show prize for a while
		if (_prizeNumber == 3)
		{
			SoundManager.current.PlayScoreCountingSound(true);
			// Each coin unit spawns a flying coin 0.1 seconds plus a frame apart, and each adds
			// one coin on arrival, so 100 coins take over ten seconds.
			for (int i = 0; i < _prizeCount; i ++)
			{
				//Spawn coin
				GameObject _coin = Instantiate(PrizeCoinPrefab);
				_coin.transform.SetParent(transform);
				RectTransform _rect = _coin.GetComponent<RectTransform>();
				_rect.anchoredPosition = _coinSpawnPoint.anchoredPosition;
				
				StartCoroutine(MoveCoin(_rect));
				
				yield return new WaitForSeconds(0.1f);
				
				yield return null;
			}
			SoundManager.current.PlayScoreCountingSound(false);
		}
		else if (_prizeNumber >= 0 && _prizeNumber <= 2 && _prizeCount < 3)
		{
			// Booster prizes always have a count of 1 here, so they pass the under-3 check.
			ScoreManager.instance().AddBooster(_prizeNumber, _prizeCount);
		}
		yield return new WaitForSeconds(1.0f);
		
		SoundManager.current.PlayBoardMoveSound();
		WindowManager.current.MoveLeftRect(PrizeRect, -1000.0f);
		
		while (WindowManager.current.IsMoving)
		{
			yield return null;
		}
		
		SoundManager.current.PlayBoardMoveSound();
		WindowManager.current.MoveUpRect(TipRect, TipsDefaultPosition.y);
		
		while (WindowManager.current.IsMoving)
		{
			yield return null;
		}
		
		// IsSpinning is cleared only after the prize and tip have slid back, so the ad button
		// stays off until then.
		IsSpinning = false;
		BackButtonRect.anchoredPosition = backButtonPosition;
		UpdateAdButton();
		
		yield return null;
	}
	
	private IEnumerator MoveCoin(RectTransform _coinRect)
	{
		Vector3 _start = _coinRect.position;
		int i = 0;
		// Runs 21 frames, i from 0 to 20, so the last step lands exactly on the destination.
		while (i <= 20)
		{
			_coinRect.position = Vector3.Lerp(_start, _coinDestination.position, i/20.0f);
			yield return null;
			
			i ++;
		}
		
		ShopManager.current.AddCoins(1);
		HeaderBoard.current.RefreshCoins();
		
		Destroy(_coinRect.gameObject);
		yield return null;
	}
}
