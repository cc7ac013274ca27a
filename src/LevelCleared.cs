/*
 * Runs the level-complete screen: OnEnable shows the stars already on record, then CountScore
 * stores the result, counts the score up and reveals any newly earned stars. Buttons and Escape do
 * nothing until counting ends. StartCoroutine runs CountScore up to its first yield, so the result
 * is stored right after OnEnable read the old star record, and only new stars get the reveal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelCleared : MonoBehaviour {
	public Text ScoreText;
	public Text BestScoreText;
	public RectTransform[] Stars;
    public Image IdolImage;
    public GameObject FlashEffect;
	public GameObject[] StarEffects;
    public GameObject BehindIdolEffect;
    public GameObject IdolParticles;
    public Image[] StarImagesOff;
    public Image[] StarImagesOn;
    public Sprite[] IdolSprites;

	private bool _allowClick = true;

    void OnEnable()
    {
        // Bonus levels (negative numbers) show idols in the first two slots and read stars from
        // the bonus record.
        if (LevelFactory.CurrentLevel < 0)
        {
            StarImagesOff[0].sprite = IdolSprites[0];
            StarImagesOff[1].sprite = IdolSprites[0];
            StarImagesOn[0].sprite = IdolSprites[1];
            StarImagesOn[1].sprite = IdolSprites[1];
        }

		int _level = GameManager.current.getLevel().LevelNumber;
		int _stars = ScoreManager.instance().GetLevelStars(_level);
        if (LevelFactory.CurrentLevel < 0)
        {
            _stars = ScoreManager.instance().GetBonusLevelStars(_level);
        }
		if (_stars >= 1) {
			Stars[0].gameObject.SetActive(true);
		}
		if (_stars >= 2) {
			Stars[1].gameObject.SetActive(true);
		}
		// A third star already on record also shows its glow and particles at once.
		if (_stars == 3) {
			Stars[2].gameObject.SetActive(true);
            BehindIdolEffect.transform.position = Stars[2].position;
            BehindIdolEffect.SetActive(true);
            IdolParticles.transform.position = Stars[2].position;
            IdolParticles.SetActive(true);
		}

		_allowClick = false;
		StartCoroutine(CountScore());
	}

    /// <summary>
    /// Escape acts as the back button except while windows are moving; the click gate still
    /// applies.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (WindowManager.current.IsMoving) {
                return;
            }
            OnBackToMenuClicked();
        }
    }

	private IEnumerator CountScore() {
		int _level = GameManager.current.getLevel().LevelNumber;

		//find whether this level is a newly unlocked one or not
		if (GameManager.current.getLevel().LevelNumber == ScoreManager.instance().GetLastUnlockedLevel()) {
			// This runs before OnLevelCompleted stores the result, so it compares against the last
			// unlocked level as it was on entry.
			LevelFactory.UnlockLevelEffect = _level;
		} else {
			LevelFactory.UnlockLevelEffect = -1;
		}


		// Capped at 999999; stars follow from it, at least one, two at Score2Star and three at
		// Score3Star.
		int _levelScore = Mathf.Clamp(GameBoardHeader.current.GetScore(), 0, 999999);

		int _levelStars = 1;
		if (_levelScore >= GameManager.current.getLevel().Score2Star) {
			_levelStars = 2;
		}
		if (_levelScore >= GameManager.current.getLevel().Score3Star) {
			_levelStars = 3;
		}

		int _displayScore = 0;
		// Read before OnLevelCompleted stores this result, so the shown best starts at the old
		// record and climbs only if the count passes it.
		int _displayBestScore = ScoreManager.instance().GetBestScore(_level);
		BestScoreText.text = _displayBestScore.ToString();
		ScoreManager.instance().OnLevelCompleted(GameManager.current.getLevel().LevelNumber, _levelStars, _levelScore);
		SocialManager.current.PublishLevelCompleteAction(GameManager.current.getLevel().LevelNumber, _levelStars, _levelScore);

        SessionManager.current.OnLevelCompleted();

		while (WindowManager.current.IsMoving) {
			yield return null;
		}
		SoundManager.current.PlayScoreCountingSound(true);
		while (_displayScore < _levelScore) {
			// Steps are a 1/80 share of the score plus one, e.g. 4000 counts in steps of 51 and
			// ends in 79 frames, the last step clamped.
			_displayScore += Mathf.FloorToInt(_levelScore / 80f) + 1;
			if (_displayScore > _levelScore) {
				_displayScore = _levelScore;
			}
			ScoreText.text = _displayScore.ToString();
			if (_displayBestScore < _displayScore) {
				_displayBestScore = _displayScore;
				BestScoreText.text = _displayBestScore.ToString();
			}
			yield return null;
		}
		SoundManager.current.PlayScoreCountingSound(false);

		_allowClick = true;
		// Stars lit from the record are skipped; each new one plays in turn after the previous
		// finishes.
		if (_levelStars >= 1 && ! Stars[0].gameObject.activeInHierarchy) {
			yield return StartCoroutine(ShowStarEffect(Stars[0], 0));
		}
		if (_levelStars >= 2 && ! Stars[1].gameObject.activeInHierarchy) {
			yield return StartCoroutine(ShowStarEffect(Stars[1], 1));
		}
		if (_levelStars == 3 && ! Stars[2].gameObject.activeInHierarchy) {
			yield return StartCoroutine(ShowStarEffect(Stars[2], 2));
		}
		yield return null;
	}

	private IEnumerator ShowStarEffect(RectTransform _star, int _index) {
		yield return new WaitForSeconds(0.4f);

        // The third slot is the idol: it fades to alpha 0.199 over 200 frames, snaps to full, then
        // adds glow, flash, particles and, a second later, the header's idol bump.
        if (_index == 2) {
            SoundManager.current.PlayLevelStarReachSound(3);
            StarEffects[_index].transform.position = _star.position;
            StarEffects[_index].SetActive(false);
            StarEffects[_index].SetActive(true);
            Color _color = IdolImage.color;
            _color.a = 0f;
            IdolImage.color = _color;
            IdolImage.gameObject.SetActive(true);

            for (int i = 0; i < 200; i++) {
                _color = IdolImage.color;
                _color.a = (float)i / 1000;
                IdolImage.color = _color;
                yield return null;
            }
            _color = IdolImage.color;
            _color.a = 1f;
            IdolImage.color = _color;

            BehindIdolEffect.transform.position = _star.position;
            BehindIdolEffect.SetActive(true);

            FlashEffect.transform.position = _star.position;
            FlashEffect.SetActive(true);

            IdolParticles.transform.position = _star.position;
            IdolParticles.SetActive(true);

            SoundManager.current.PlayLevelStarReachSound(_index);
            yield return new WaitForSeconds(1f);
            HeaderBoard.current.AddIdol();
            
        }
        else {
            // Other stars grow from 0 to 1.25 over 11 frames, restart their effect by toggling it,
            // then ease from 1.375 back to 1.
            _star.localScale = Vector3.one * 0.1f;
            _star.gameObject.SetActive(true);
            for (int i = 0; i < 11; i++) {
                _star.localScale = Vector3.one * ((float)i / 8);
                yield return null;
            }
            if (_index == 0 || _index == 1) {
                StarEffects[_index].transform.position = _star.position;
                StarEffects[_index].SetActive(false);
                StarEffects[_index].SetActive(true);
            }
            SoundManager.current.PlayLevelStarReachSound(_index);
            for (int i = 11; i >= 8; i--) {
                _star.localScale = Vector3.one * ((float)i / 8);
                yield return null;
            }
        }
        yield return null;
	}

	/// <summary>
	/// Each button does nothing until the score count has finished.
	/// </summary>
	public void OnBackToMenuClicked() {
        if (!_allowClick) 
		{ 
			return; 
		}

        GameManager.current.OnLevelCompleteBackClicked();
	}

	public void OnNextClicked() {
        if (!_allowClick) 
		{ 
			return; 
		}

        GameManager.current.OnLevelCompletedNextClicked();
	}

	public void OnRetryClicked() {
		if (!_allowClick) 
		{ 
			return; 
		}

        GameManager.current.OnLevelCompleteRetryClicked();
	}

	public void OnShareClicked() {
		if (!_allowClick) 
		{ 
			return; 
		}

        SocialManager.current.LevelCompleteShare(GameManager.current.getLevel().LevelNumber);
	}

}
