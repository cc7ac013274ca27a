/*
 * Pauses the game while its menu is active by setting the mode to Paused and the time scale to
 * zero, and Resume restores both. Going back to the menu or retrying first resets the time scale,
 * may show an interstitial, closes the gates and then loads a scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Elreno.Adrotator;

public class PauseMenu : MonoBehaviour 
{
	private GameManager.GameModes OldGameMode;
	public RectTransform LeftGate;
	public RectTransform RightGate;
	private bool allowClick = true;
	
	void OnEnable()
	{
		// Keeps the mode from before the pause; re-enabling while already Paused does not
		// overwrite it, so Resume never restores Paused.
		if (GameManager.current.GameMode != GameManager.GameModes.Paused)
		{
			OldGameMode = GameManager.current.GameMode;
		}
		GameManager.current.GameMode = GameManager.GameModes.Paused;
		Time.timeScale = 0.0f;
		allowClick = true;
	}

	public void GoBackToMenu()
	{
		// Escape is ignored from here on, so Resume cannot hide the menu while the gates close.
		allowClick = false;
		// WaitForSeconds runs on scaled time, so the coroutine would stall at a time scale of
		// zero.
		Time.timeScale = 1.0f;
		SoundManager.current.PlayClickSound();
		StartCoroutine(_GoBackToMenu());
	}

	private IEnumerator _GoBackToMenu()
	{
		// An interstitial is shown only once the player has unlocked beyond level 10.
		if (MyAdRotator.current != null && MyAdRotator.current.CanShowInterstitials() && MyAdRotator.current.IsInterstitialsLoaded() && ScoreManager.instance().GetLastUnlockedLevel() > 10)
		{
			MyAdRotator.current.ShowInterstitials(false);
			yield return new WaitForSeconds(0.1f);
		}

		yield return StartCoroutine(WindowManager.current.CloseGates (LeftGate, RightGate));
		
		// Positive levels return to the level map and negative ones to the bonus scene; level 0
		// loads no scene.
		if (LevelFactory.CurrentLevel > 0)
		{
			SceneManager.LoadSceneAsync("Level Map");
		}
		else if (LevelFactory.CurrentLevel < 0)
		{
			SceneManager.LoadSceneAsync("Bonus Levels");
		}
		yield return null;
	}

	void Update()
	{
		if (!allowClick) {return;}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Resume();
		}
	}

	public void Resume()
	{
		Time.timeScale = 1.0f;
		SoundManager.current.PlayClickSound();
		GameManager.current.OnGamePause(false);
		GameManager.current.GameMode = OldGameMode;

		gameObject.SetActive(false);
	}
	
	public void Retry()
	{
		// Also stops Escape from resuming while the restart runs.
		allowClick = false;
		Time.timeScale = 1.0f;
		SoundManager.current.PlayClickSound();
		
		StartCoroutine(_Retry());
	}
	
	private IEnumerator _Retry()
	{
		if (MyAdRotator.current != null && MyAdRotator.current.CanShowInterstitials() && MyAdRotator.current.IsInterstitialsLoaded() && ScoreManager.instance().GetLastUnlockedLevel() > 10)
		{
			MyAdRotator.current.ShowInterstitials(false);
			yield return new WaitForSeconds(0.1f);
		}

		yield return StartCoroutine(WindowManager.current.CloseGates (LeftGate, RightGate));

		//Save progress
		int moves = 0;
		// The moves, seconds and score default to 0 without a header.
		if (GameBoardHeader.current != null)
		{
			moves = GameBoardHeader.current.GetMovesLeft();
		}
		int seconds = 0;
		if (GameBoardHeader.current != null)
		{
			seconds = GameBoardHeader.current.GetSecondsLeft();
		}
		// The score, moves and seconds come from the header when it exists; progress is saved
		// tagged as a restart before the active scene is reloaded.
		SocialManager.current.SaveLevelProgress( GameManager.current.getLevel().LevelNumber, 0, GameBoardHeader.current != null ? GameBoardHeader.current.GetScore() : 0,0, moves, seconds, false, "restart");

		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
		yield return null;
	}

	public void OpenShop()
	{
		SoundManager.current.PlayClickSound();
		GameManager.current.OpenShop();
	}
}
