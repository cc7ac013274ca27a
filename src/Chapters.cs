/*
 * Drives the chapter-selection screen. Start fills each chapter card with its idol count and lock
 * state, picks the starting page and slides the panel in. Swipes from ControlKit page the
 * horizontal list one card at a time through the MoveChapters coroutine. Buttons either slide the
 * panel out and load another scene, or swap it for the shop or mystery wheel panel, which stays
 * open until the back button is hidden again. AllowClick gates every input path on the window
 * animation, a running page move and a pending scene change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameAnalyticsSDK;
using Elreno;
using UnityEngine.SceneManagement;

public class Chapters : MonoBehaviour {
	public RectTransform ChaptersListRect;
	
	/// <summary>
	/// Index of the page shown; page n sits at x = n * -850 on ChaptersListRect, and the value
	/// ranges from 0 to pages inclusive.
	/// </summary>
	int currentPage;
	
	public RectTransform HeaderRect;
	public RectTransform ChaptersRect;

	public Text HeaderTitleText;
	public GameObject HeaderNavigation;

	public GameObject BackButton;

	public Text LoadingText;
	public GameObject LoadingWindow;

	public RectTransform ShopRect;
	public RectTransform MysteryWheelRect;

    public UnityEngine.UI.Image[] CoverImages;
	public UnityEngine.UI.Text[] IdolCountTexts;
    public UnityEngine.UI.Text BonusLevelIdolCountText;
	public GameObject[] LockIcons;
	public GameObject[] IdolCounts;
    public Sprite[] ChapterUnlockedSprites;

    public GameObject NewBonusLevelAlert;

    /// <summary>
    /// Replaced in Start by the number of cover images.
    /// </summary>
    int pages = 4;
	/// <summary>
	/// Stays false while a page slide runs; _allowClick below turns false once a scene change
	/// starts, and nothing in this class sets it back to true.
	/// </summary>
	bool _allowMove = true;
    bool _allowClick = true;

	void Start() {
        Elreno.ControlKit.current.OnSwipe += new ControlKit.MultiDelegate(OnSwipe);
        pages = CoverImages.Length;
		
		// The loop indexes IdolCounts, LockIcons, CoverImages and ChapterUnlockedSprites by the
		// same i, so each must hold at least as many entries as IdolCountTexts.
		for (int i = 0; i < IdolCountTexts.Length; i++) {
			int _collected = ScoreManager.instance().GetChapterIdols(i);
			IdolCountTexts[i].text = _collected+"/"+LevelFactory.LevelsPerChapter;

			if (ScoreManager.instance().IsChapterUnlocked(i)) {
				IdolCounts[i].SetActive(true);
				LockIcons[i].SetActive(false);
                CoverImages[i].sprite = ChapterUnlockedSprites[i];
			} else {
				IdolCounts[i].SetActive(false);
				LockIcons[i].SetActive(true);
			}
            // OnBonusLevelSelect resets this flag to "no", so the alert shows only until the bonus
            // levels are opened.
            if (PlayerPrefs.GetString("Show-New-Bonus", "no") == "yes") {
                NewBonusLevelAlert.SetActive(true);
            }
		}
        // The total counts three idols per bonus level, so with 5 bonus levels the text reads
        // "x/15".
        BonusLevelIdolCountText.text = ScoreManager.instance().GetBonusLevelCollectedIdols() + "/" + BonusLevelFactory.TotalBonusLevels * 3;
		// The chapter chosen earlier lives in the static LevelFactory.CurrentChapter, and 0 is
		// treated as unset. It then falls back to the chapter of the last unlocked level: for
		// example, level 23 with 10 levels per chapter gives floor(22/10) = 2.
		if (LevelFactory.CurrentChapter > 0) {
			currentPage = LevelFactory.CurrentChapter;
		} else {
			int _lastUnlockedLevel = ScoreManager.instance().GetLastUnlockedLevel();
			currentPage = Mathf.FloorToInt((_lastUnlockedLevel-1)/LevelFactory.LevelsPerChapter);
		}

		currentPage = Mathf.Clamp(currentPage, 0, pages);
		// Page 2 puts the list at x = -1700, the same spacing MoveChapters animates toward.
		int _xpos = (currentPage)*-850;
		ChaptersListRect.anchoredPosition = new Vector2(_xpos, ChaptersListRect.anchoredPosition.y);
		StartCoroutine(WindowManager.current.SlideIn(HeaderRect, ChaptersRect));
	}

	void Update() {
        if (!AllowClick())
            return;

		// With the shop or wheel panel open the back button is visible, so Escape closes that
		// panel; otherwise it leaves for the main menu.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (BackButton.activeInHierarchy) {
				OnBackButtonPressed();
			} else {
				OnHomePressed();
			}
		}
	}

	void OnSwipe(Actions _action) {
        if (!AllowClick())
            return;

		// Paging is disabled while a side panel is open. A left swipe moves the list left to
		// reveal the next page.
		if (BackButton.activeInHierarchy) return;
		if (_action == Actions.Left && _allowMove && currentPage < pages) {
			_allowMove = false;
			currentPage++;
			StartCoroutine(MoveChapters(1));
		}
		if (_action == Actions.Right && _allowMove && currentPage > 0) {
			_allowMove = false;
			currentPage--;
			StartCoroutine(MoveChapters(-1));
		}
	}

    /// <summary>
    /// Returns false while WindowManager is animating a panel, while a page move runs, or after a
    /// scene change has begun.
    /// </summary>
    bool AllowClick() {
        if (WindowManager.current.IsMoving) {
            return false;
        }

        if (!_allowMove || !_allowClick)
            return false;

        return true;
    }

	public void OnChapterSelect(int _chapter) {
        if (!AllowClick())
            return;

        // Taps on a locked chapter are ignored without a sound.
        if (!ScoreManager.instance().IsChapterUnlocked(_chapter)) {
            return;
        }
        SoundManager.current.PlayClickSound();
        _allowClick = false;

        // Stored before the scene load; Start reads it again when this screen is next opened, so
        // it reopens on the same page.
        LevelFactory.CurrentChapter = _chapter;
        StartCoroutine(_OnChapterSelect(_chapter));
    }

    IEnumerator _OnChapterSelect(int _chapter) {
        // The scene is loaded only after the slide-out finishes.
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ChaptersRect));
        
		SceneManager.LoadSceneAsync("Level Map");
	}

    public void OnBonusLevelSelect() {
        if (!AllowClick())
            return;
        _allowClick = false;

        PlayerPrefs.SetString("Show-New-Bonus", "no");
        StartCoroutine(_OnBonusLevelSelect());
    }

    IEnumerator _OnBonusLevelSelect() {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ChaptersRect));

        SceneManager.LoadSceneAsync("Bonus Levels");
        yield return null;
    }

	/// <summary>
	/// Slides the list to currentPage, which OnSwipe has already updated. Speed starts at 50 units
	/// per frame and grows by 50 per real second; realtimeSinceStartup keeps time scale out of it.
	/// On overshoot the position is clamped to the target and velocity is set to -6, which pulls
	/// the list back and lets it fall in again. bounce allows two such landings, the second of
	/// which ends the loop, and input is re-enabled only after that.
	/// </summary>
	IEnumerator MoveChapters(int direction) {
		_allowMove = false;
		float gravity = 50f;
		float velocity = 50f;
		float bounce = 2f;
		float lastTime = Time.realtimeSinceStartup;
		
		SoundManager.current.PlayBoardMoveSound();
		
		if (direction == 1) {
			int _xpos = (currentPage)*-850;
			// The loop keeps running while bounces remain, even when the list already sits exactly
			// on the target.
			while (ChaptersListRect.anchoredPosition.x > _xpos || bounce > 0) {
				velocity += gravity*(Time.realtimeSinceStartup - lastTime);
				lastTime = Time.realtimeSinceStartup;

				Vector2 _pos = ChaptersListRect.anchoredPosition;
				_pos.x -= velocity;
				if (_pos.x < _xpos) {
					_pos.x = _xpos;
					if (bounce > 0) {
						bounce--;
						velocity = -6;
					}
				}
				ChaptersListRect.anchoredPosition = _pos;
				yield return null;
			}
		} else {
			int _xpos = (currentPage)*-850;
			while (ChaptersListRect.anchoredPosition.x < _xpos || bounce > 0) {
				velocity += gravity*(Time.realtimeSinceStartup - lastTime);
				lastTime = Time.realtimeSinceStartup;
				
				Vector2 _pos = ChaptersListRect.anchoredPosition;
				_pos.x += velocity;
				
				if (_pos.x > _xpos) {
					_pos.x = _xpos;
					if (bounce > 0) {
						bounce--;
						velocity = -6;
					}
				}
				ChaptersListRect.anchoredPosition = _pos;
				yield return null;
			}
		}
		_allowMove = true;
		yield return null;
	}

	/// <summary>
	/// Hiding the back button is the signal that the shop and mystery wheel coroutines poll for to
	/// close their panel.
	/// </summary>
	public void OnBackButtonPressed() {
		if (!AllowClick()) return;
        SoundManager.current.PlayClickSound();
		BackButton.SetActive(false);
	}

	public void OnHomePressed() {
		if (!AllowClick()) return;
        _allowClick = false;

        StartCoroutine(_OnHomePressed());
	}

    IEnumerator _OnHomePressed() {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ChaptersRect));
        SceneManager.LoadSceneAsync("MenuLevel");
        yield return null;
    }

	public void OnShopPressed() {
        if (!AllowClick())
            return;
        SoundManager.current.PlayClickSound();
        StartCoroutine(_OpenShop());
	}

	/// <summary>
	/// Slides the chapters out and makes sure the store backend is ready. The shop is then shown
	/// until the back button is hidden, after which the chapters slide back in. If the store fails
	/// or is not ready after about 10 seconds, an error shows instead and the same back-button wait
	/// applies.
	/// </summary>
	IEnumerator _OpenShop() {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ChaptersRect));
		if (!ShopManager.current.IsUnibillReady) {
			LoadingText.text = "Loading...";
			LoadingWindow.SetActive(true);
			// An earlier store error is not retried; because the store is still not ready, control
			// reaches the error branch further down.
			if (ShopManager.current.UnibillError) {
				LoadingText.text = "Error!";
				BackButton.SetActive(true);
			} else {
				ShopManager.current.InitUnibill();
				float waitTime = 0;
				// Polls every 0.1 s, so about 100 checks at most, stopping early on readiness or
				// an error.
				while (!ShopManager.current.IsUnibillReady && (waitTime < 10 && !ShopManager.current.UnibillError)) {
					waitTime += 0.1f;
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		if (ShopManager.current.IsUnibillReady) {
			LoadingWindow.SetActive(false);
			HeaderNavigation.SetActive(false);
			HeaderTitleText.text = "Shop";
            yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, ShopRect));
            BackButton.SetActive(true);
			while (BackButton.activeInHierarchy) {
				yield return null;
			}
			yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ShopRect));
		} else {
			LoadingText.text = "Error!";
			BackButton.SetActive(true);
			while (BackButton.activeInHierarchy) {
				yield return null;
			}
			LoadingWindow.SetActive(false);
		}
		HeaderNavigation.SetActive(true);
		HeaderTitleText.text = "Chapters";
		yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, ChaptersRect));
		yield return null;
	}

	public void OnMysteryWheelPressed() {
        if (!AllowClick())
            return;
        SoundManager.current.PlayClickSound();
		StartCoroutine(_OnMysteryWheelPressed());
	}

	IEnumerator _OnMysteryWheelPressed() {
        yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, ChaptersRect));

		HeaderNavigation.SetActive(false);
		HeaderTitleText.text = "Mystery Wheel";
		yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, MysteryWheelRect));
		BackButton.SetActive(true);
		
		while (BackButton.activeInHierarchy) {
			yield return null;
		}
		
		yield return StartCoroutine(WindowManager.current.SlideOut(HeaderRect, MysteryWheelRect));
		HeaderNavigation.SetActive(true);
		HeaderTitleText.text = "Chapters";
		yield return StartCoroutine(WindowManager.current.SlideIn(HeaderRect, ChaptersRect));
		yield return null;
	}

	public void OnRatePressed() {
        if (!AllowClick())
            return;
        SoundManager.current.PlayClickSound();
		Application.OpenURL(URLManager.GetRateURL());
	}

	public void OnLeaderboardsPressed() {
        if (!AllowClick())
            return;
        SoundManager.current.PlayClickSound();
		if (Leaderboards.current != null) {
			Leaderboards.current.ShowLeaderboards();
		}
	}
}
