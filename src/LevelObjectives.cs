/*
 * Fills the objectives panel shown before a level starts and offers a watch-a-video boost from it.
 * OnEnable lights the earned stars, builds the objective list from the current level's settings
 * and shows the boost button only when a video is loaded and the level has no hint. A negative
 * LevelFactory.CurrentLevel marks a bonus level, which uses idol sprites for the first two star
 * slots and reads bonus stars instead. A watched boost video sets a free booster on GameManager
 * and then starts the level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Elreno.Adrotator;

public class LevelObjectives : MonoBehaviour
{
	public Text ObjectivesText;
	public RectTransform[] Stars = null;
	public GameObject IdolSparkles;

	public Image[] StarImagesOff;
	public Image[] StarImagesOn;
	public Sprite[] IdolSprites;

	public GameObject NeedBoostButton;

	private bool allowClick = true;
    public static bool NeedBoosterVideoWatched;
    public static bool AllowNeedBoosterWatch = false;

	void OnEnable()
	{
		// Only the first two slots get idol sprites; the third keeps its star images.
		if (LevelFactory.CurrentLevel < 0)
		{
			StarImagesOff[0].sprite = IdolSprites[0];
			StarImagesOff[1].sprite = IdolSprites[0];

			StarImagesOn[0].sprite = IdolSprites[1];
			StarImagesOn[1].sprite = IdolSprites[1];
		}
		int _levelNumber = GameManager.current.getLevel().LevelNumber;
		int _noOfStars = ScoreManager.instance().GetLevelStars(_levelNumber);
		if (LevelFactory.CurrentLevel < 0)
		{
			_noOfStars = ScoreManager.instance().GetBonusLevelStars(_levelNumber);
		}

		// Stars light cumulatively: 2 stars activates slots 0 and 1, and only 3 also moves the
		// sparkles onto slot 2.
		if (_noOfStars >= 1)
		{
			Stars[0].gameObject.SetActive(true);
		}
		if (_noOfStars >= 2)
		{
			Stars[1].gameObject.SetActive(true);
		}
		if (_noOfStars == 3)
		{
			Stars[2].gameObject.SetActive(true);
			IdolSparkles.transform.position = Stars[2].transform.position;
			IdolSparkles.SetActive(true);
		}

		string _objectives = string.Empty;
		Level _currentLevel = GameManager.current.getLevel();
		bool _objectivesAdded = false;
		// Each objective after the first is preceded by a newline, e.g. TargetScore 5000 with
		// BananaCount 1 gives "Score 5000 points\nCollect 1 Relic".
		if (_currentLevel.TargetScore > 0)
		{
			_objectives += "Score " + _currentLevel.TargetScore + " points";
			_objectivesAdded = true;
		}
		if (_currentLevel.BananaCount > 0)
		{
			if (_objectivesAdded)
			{
				_objectives += "\n";
			}
			if (_currentLevel.BananaCount == 1)
			{
				_objectives += "Collect " + _currentLevel.BananaCount + " Relic";
			}
			else
			{
				_objectives += "Collect " + _currentLevel.BananaCount + " Relics";
			}
			_objectivesAdded = true;
		}
		if (_currentLevel.MapContainsBlocks())
		{
			if (_objectivesAdded)
			{
				_objectives += "\n";
			}
			_objectives += "Clear all obstacles";
			_objectivesAdded = true;
		}
		// A puzzle type below zero adds nothing; any one at zero or above adds the line.
		if (_currentLevel.PuzzleType >= 0 || _currentLevel.PuzzleType2 >= 0 || _currentLevel.PuzzleType3 >= 0 || _currentLevel.PuzzleType4 >= 0)
		{
			if (_objectivesAdded)
			{
				_objectives += "\n";
			}
			_objectives += "Solve the puzzle";
			_objectivesAdded = true;
		}
		if (_currentLevel.MapContainsEnemies())
		{
			if (_objectivesAdded)
			{
				_objectives += "\n";
			}
			_objectives += "Defeat the enemies";
			_objectivesAdded = true;
		}

		ObjectivesText.text = _objectives;

		if (MyAdRotator.current != null)
		{
			if (MyAdRotator.current.IsVideoLoaded())
			{
				NeedBoostButton.SetActive(true);
			}
			else
			{
				NeedBoostButton.SetActive(false);
			}
		}
		else
		{
			NeedBoostButton.SetActive(false);
		}

		// Overrides the video check above, so hint levels never show the boost button.
		if (_currentLevel.ShowHint)
		{
			NeedBoostButton.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (WindowManager.current.IsMoving) {return;}
			GameManager.current.OnObjectivesBackClicked();
		}
	}

	public void OnNeedABoostClicked()
	{
		// Blocks a second tap while the coroutine runs; the flag is reset at its end whether or
		// not the video was watched.
		if (!allowClick) {return;}
		allowClick = false;
		StartCoroutine(_OnNeedBoosterClicked());
	}

	private IEnumerator _OnNeedBoosterClicked()
	{
		if (MyAdRotator.current != null && MyAdRotator.current.IsVideoLoaded())
		{
			SoundManager.current.PlayClickSound();
			yield return new WaitForSeconds(0.1f);

			yield return StartCoroutine(MyAdRotator.current.ShowVideo());

			// Only a completed video grants the booster and starts the level; otherwise the panel
			// stays open.
			if (MyAdRotator.current.VideoAdWatched)
			{
				GameManager.current.AddVideoFreeBooster = true;

				SessionManager.current.OnAdView(false);
				GameManager.current.OnObjectivesPlayClicked();

				MyAdRotator.current.OnInterstitialShown();
			}
		}
		// Asks for the next video in every outcome, so the button can appear on a later visit.
		if (MyAdRotator.current != null)
		{
			MyAdRotator.current.RequestVideo();
		}
		allowClick = true;
		yield return null;
	}

}
