/*
 * Shows the regular levels of the current chapter as pages of 16 buttons and handles paging, going
 * back and starting a level. Awake caches each button's child widgets. Start opens on the page
 * that holds the last unlocked level, or on a saved page, and UpdateLevelNumbers redraws every
 * button with level numbers counted across all chapters. Swipes and page buttons run _ChangePage,
 * which redraws while the buttons are off screen; _disableClicks and WindowManager.IsMoving block
 * input during any slide or scene change. A chosen level is written to LevelFactory.CurrentLevel
 * and its page kept in LastPage.
 */
using System.Collections;
using System.Collections.Generic;
using Elreno;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour
{
	#region Singleton
	public static LevelSelection current;
	#endregion
	#region Static Data
	/// <summary>
	/// Static, so the saved page outlives the trip to GameLevel and back; -1 means none saved.
	/// </summary>
	static int LastPage = -1;
	#endregion
	#region UI Game Objects
	public RectTransform HeaderRect;
	public Text LevelCounterText;
	public RectTransform LevelMapRect;
	public RectTransform LevelsRect;
	/// <summary>
	/// Game object for the individual level.
	/// </summary>
	public RectTransform[] Levels;
	/// <summary>
	/// Level Numbers.
	/// </summary>
	private Text[] LevelNumbers;
	/// <summary>
	/// Game object for the 1st star in the level.
	/// </summary>
	private Image[] LevelStars1;
	/// <summary>
	/// Game object for the 2nd star in the level.
	/// </summary>
	private Image[] LevelStars2;
	/// <summary>
	/// Game object for the 3rd star in the level.
	/// </summary>
	private Image[] LevelStars3;
	private Image[] LevelsSprites;
	private GameObject[] LevelLocks;
	public Image NextPageButton;
	public Image PreviousPageButton;
	public Sprite CurrentPageIcon;
	public Sprite OtherPageIcon;
	/// <summary>
	/// Index 0 goes on the first two stars before scoring and index 1 on each one earned; the third
	/// star uses IdolSprites instead.
	/// </summary>
	public Sprite[] StarSprites;
	public Sprite[] IdolSprites;
	/// <summary>
	/// Index 1 is the background for unlocked buttons and index 0 for locked ones.
	/// </summary>
	public Sprite[] LevelSprite;
	public Image[] PageNavigations;
	public GameObject HeaderNavigation;
	public GameObject BackButton;
	#endregion
	#region Others
	private bool _disableClicks = false;
	private int CurrentPage = 1;
	/// <summary>
	/// Replaced in Awake from the chapter size; NextPage stops at it.
	/// </summary>
	private int MaxPages = 5;
	private int LevelsPerPage = 16;
	/// <summary>
	/// Shown when the current page runs past the last existing level.
	/// </summary>
	public GameObject ComingSoon;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		current = this;
		LevelNumbers = new Text[Levels.Length];
		LevelLocks = new GameObject[Levels.Length];
		LevelStars1 = new Image[Levels.Length];
		LevelStars2 = new Image[Levels.Length];
		LevelStars3 = new Image[Levels.Length];
		LevelsSprites = new Image[Levels.Length];
		for (int i = 0; i < Levels.Length; i++)
		{
			// Each button needs children named Text, Lock, Star 1, Star 2 and Star 3 plus its own
			// Image; unlike the bonus map there is no countdown.
			LevelNumbers[i] = Levels[i].transform.Find("Text").GetComponent<Text>();
			LevelLocks[i] = Levels[i].transform.Find("Lock").gameObject;
			LevelStars1[i] = Levels[i].transform.Find("Star 1").GetComponent<Image>();
			LevelStars2[i] = Levels[i].transform.Find("Star 2").GetComponent<Image>();
			LevelStars3[i] = Levels[i].transform.Find("Star 3").GetComponent<Image>();
			LevelsSprites[i] = Levels[i].GetComponent<Image>();
			LevelLocks[i].SetActive(false);
		}
		// With 80 levels per chapter this gives 80 / 16 = 5 pages.
		MaxPages = Mathf.CeilToInt(LevelFactory.LevelsPerChapter / LevelsPerPage);
	}

	IEnumerator Start()
	{
		ControlKit.current.OnSwipe += OnSwipe;
		// The 0-based last unlocked level is reduced to its position inside a chapter, which
		// selects the page that holds it.
		int _lastLevel = ScoreManager.instance().GetLastUnlockedLevel() - 1;
		CurrentPage = Mathf.CeilToInt((_lastLevel % LevelFactory.LevelsPerChapter) / LevelsPerPage) + 1;
		// Chapters are counted from 0, so when progress has already passed the end of the shown
		// chapter, the screen opens on that chapter's last page.
		if (_lastLevel >= (LevelFactory.CurrentChapter + 1) * LevelFactory.LevelsPerChapter)
		{
			CurrentPage = MaxPages;
		}
		// A page saved by OnLevelSelect wins, but only while UnlockLevelEffect is -1.
		if (LevelFactory.UnlockLevelEffect == -1 && LastPage >= 0)
		{
			CurrentPage = LastPage;
		}
		UpdateLevelNumbers();
		_disableClicks = true;
		// Input stays blocked until the slide-in ends and the back button appears.
		yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, LevelMapRect));
		BackButton.SetActive(true);
		_disableClicks = false;
	}

    private void OnSwipe(Actions _action)
    {
        if (AllowClick() == false)
        {
            return;
        }

        if (_action == Elreno.Actions.Left)
        {
            NextPage();
        }

        if (_action == Elreno.Actions.Right)
        {
            PreviousPage();
        }
		// Escape goes back only while the back button is showing; it is hidden once back or a
		// level has been chosen.
		if(_action == Actions.Escape && AllowClick() == true && BackButton.activeInHierarchy == true)
		{
			OnBackButtonPressed();
		}
	}
	#endregion
	#region Methods
	bool AllowClick()
	{
		if (WindowManager.current.IsMoving == true)
		{
			return false;
		}
		if (_disableClicks == true)
		{
			return false;
		}
		return true;
	}

	public void NextPage()
	{
		if (AllowClick() == false)
		{
			return;
		}
		// CurrentPage changes before the slide, so the redraw inside _ChangePage shows the new
		// page.
		if (CurrentPage >= MaxPages)
		{
			return;
		}
		SoundManager.current.PlayClickSound();
		_disableClicks = true;
		CurrentPage++;
		StartCoroutine(_ChangePage(1));
	}

	public void PreviousPage()
	{
		if (AllowClick() == false)
		{
			return;
		}
		if (CurrentPage <= 1)
		{
			return;
		}
		SoundManager.current.PlayClickSound();
		_disableClicks = true;
		CurrentPage--;
		StartCoroutine(_ChangePage(-1));
	}

	/// <summary>
	/// Accelerates the strip out to ±2000 (60 units per frame, plus 100 per second), redraws the
	/// buttons off screen, jumps to the opposite side and falls back to 0 with two -10 bounces
	/// before input returns.
	/// </summary>
	private IEnumerator _ChangePage(int direction)
    {
        SoundManager.current.PlayBoardMoveSound();
        float gravity = 100;
		float velocity = 60;
		float bounce = 2;
		float lastTime = Time.time;
		Vector2 _pos;

		if (direction == 1)
		{
			while (LevelsRect.anchoredPosition.x > -2000)
			{
				velocity += gravity * (Time.time - lastTime);
				lastTime = Time.time;
				_pos = LevelsRect.anchoredPosition;
				_pos.x = Mathf.Clamp(_pos.x - velocity, -2000, 0);
				LevelsRect.anchoredPosition = _pos;
				yield return null;
			}
			UpdateLevelNumbers();
			_pos = LevelsRect.anchoredPosition;
			_pos.x = 2000;
			LevelsRect.anchoredPosition = _pos;
			// Stops only when x is 0 and both bounces are spent.
			while (LevelsRect.anchoredPosition.x > 0 || bounce > 0)
			{
				velocity += gravity * (Time.time - lastTime);
				lastTime = Time.time;
				_pos = LevelsRect.anchoredPosition;
				_pos.x = Mathf.Clamp(_pos.x - velocity, 0, 2000);
				LevelsRect.anchoredPosition = _pos;
				if (_pos.x == 0 && bounce > 0)
				{
					bounce--;
					velocity = -10;
				}
				yield return null;
			}
		}
		else
		{
			while (LevelsRect.anchoredPosition.x < 2000)
			{
				velocity += gravity * (Time.time - lastTime);
				lastTime = Time.time;
				_pos = LevelsRect.anchoredPosition;
				_pos.x = Mathf.Clamp(_pos.x + velocity, 0, 2000);
				LevelsRect.anchoredPosition = _pos;
				yield return null;
			}
			UpdateLevelNumbers();
			_pos = LevelsRect.anchoredPosition;
			_pos.x = -2000;
			LevelsRect.anchoredPosition = _pos;
			while (LevelsRect.anchoredPosition.x < 0 || bounce > 0)
			{
				velocity += gravity * (Time.time - lastTime);
				lastTime = Time.time;
				_pos = LevelsRect.anchoredPosition;
				_pos.x = Mathf.Clamp(_pos.x + velocity, -2000, 0);
				LevelsRect.anchoredPosition = _pos;
				if (_pos.x == 0 && bounce > 0)
				{
					bounce--;
					velocity = -10;
				}
				yield return null;
			}
		}
		_disableClicks = false;
		yield return null;
    }

    /// <summary>
    /// Redraws the arrows, chapter name, page indicators and all buttons from saved progress;
    /// button numbers run across chapters.
    /// </summary>
    private void UpdateLevelNumbers()
    {
		int _lastLevel = ScoreManager.instance().GetLastUnlockedLevel();
        if (CurrentPage > 1)
        {
            PreviousPageButton.gameObject.SetActive(true);
        }
        else
        {
            PreviousPageButton.gameObject.SetActive(false);
        }
        // The next arrow depends on the number of page indicators.
        if (CurrentPage < PageNavigations.Length)
        {
            NextPageButton.gameObject.SetActive(true);
        } else
		{
            NextPageButton.gameObject.SetActive(false);
        }
        LevelCounterText.text = LevelFactory.GetChapterName(LevelFactory.CurrentChapter);
        for (int i = 0; i < PageNavigations.Length; i++)
        {
            if (i + 1 == CurrentPage)
            {
                PageNavigations[i].sprite = CurrentPageIcon;
            }
            else
            {
                PageNavigations[i].sprite = OtherPageIcon;
            }
        }
        for (int i = 0; i < LevelNumbers.Length; i++)
        {
			// Chapter index 0, page 2, slot 3 gives 16 + 1 + 3 = 20; each later chapter adds
			// LevelsPerChapter.
			int _levelNo = (CurrentPage - 1) * LevelsPerPage + 1 + i;
			_levelNo += LevelFactory.CurrentChapter * LevelFactory.LevelsPerChapter;
			// ComingSoon is set on every slot, so the last slot decides its final state; numbers
			// rise with i, so it ends up shown whenever any slot lies past TotalLevels.
			if(_levelNo > LevelFactory.TotalLevels)
			{
				Levels[i].gameObject.SetActive(false);
				ComingSoon.SetActive(true);
			}
			else
			{
				Levels[i].gameObject.SetActive(true);
				ComingSoon.SetActive(false);
			}
			LevelNumbers [i].text = _levelNo.ToString();
			LevelStars1 [i].sprite = StarSprites [0];
			LevelStars2 [i].sprite = StarSprites [0];
			LevelStars3 [i].sprite = IdolSprites [0];
			// Buttons up to the last unlocked level show their number and stars; all later ones
			// show only the lock.
			if (_levelNo <= _lastLevel) {
				LevelLocks [i].SetActive (false);
				LevelNumbers[i].gameObject.SetActive(true);
				LevelStars1[i].gameObject.SetActive(true);
				LevelStars2[i].gameObject.SetActive(true);
				LevelStars3[i].gameObject.SetActive(true);
				int _stars = ScoreManager.instance ().GetLevelStars (_levelNo);
				if (_stars >= 1) {
					LevelStars1 [i].sprite = StarSprites [1];
				}
				if (_stars >= 2) {
					LevelStars2 [i].sprite = StarSprites [1];
				}
				// The third star fills only on a full three-star result.
				if (_stars == 3) {
					LevelStars3 [i].sprite = IdolSprites [1];
				}
				LevelsSprites [i].sprite = LevelSprite [1];
			} else {
				LevelLocks [i].SetActive (true);
				LevelNumbers[i].gameObject.SetActive(false);
				LevelStars1[i].gameObject.SetActive(false);
				LevelStars2[i].gameObject.SetActive(false);
				LevelStars3[i].gameObject.SetActive(false);
				LevelsSprites [i].sprite = LevelSprite [0];
			}
		}
	}

    /// <summary>
    /// Hides the back button, slides the map out and then loads Chapters; input stays blocked while
    /// the scene changes.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (AllowClick() == false)
        {
            return;
        }
        SoundManager.current.PlayClickSound();
        _disableClicks = true;
        BackButton.SetActive(false);
        StartCoroutine(_LoadChapterSelect());
    }

    private IEnumerator _LoadChapterSelect()
    {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, LevelMapRect));
        SceneManager.LoadSceneAsync("Chapters");
        yield return null;
    }

    /// <summary>
    /// level is the 1-based position on the page; adding the page offset and the chapter offset
    /// gives the global number, so chapter index 1, page 1, position 3 gives LevelsPerChapter + 3.
    /// Taps on levels beyond the last unlocked one are ignored.
    /// </summary>
    public void OnLevelSelect(int level)
    {
        if (AllowClick() == false)
        {
            return;
        }
		int _level = (CurrentPage - 1) * LevelsPerPage + level;
		_level += LevelFactory.CurrentChapter * LevelFactory.LevelsPerChapter;
		if(_level > ScoreManager.instance().GetLastUnlockedLevel())
		{
			return;
		}
		SoundManager.current.PlayClickSound();
		BackButton.SetActive(false);
		_disableClicks = true;
		// Stored as a positive global number, while the bonus map stores its levels negated.
		LevelFactory.CurrentLevel = _level;
		// Saved so Start can reopen this page on return.
		LastPage = CurrentPage;
		StartCoroutine(_OnLevelSelect());
    }

    private IEnumerator _OnLevelSelect()
    {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, LevelMapRect));
        SceneManager.LoadSceneAsync("GameLevel");

        yield return null;
    }
    #endregion
}
