/*
 * Drives the in-level header: score and star progress bar, moves left, collectible counter, and
 * the booster, spell-book and spell buttons. AddScore updates the real score and star tiers at
 * once, then _CountScore eases the shown number and the bar toward it frame by frame. Booster,
 * spell-book and spell presses are gated by game mode, board state and unlock level; Curse and the
 * spells record the pending choice in ActiveBooster, which CancelBoosters clears. The spell book
 * is a coroutine that fans the spell buttons out, waits on a close flag set by CancelBoosters or a
 * second press, then folds them back.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameBoardHeader : MonoBehaviour {
	/// <summary>
	/// Set to the last instance to run Awake; this class also reaches itself through it in
	/// OnLevelStarted.
	/// </summary>
	public static GameBoardHeader current;
	public Text ScoreText;
	public Text MovesText;
	public Image StarProgresssImage;
	public GameObject[] Stars;
    public GameObject BookOpenIcon;
	public GameObject[] StarEffects;
	public Sprite StarSprite;
	public Sprite IdolSprite;
	/// <summary>
	/// _score is the real total; _displayingScore trails it while _CountScore animates the text and
	/// bar.
	/// </summary>
	private int _score, _displayingScore;
	/// <summary>
	/// Highest star tier already shown, 0 to 3; AddScore raises it one tier per check, so each
	/// star's effect and sound fire once.
	/// </summary>
	private int  _displayStars;
	public GameObject[] Boosters;
	public GameObject[] BoosterIcons;
	public GameObject[] BoosterLocks;
	public GameObject[] BoosterAddButtons;
    public GameObject[] BoosterCounters;
	public Text[] BoosterCounterTexts;
	public RectTransform[] SpellRects;
	public GameObject[] SpellLocks;

	public GameObject LericCounter;
	public Text LericCounterText;
	private int LericsCollected;

    public Image[] StarImagesOff;
    public Image[] StarImagesOn;
    public Sprite[] IdolSprites;

	/// <summary>
	/// Pending booster or spell name (Curse, Inferno, Vines, Whirlpool or Storm), or empty when
	/// none.
	/// </summary>
	public string ActiveBooster = string.Empty;
    /// <summary>
    /// Moves left, held only in the string form from JMUtil.EncryptInt; SetMoves writes it and
    /// JMUtil.DecryptInt reads it back.
    /// </summary>
    private string moveCountRef = string.Empty;
	/// <summary>
	/// Sized for four spell slots, three boosters and four spells; Awake fills them by index as the
	/// home positions and scales used later.
	/// </summary>
	private Vector2[] SpellLocations = new Vector2[4];
	private Vector3[] _defaultBoosterSizes = new Vector3[3];
	private Vector3[] _defaultSpellSizes = new Vector3[4];
	/// <summary>
	/// _isSpellBookOpening is true from the open press until the book has fully closed,
	/// IsSpellBookOpen only between fan-out and fold-back, and _closeSpellBook asks the running
	/// coroutine to fold.
	/// </summary>
	private bool _isSpellBookOpening;
	public bool IsSpellBookOpen;
	private bool _closeSpellBook;

	void Awake() {
		current = this;

        // Bonus levels use negative level numbers; there the first two star slots show idol
        // sprites.
        if (LevelFactory.CurrentLevel < 0)
        {
            StarImagesOff[0].sprite = IdolSprites[0];
            StarImagesOff[1].sprite = IdolSprites[0];
            StarImagesOn[0].sprite = IdolSprites[1];
            StarImagesOn[1].sprite = IdolSprites[1];
        }

		// Scales are captured before anything animates so CancelBoosters and ActivateSpell can
		// restore them.
		for(int i = 0; i < Boosters.Length; i++) {
			_defaultBoosterSizes[i] = Boosters[i].transform.localScale;
		}

		for(int i = 0; i < SpellRects.Length; i++) {
			_defaultSpellSizes[i] = SpellRects[i].transform.localScale;
		}

		for(int i = 0; i < SpellRects.Length; i++) {
			SpellLocations[i] = SpellRects[i].anchoredPosition;
		}

		#region Boosters
		// A locked booster hides its icon and shows its lock; that lock's active state is what
		// ActivateBooster and OpenSpellBook test later.
		if(IsBoosterUnlocked(0)) {
			BoosterCounters[0].SetActive(true);
		}
		else {
			BoosterIcons[0].SetActive(false);
			BoosterLocks[0].SetActive(true);
		}

		if(IsBoosterUnlocked(1)) {
			BoosterCounters[1].SetActive(true);
		}
		else {
			BoosterIcons[1].SetActive(false);
			BoosterLocks[1].SetActive(true);
		}

		if(IsBoosterUnlocked(2)) {
			BoosterCounters[2].SetActive(true);
		}
		else {
			BoosterIcons[2].SetActive(false);
			BoosterLocks[2].SetActive(true);
		}
		#endregion

		#region Spells
		// Locks here are only visual; ActivateSpell runs IsSpellUnlocked again itself.
		for(int i = 0; i < SpellLocks.Length; i++) {
			if(IsSpellUnlocked(i)) {
				SpellLocks[i].SetActive(false);
			}
			else {
				SpellLocks[i].SetActive(true);
			}
		}
		#endregion

		ShowBoosterCounts();
	}

    public void OnLevelStarted()
    {
        Level _level = GameManager.current.getLevel();

        for (int i = 0; i < 3; i++)
        {
            StarEffects[i].transform.position = Stars[i].transform.position;
        }
        // Collect levels swap the score text for a collected/total counter, e.g. 0/5.
        if (_level.BananaCount > 0)
        {
            LericCounter.SetActive(true);
            LericCounterText.text = LericsCollected + "/" + _level.BananaCount;
            ScoreText.gameObject.SetActive(false);
        }

        // With MaxMoves of 0 or less the moves display is left as it is.
        if (_level.MaxMoves > 0)
        {
            GameBoardHeader.current.SetMoves(_level.MaxMoves);
        }
    }

	public void OnBananaDrop() {
		SoundManager.current.PlaySound(SoundManager.current.BananaCollectSound);
		LericsCollected++;
		LericCounterText.text = LericsCollected + "/" + GameManager.current.getLevel().BananaCount;
	}

	/// <summary>
	/// Each booster unlocks once the last unlocked level reaches 6, 8 or 11, or while exactly that
	/// level is played. Example: last unlocked 7 gives Curse but not Potion, unless level 8 is
	/// being played. Other indices return false.
	/// </summary>
	public bool IsBoosterUnlocked(int booster) {
		if(booster == 0) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 6 || LevelFactory.CurrentLevel == 6) {
				return true;
			}
		}

		if(booster == 1) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 8 || LevelFactory.CurrentLevel == 8) {
				return true;
			}
		}

		if(booster == 2) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 11 || LevelFactory.CurrentLevel == 11) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Same rule as IsBoosterUnlocked with thresholds 11, 15, 18 and 23 for spells 0 to 3; spell 0
	/// shares its threshold with the spell book.
	/// </summary>
	public bool IsSpellUnlocked(int spell) {
		if(spell == 0) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 11 || LevelFactory.CurrentLevel == 11) {
				return true;
			}
		}

		if(spell == 1) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 15 || LevelFactory.CurrentLevel == 15) {
				return true;
			}
		}

		if(spell == 2) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 18 || LevelFactory.CurrentLevel == 18) {
				return true;
			}
		}

		if(spell == 3) {
			if (ScoreManager.instance().GetLastUnlockedLevel() >= 23 || LevelFactory.CurrentLevel == 23) {
				return true;
			}
		}

		return false;
	}

	public void SetMoves(int newMoves) {
        moveCountRef = JMUtil.EncryptInt(newMoves);
        MovesText.text = newMoves.ToString();
	}

	public void OnMove() {
        // Goes through SetMoves so the stored value and the text change together.
        int _newValue = JMUtil.DecryptInt(moveCountRef, 0) - 1;
		SetMoves(_newValue);
	}

	public int GetMovesLeft() {
        return JMUtil.DecryptInt(moveCountRef, 0);
	}

	public int GetSecondsLeft() {
		return 0;
	}

	public void AddScore(int addition, Vector3 location, bool hidden) {
		// Visible additions gain ten per combo step and are clamped to 10..100: 30 with ComboCount
		// 2 gives 50, with ComboCount 10 gives 100. Hidden additions are added as given.
		if (! hidden) {
			addition = Mathf.Clamp(addition + (GameManager.current.ComboCount * 10), 10, 100);
		}

		_score += addition;
		// One star needs more than TargetScore when that is set; when it is 0 the bar is half of
		// Score2Star rounded down and reaching it is enough, e.g. Score2Star 1000 gives 500.
		int _1star = GameManager.current.getLevel().TargetScore;
		if (_1star == 0) {
			if (_score >= Mathf.FloorToInt(GameManager.current.getLevel().Score2Star / 2f)) {
				if (_displayStars == 0) {
					_displayStars = 1;
					Stars[0].SetActive(true);
					StarEffects[0].SetActive(true);
					SoundManager.current.PlayLevelStarReachSound(0);
				}
			}
		}
		else {
			if (_score > _1star) {
				if (_displayStars == 0) {
					_displayStars = 1;
					Stars[0].SetActive(true);
					StarEffects[0].SetActive(true);
					SoundManager.current.PlayLevelStarReachSound(0);
				}
			}
		}
		// Tiers are checked in order within one call, so a single large addition can light two or
		// three stars at once.
		if (_score >= GameManager.current.getLevel().Score2Star) {
			if (_displayStars == 1) {
				_displayStars = 2;
				Stars[1].SetActive(true);
				StarEffects[1].SetActive(true);
				SoundManager.current.PlayLevelStarReachSound(1);
			}
		}
		if (_score >= GameManager.current.getLevel().Score3Star) {
			if (_displayStars == 2) {
				_displayStars = 3;
				Stars[2].SetActive(true);
				StarEffects[2].transform.position = Stars[2].transform.position;
				StarEffects[2].SetActive(true);
				SoundManager.current.PlayLevelStarReachSound(2);
			}
		}

		if (! hidden) {
			// Popups appear only for visible additions and only when the pool hands one out; they
			// show the combo-adjusted value.
			JewelScore _newScore = PoolManager.current.GetPooledScore(10);
			if (_newScore != null) {
				_newScore.transform.position = location;
				_newScore.setScore(addition);
				_newScore.MyGameObject.SetActive(true);
			}
		}

		// Every call starts another counting coroutine; those already running keep stepping the
		// same shared display value toward _score.
		StartCoroutine(_CountScore());
	}

	IEnumerator _CountScore() {
		while(_displayingScore != _score) {
			// Each step closes a twentieth of the gap, rounded up so it moves at least one: a gap
			// of 400 steps 20, then a gap of 380 steps 19.
			int difference = Mathf.CeilToInt(Mathf.Abs(_score - _displayingScore) / 20f);

			if (_displayingScore < _score) {
				_displayingScore = Mathf.Clamp(_displayingScore + difference, 0, _score);
			}
			else {
				_displayingScore = Mathf.Clamp(_displayingScore - difference, _score, 10000000);
			}
			ScoreText.text = _displayingScore.ToString();
			#region Progress bar
			// The bar is piecewise: 0 to one star fills 0 to 0.2, one to two stars 0.2 to 0.5, and
			// from two stars 0.5 plus 0.3 per two-to-three gap. With 500/1000/1500, 750 gives 0.2
			// + 250/500 x 0.3 = 0.35 and 1500 gives 0.8.
			float _1star = GameManager.current.getLevel().TargetScore;
			if (_1star == 0) {
				_1star = Mathf.FloorToInt(GameManager.current.getLevel().Score2Star / 2f);
			}
			float _2star = GameManager.current.getLevel().Score2Star;
			float _3star = GameManager.current.getLevel().Score3Star;
			float _amount = 0f;

			if (_displayingScore < _1star) {
				_amount = (_displayingScore / _1star) * 0.2f;
			}
			else if (_displayingScore < _2star) {
				float _check = _displayingScore - _1star;
				float _max = _2star - _1star;
				_amount = 0.2f + ((_check / _max) * 0.3f);
			}
			else {
				float _check = _displayingScore - _2star;
				float _max = _3star - _2star;
				_amount = 0.5f + ((_check / _max) * 0.3f);
			}
			StarProgresssImage.fillAmount = _amount;
			#endregion Progress bar
			yield return null;
		}

		yield return null;
	}

	public int GetScore() {
		return _score;
	}

	public void ActivateBooster(string boosterName) {
		// Hint mode lets through only the booster the hint allows, Curse only on level 6 and
		// Potion only on level 8; otherwise boosters need Play mode with every jewel landed.
		if (GameManager.current.GameMode == GameManager.GameModes.Hint) {
			if (HintManager.current.AllowedBooster != "Curse" && boosterName == "Curse") {
				return;
			}
			if (HintManager.current.AllowedBooster != "Potion" && boosterName == "Potion") {
				return;
			}
			if (boosterName == "Curse" && GameManager.current.getLevel().LevelNumber != 6) {
				return;
			}
			if (boosterName == "Potion" && GameManager.current.getLevel().LevelNumber != 8) {
				return;
			}
			if (HintManager.current != null && HintManager.current.AllowedBooster != string.Empty && HintManager.current.AllowedBooster != boosterName) {
				return;
			}
		}
		else {
			if (! (GameManager.current.GameMode == GameManager.GameModes.Play && GameManager.current.IsLanded == true && PoolManager.current.AllJewelsLanded())) {
				return;
			}
		}

		// Only Curse (0) and Potion (1) have an index; any other name, or a locked booster, is
		// ignored before the click sound.
		int _index = GetBoosterIndex(boosterName);
		if (_index == -1) {
			return;
		}
		if (BoosterLocks[_index].activeSelf) {
			return;
		}
		SoundManager.current.PlayClickSound();
		// Pressing the active booster again cancels it; pressing another first cancels everything,
		// including an open spell book.
		if (ActiveBooster != boosterName) {
			#region Activate Booster
			CancelBoosters();
			// With none left outside hint mode the inventory opens; in hint mode the booster works
			// even at count 0.
			if (ScoreManager.instance().GetBoosterCount(_index) == 0 && GameManager.current.GameMode != GameManager.GameModes.Hint) {
				GameManager.current.OpenInventory();
			}
			else {
				// Curse only arms itself and pulses its button; Potion acts at once on a random
				// jewel that is not a power-up and never sets ActiveBooster.
				if (boosterName == "Curse") {
					ActiveBooster = boosterName;
					Boosters[_index].GetComponent<JMButton>().Pulse = true;
				}
				if (boosterName == "Potion") {
					Jewel _jewel = GameManager.current.getLevel().GetRandomNonePowerUpJewel();
					if (_jewel != null) {
						GameManager.current.processBooster(_jewel, boosterName);
						GameObject _effect = PoolManager.current.GetPooledPotionEffect();
						if (_effect) {
							_effect.transform.position = new Vector3(_jewel.column, _jewel.row, 0);
							_effect.SetActive(true);
						}
					}
				}
			}
			#endregion Activate Booster
		}
		else {
			CancelBoosters();
		}
	}

	public int GetBoosterIndex(string boosterName) {
		int _index = -1;
		if (boosterName == "Curse") {
			_index = 0;
		}
		if (boosterName == "Potion") {
			_index = 1;
		}
		return _index;
	}

	public void HighlightBooster(int boosterNumber) {
		StartCoroutine(HighlightBoosterCount(boosterNumber));
	}

	/// <summary>
	/// Shows the counter and bounces it twice: eight frames up by 0.1 and eight back, then the same
	/// with 0.05, ending at the starting scale.
	/// </summary>
	private IEnumerator HighlightBoosterCount(int boosterNumber) {
        BoosterCounters[boosterNumber].SetActive(true);

        Transform _t = BoosterCounters[boosterNumber].transform;
		for (int i = 1; i <= 2; i++) {
			for (int j = 0; j < 8; j++)
			{
				_t.localScale = _t.localScale + new Vector3(0.1f / i, 0.1f / i, 0f);
				yield return null;
			}
			for (int j = 0; j < 8; j++)
			{
				_t.localScale = _t.localScale - new Vector3(0.1f / i, 0.1f / i, 0f);
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// An opening or open spell book is not stopped here but flagged, so _OpenSpellBook folds it
	/// back on its next frame.
	/// </summary>
	public void CancelBoosters() {
		ActiveBooster = string.Empty;
		for (int i = 0; i < Boosters.Length; i++) {
			Boosters[i].GetComponent<JMButton>().Pulse = false;
			Boosters[i].transform.localScale = _defaultBoosterSizes[i];
		}
		for (int i = 0; i < SpellRects.Length; i++) {
			SpellRects[i].gameObject.GetComponent<JMButton>().Pulse = false;
			SpellRects[i].transform.localScale = _defaultSpellSizes[i];
		}
		if (_isSpellBookOpening || IsSpellBookOpen) {
			_closeSpellBook = true;
		}
	}

	/// <summary>
	/// Shows one more than the stored count without changing the stored count.
	/// </summary>
	public void IncreaseBoosterCountForHint(int booster) {
		BoosterCounterTexts[booster].text = (ScoreManager.instance().GetBoosterCount(booster) + 1).ToString();
	}

	public void ShowBoosterCounts() {
		for (int i = 0; i < BoosterCounterTexts.Length; i++) {
			// Zero or fewer shows "+"; larger counts are capped at 99 for display, e.g. 150 shows
			// 99.
			if(ScoreManager.instance().GetBoosterCount(i) <= 0) {
				BoosterCounterTexts[i].text = "+";
			}
			else {
				BoosterCounterTexts[i].text = Mathf.Clamp(ScoreManager.instance().GetBoosterCount(i), 0, 99).ToString();
			}
		}
	}

	public GameObject GetBoosterGameObject(int boosterId) {
		return Boosters[boosterId];
	}

	public GameObject GetSpellObject(int spellId) {
		return SpellRects[spellId].gameObject;
	}

    public void HideCounter(int booster)
    {
        BoosterCounters[booster].SetActive(false);
    }

	/// <summary>
	/// Gated like ActivateBooster, plus AllowMove and the lock on slot 2; in hint mode a press
	/// while the book is opening is ignored.
	/// </summary>
	public void OpenSpellBook() {
		if (!GameManager.current.AllowMove) {
			return;
		}
		if(BoosterLocks[2].activeSelf) {
			return;
		}
		if (GameManager.current.GameMode == GameManager.GameModes.Hint) {
			if (HintManager.current.AllowedBooster != "SpellBook") {
				return;
			}
			if (_isSpellBookOpening) {
				return;
			}
		}
		else {
			if (! (GameManager.current.GameMode == GameManager.GameModes.Play && GameManager.current.IsLanded == true && PoolManager.current.AllJewelsLanded())) {
				return;
			}
		}
		// While the book is already opening, boosters are left alone so the press below can act as
		// a close.
		if (! _isSpellBookOpening) {
            CancelBoosters();
		}
		SoundManager.current.PlayClickSound();
		// With no spell books left outside hint mode the inventory opens; otherwise a press either
		// flags a running book to close or swaps the icon and starts the open animation.
		if (ScoreManager.instance().GetBoosterCount(2) == 0 && GameManager.current.GameMode != GameManager.GameModes.Hint) {
			GameManager.current.OpenInventory();
		}
		else {
			if (_isSpellBookOpening) {
				_closeSpellBook = true;
			}
			else {
                BoosterIcons[2].SetActive(false);
                BookOpenIcon.SetActive(true);

				SoundManager.current.PlayOpenSpellbook(true);
				_isSpellBookOpening = true;
				StartCoroutine(_OpenSpellBook());
			}
		}

	}

	/// <summary>
	/// Spells start stacked on the book button and slide out over 20 frames with t from 0 to 19/20,
	/// then wait on _closeSpellBook and slide back the same way before hiding.
	/// </summary>
	private IEnumerator _OpenSpellBook() {
		RectTransform _spellBookRect = Boosters[2].GetComponent<RectTransform>();
		for (int i = 0; i < SpellRects.Length; i++) {
			SpellRects[i].anchoredPosition = _spellBookRect.anchoredPosition;
			SpellRects[i].gameObject.SetActive(true);
		}
		for(int i = 0; i < 20; i++) {
			for (int j = 0; j < SpellRects.Length; j++) {
				SpellRects[j].anchoredPosition = Vector2.Lerp(_spellBookRect.anchoredPosition, SpellLocations[j], (float)i / 20);
			}
			yield return null;
		}

        IsSpellBookOpen = true;
		while (! _closeSpellBook) {
			yield return null;
		}

		for(int i = 0; i < 20; i++) {
			for (int j = 0; j < SpellRects.Length; j++) {
				SpellRects[j].anchoredPosition = Vector2.Lerp(SpellLocations[j], _spellBookRect.anchoredPosition, (float)i / 20);
			}
			yield return null;
		}
		for (int i = 0; i < SpellRects.Length; i++) {
			SpellRects[i].gameObject.SetActive(false);
		}

		// Flags clear only after the fold-back, so presses during either animation still see the
		// book as opening.
		_isSpellBookOpening = false;
		_closeSpellBook = false;
		IsSpellBookOpen = false;

        BoosterIcons[2].SetActive(true);
        BookOpenIcon.SetActive(false);

		SoundManager.current.PlayOpenSpellbook(false);
		yield return null;
	}

	public void ActivateSpell(string _spell) {
		if (GameManager.current.GameMode == GameManager.GameModes.Hint) {
			if (HintManager.current.AllowedBooster != _spell) {
				return;
			}
		}
		else {
			if (! (GameManager.current.GameMode == GameManager.GameModes.Play && GameManager.current.IsLanded == true && PoolManager.current.AllJewelsLanded())) {
				return;
			}
		}
		// Names other than Vines, Whirlpool and Storm fall to slot 0 and are lock-checked as
		// Inferno; only the four listed names then arm a spell.
		int _spellIndex = 0;
		if(_spell == "Vines") {_spellIndex = 1;}
		if(_spell == "Whirlpool") {_spellIndex = 2;}
		if(_spell == "Storm") {_spellIndex = 3;}
		if (! IsSpellUnlocked(_spellIndex)) {
			return;
		}


		SoundManager.current.PlayClickSound();
		// Other spells stop pulsing and return to their Awake scale; booster buttons are not
		// reset, but ActiveBooster is overwritten.
		for (int i = 0; i < SpellRects.Length; i++) {
			SpellRects[i].gameObject.GetComponent<JMButton>().Pulse = false;
			SpellRects[i].transform.localScale = _defaultSpellSizes[i];
		}
		if (_spell == "Inferno") {SpellRects[0].gameObject.GetComponent<JMButton>().Pulse = true; ActiveBooster = "Inferno";}
		if (_spell == "Vines") {SpellRects[1].gameObject.GetComponent<JMButton>().Pulse = true; ActiveBooster = "Vines";}
		if (_spell == "Whirlpool") {SpellRects[2].gameObject.GetComponent<JMButton>().Pulse = true; ActiveBooster = "Whirlpool";}
		if (_spell == "Storm") {SpellRects[3].gameObject.GetComponent<JMButton>().Pulse = true; ActiveBooster = "Storm";}
	}
}
