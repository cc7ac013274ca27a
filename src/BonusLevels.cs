/*
 * Shows the bonus level map as pages of four buttons, where bonus level n unlocks once the player
 * holds n*10 idols, and handles paging and starting a level. Awake caches each button's child
 * widgets. Start picks the page to open and slides the map in, and UpdateLevelNumbers redraws
 * every button for CurrentPage. Swipes and the page buttons change CurrentPage and run
 * _ChangePage, which redraws while the buttons are off screen. _disableClicks and
 * WindowManager.IsMoving together block input during any slide or scene change, and a chosen level
 * saves its page in the static LastPage before the game scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using Elreno;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BonusLevels : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static BonusLevels current;
    #endregion

    #region UI Game Objects
    public GameObject Hint;
    public RectTransform HeaderRect;
    public RectTransform LevelMapRect;
    public RectTransform LevelsRect;
    /// <summary>
    /// Each button needs children named Number, Lock, Star 1, Star 2, Star 3 and Count Down (with a
    /// Text child), plus an Image of its own; a missing child makes Find return null and Awake
    /// throw.
    /// </summary>
    public GameObject[] Levels;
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
    /// <summary>
    /// These arrays and the star arrays above are filled in Awake at the same index as Levels, so
    /// entry i of each belongs to button i.
    /// </summary>
    private Image[] LevelsSprites;
    private GameObject[] LevelsCountDown;
    private Text[] LevelsCountDownText;
    private GameObject[] LevelLocks;
    public Image NextPageButton;
    public Image PreviousPageButton;
    public Sprite CurrentPageIcon;
    public Sprite OtherPageIcon;
    /// <summary>
    /// Index 0 is first drawn on every star slot, and index 1 replaces it for each star earned.
    /// </summary>
    public Sprite[] IdolSprites;
    /// <summary>
    /// Index 1 is the background for unlocked buttons; index 0 is used for the next level and for
    /// locked ones.
    /// </summary>
    public Sprite[] LevelSprite;
    /// <summary>
    /// One indicator per page; its length, not MaxPages, decides whether the next-page arrow is
    /// shown.
    /// </summary>
    public Image[] PageNavigations;
    public GameObject BackButton;
    #endregion

    #region Others
    /// <summary>
    /// 1-based; page p shows bonus levels (p-1)*4+1 through (p-1)*4+4.
    /// </summary>
    private int CurrentPage = 1;
    /// <summary>
    /// Replaced in Awake and used by NextPage as the upper bound.
    /// </summary>
    private int MaxPages = 9;
    private int LevelsPerPage = 4;
    /// <summary>
    /// True while the intro slide, a page slide or a scene change is running; read by AllowClick.
    /// </summary>
    private bool _disableClicks = false;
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
        LevelsCountDown = new GameObject[Levels.Length];
        LevelsCountDownText = new Text[Levels.Length];
        LevelsSprites = new Image[Levels.Length];
        for (int i = 0; i < Levels.Length; i++)
        {
            LevelNumbers[i] = Levels[i].transform.Find("Number").GetComponent<Text>();
            LevelLocks[i] = Levels[i].transform.Find("Lock").gameObject;
            LevelStars1[i] = Levels[i].transform.Find("Star 1").GetComponent<Image>();
            LevelStars2[i] = Levels[i].transform.Find("Star 2").GetComponent<Image>();
            LevelStars3[i] = Levels[i].transform.Find("Star 3").GetComponent<Image>();
            LevelsCountDown[i] = Levels[i].transform.Find("Count Down").gameObject;
            LevelsCountDownText[i] = LevelsCountDown[i].transform.Find("Text").GetComponent<Text>();
            LevelsSprites[i] = Levels[i].GetComponent<Image>();
            // Locks start hidden, and UpdateLevelNumbers sets their real state.
            LevelLocks[i].SetActive(false);
        }
        // With 20 bonus levels this gives 20 / 4 + 1 = 6 pages.
        MaxPages = Mathf.CeilToInt(BonusLevelFactory.TotalBonusLevels / LevelsPerPage) + 1;
    }

    /// <summary>
    /// Runs as a coroutine so input stays blocked until the slide-in ends; only then do the back
    /// button and hint appear.
    /// </summary>
    IEnumerator Start()
    {
        ControlKit.current.OnSwipe += OnSwipe;
        // The level number is made 0-based so that level 4 stays on page 1 (3 / 4 = 0) and level 5
        // moves to page 2 (4 / 4 = 1). C# int division truncates toward zero, so with nothing
        // unlocked -1 / 4 = 0 also opens page 1.
        int _lastLevel = GetLastUnlockedBonusLevel() - 1;
        CurrentPage = Mathf.CeilToInt(_lastLevel / LevelsPerPage) + 1;
        // A page saved by OnLevelSelect overrides the computed one, but only while
        // UnlockLevelEffect is -1.
        if (LevelFactory.UnlockLevelEffect == -1 && LastPage >= 0)
        {
            CurrentPage = LastPage;
        }
        UpdateLevelNumbers();
        _disableClicks = true;
        yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, LevelMapRect));
        BackButton.SetActive(true);
        Hint.SetActive(true);
        _disableClicks = false;
    }
    #endregion

    #region Methods
    /// <summary>
    /// One bonus level per full ten idols: 37 idols gives 3, and 9 gives 0.
    /// </summary>
    private int GetLastUnlockedBonusLevel()
    {
        int _idols = ScoreManager.instance().GetIdols();
        return Mathf.FloorToInt(_idols / 10);
    }

    /// <summary>
    /// A left swipe advances and a right swipe goes back; NextPage and PreviousPage repeat the same
    /// guard.
    /// </summary>
    void OnSwipe(Elreno.Actions _action)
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
    }

    /// <summary>
    /// Refuses input while the window manager is sliding or this screen has its own slide or scene
    /// load in flight.
    /// </summary>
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
        // CurrentPage is changed before the slide starts, so the redraw inside _ChangePage already
        // shows the new page.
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
    /// Accelerates the strip off one side, redraws it there, puts it on the opposite side and
    /// brings it back to 0 with two small bounces, then lets input back in. velocity is units moved
    /// per frame and gravity adds 100 to it per second. The first step moves exactly 60 units
    /// because no time has passed since StartCoroutine ran it.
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
                // The clamp makes the strip stop exactly at -2000, which ends the loop.
                _pos.x = Mathf.Clamp(_pos.x - velocity, -2000, 0);
                LevelsRect.anchoredPosition = _pos;
                yield return null;
            }
            // The redraw happens while the buttons are off screen, so a half-updated page is never
            // visible.
            UpdateLevelNumbers();
            _pos = LevelsRect.anchoredPosition;
            // Jumps to the right edge so the new page enters from the right.
            _pos.x = 2000;
            LevelsRect.anchoredPosition = _pos;
            // Stops only when x is 0 and both bounces are spent; the second landing sets bounce to
            // 0 at x = 0 and ends the loop.
            while (LevelsRect.anchoredPosition.x > 0 || bounce > 0)
            {
                velocity += gravity * (Time.time - lastTime);
                lastTime = Time.time;
                _pos = LevelsRect.anchoredPosition;
                _pos.x = Mathf.Clamp(_pos.x - velocity, 0, 2000);
                LevelsRect.anchoredPosition = _pos;
                // Each landing sets the speed to -10, so the next frames push the strip a few
                // units back to the right until gravity turns it around and it lands again.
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
            // Mirror of the branch above: the strip leaves to the right and enters from the left.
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
        // Input returns only after the strip has settled.
        _disableClicks = false;
        yield return null;
    }

    /// <summary>
    /// Redraws the page arrows, the page indicators and all four buttons from the current idol
    /// count and the saved bonus stars.
    /// </summary>
    private void UpdateLevelNumbers()
    {
        if (CurrentPage > 1)
        {
            PreviousPageButton.gameObject.SetActive(true);
        }
        else
        {
            PreviousPageButton.gameObject.SetActive(false);
        }
        if (CurrentPage < PageNavigations.Length)
        {
            NextPageButton.gameObject.SetActive(true);
        }
        else
        {
            NextPageButton.gameObject.SetActive(false);
        }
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
        int _idols = ScoreManager.instance().GetIdols();
        for (int i = 0; i < Levels.Length; i++)
        {
            // Page 3, slot 2 (0-based) gives 2*4 + 1 + 2 = 11.
            int _levelNo = (CurrentPage - 1) * LevelsPerPage + 1 + i;
            LevelNumbers[i].text = _levelNo.ToString();
            LevelStars1[i].sprite = IdolSprites[0];
            LevelStars2[i].sprite = IdolSprites[0];
            LevelStars3[i].sprite = IdolSprites[0];
            // Three states: unlocked levels show their number and stars, the single next level
            // shows the idols still missing, and every later one shows a lock.
            if (_levelNo <= GetLastUnlockedBonusLevel())
            {
                LevelsCountDown[i].SetActive(false);
                LevelsSprites[i].sprite = LevelSprite[1];
                LevelNumbers[i].gameObject.SetActive(true);
                LevelStars1[i].gameObject.SetActive(true);
                LevelStars2[i].gameObject.SetActive(true);
                LevelStars3[i].gameObject.SetActive(true);
                // Stars fill in order, so a count of 2 fills the first two idols and leaves the
                // third as index 0.
                int _stars = ScoreManager.instance().GetBonusLevelStars(_levelNo);
                if (_stars > 0)
                {
                    LevelStars1[i].sprite = IdolSprites[1];
                }
                if (_stars > 1)
                {
                    LevelStars2[i].sprite = IdolSprites[1];
                }
                if (_stars > 2)
                {
                    LevelStars3[i].sprite = IdolSprites[1];
                }
                LevelLocks[i].SetActive(false);
            }
            else if (_levelNo == GetLastUnlockedBonusLevel() + 1)
            {
                LevelsSprites[i].sprite = LevelSprite[0];
                // Level n needs n*10 idols, so with 37 idols level 4 shows 40 - 37 = 3 after a
                // rich-text x at size 30.
                int _requirement = _levelNo * 10 - _idols;
                LevelsCountDownText[i].text = "<size=30>x</size>" + _requirement;
                LevelsCountDown[i].SetActive(true);
                LevelStars1[i].gameObject.SetActive(false);
                LevelStars2[i].gameObject.SetActive(false);
                LevelStars3[i].gameObject.SetActive(false);
                LevelNumbers[i].gameObject.SetActive(false);
                LevelLocks[i].SetActive(false);
            }
            else
            {
                LevelsSprites[i].sprite = LevelSprite[0];
                LevelsCountDown[i].SetActive(false);
                LevelStars1[i].gameObject.SetActive(false);
                LevelStars2[i].gameObject.SetActive(false);
                LevelStars3[i].gameObject.SetActive(false);
                LevelNumbers[i].gameObject.SetActive(false);
                LevelLocks[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the back button and hint at once, slides the map out and then loads Chapters;
    /// _disableClicks stays true while the scene is replaced.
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
        Hint.SetActive(false);
        StartCoroutine(_LoadChapterSelect());
    }

    private IEnumerator _LoadChapterSelect()
    {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, LevelMapRect));
        SceneManager.LoadSceneAsync("Chapters");
        yield return null;
    }

    /// <summary>
    /// level is the button's 1-based position on the page and is turned into a bonus level number
    /// the same way UpdateLevelNumbers numbers it; taps on levels that are not unlocked are
    /// ignored.
    /// </summary>
    public void OnLevelSelect(int level)
    {
        if (AllowClick() == false)
        {
            return;
        }
        int _level = (CurrentPage - 1) * LevelsPerPage + level;
        if (_level > GetLastUnlockedBonusLevel())
        {
            return;
        }
        SoundManager.current.PlayClickSound();
        BackButton.SetActive(false);
        Hint.SetActive(false);
        _disableClicks = true;
        // Stored negated, while LevelSelection stores regular levels as positive numbers.
        LevelFactory.CurrentLevel = -_level;
        // Saved so Start can reopen this page when the screen loads again.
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
    /// <summary>
    /// Static, so the value outlives scene loads; -1 means no page has been saved yet.
    /// </summary>
    static int LastPage = -1;
}
