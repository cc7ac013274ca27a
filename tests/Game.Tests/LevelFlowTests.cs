using System.Linq;
using Elreno.Adrotator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class LevelFlowTests
	{
		static GameManager GM => GameManager.current;
		static GameBoardHeader Header => GameBoardHeader.current;
		static ScoreManager Scores => ScoreManager.instance();

		// Clears levels up to last with 3 stars through the game's own ScoreManager (it needs a
		// running level), then restarts the game with that saved progress (seed 1 for these tests).
		static string Progress(string prefs, int first, int last)
		{
			for (int n = first; n <= last; n++)
				Scores.OnLevelCompleted(n, 3, 2000);
			return Play.Start(prefs, 1);
		}

		static void Tap()
		{
			Jewel j = GM.getLevel().GetRandomNonePowerUpJewel();
			Host.Game.Tap(j.column, j.row);
		}

		static int Silvers() => Engine.SceneObjects.Where(o => o.activeInHierarchy).Count(o => o.GetComponent<Jewel>() != null && o.GetComponent<Jewel>().PowerUp == 1);

		// Job 8: Curse, Potion and the four spells, each locked until its level; buying with coins.
		[Fact]
		public void BoostersUnlockByLevelAndAreBoughtWithCoins()
		{
			string prefs = Play.NewPlayerInLevelOne(1);
			Progress(prefs, 1, 9);
			Play.OpenFromMap(10);
			Assert.False(Header.BoosterLocks[0].activeSelf || Header.BoosterLocks[1].activeSelf);
			Assert.True(Header.BoosterLocks[2].activeSelf && Header.SpellLocks.All(l => l.activeSelf));
			Play.Click("GameBoardHeader.OpenSpellBook");
			Play.Wait(1);
			Assert.False(Header.IsSpellBookOpen);

			Progress(prefs, 10, 23);
			Play.OpenFromMap(24);
			Assert.False(Header.BoosterLocks.Any(l => l.activeSelf) || Header.SpellLocks.Any(l => l.activeSelf));
			Play.Click("GameBoardHeader.ActivateBooster", "Curse");
			Assert.Equal("Curse", Header.ActiveBooster);
			Tap();
			Play.Wait(2);
			Assert.Equal(3, Scores.GetBoosterCount(0));
			Assert.True(Header.GetScore() > 0);
			int silvers = Silvers();
			Play.Click("GameBoardHeader.ActivateBooster", "Potion");
			Play.Wait(1);
			Assert.Equal(3, Scores.GetBoosterCount(1));
			Assert.Equal(silvers + 1, Silvers());
			Play.Wait(1);
			int book = 4;
			foreach (var spell in new[] { "Inferno", "Vines", "Whirlpool", "Storm" })
			{
				if (!Header.IsSpellBookOpen)
				{
					Play.Click("GameBoardHeader.OpenSpellBook");
					Play.Wait(1);
				}
				Play.Settle();
				Play.Click("GameBoardHeader.ActivateSpell", spell);
				Assert.Equal(spell, Header.ActiveBooster);
				int score = Header.GetScore();
				Tap();
				Play.Wait(4);
				Assert.Equal(--book, Scores.GetBoosterCount(2));
				Assert.True(Header.GetScore() > score, spell);
			}

			Play.Settle();
			// No spell book left: the inventory opens; 40 coins buy a Curse, 120 for a book are too many.
			Play.Click("GameBoardHeader.OpenSpellBook");
			Play.Wait(2);
			Assert.NotNull(Play.Find<Inventory>());
			Play.Click("Inventory.BuyBooster", "0");
			Play.Wait(3);
			Assert.Equal(60, ShopManager.current.GetCoins());
			Assert.Equal(4, Scores.GetBoosterCount(0));
			Assert.Equal("Curse", Header.ActiveBooster);
			Play.Click("GameBoardHeader.OpenSpellBook");
			Play.Wait(2);
			Play.Click("Inventory.BuyBooster", "4");
			Play.Wait(3);
			Assert.NotNull(Play.Find<Shop>());
			Assert.Equal(60, ShopManager.current.GetCoins());
			Assert.Equal(0, Scores.GetBoosterCount(2));
			Play.NoErrors();
		}

		// Job 10: the cleared level turns its moves into silver, saves stars and best score,
		// unlocks the next; Retry, Back to the map and Next.
		[Fact]
		public void WinSavesTheResultAndOffersRetryMapAndNext()
		{
			Play.NewPlayerInLevelOne(1);
			Play.PressPlay();
			Play.WinLevelOne(out int moves, out int scoreAtClear);
			Assert.True(moves > 0);
			Assert.Equal(0, Header.GetMovesLeft());
			int score = Header.GetScore();
			Assert.True(score > scoreAtClear);
			Assert.Equal(score, Scores.GetBestScore(1));
			Assert.Equal(Scores.GetLevelStars(1), JMUtil.DecryptInt(PlayerPrefs.GetString("level1-stars"), 0));
			Assert.Equal(2, Scores.GetLastUnlockedLevel());
			// The third star's idol reaches the header, counted out of every idol there is.
			Assert.Equal(3, Scores.GetLevelStars(1));
			Text idols = HeaderBoard.current.IdolCount;
			string before = idols.text;
			for (int i = 0; i < 10 && idols.text == before; i++)
				Play.Wait(1);
			Assert.Equal(Scores.GetIdols() + "/" + LevelFactory.GetTotalPossibleIdols(), idols.text);

			Play.Click("LevelCleared.OnRetryClicked");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.Init, GM.GameMode);
			Assert.Equal(1, GM.getLevel().LevelNumber);
			Play.PressPlay();
			Play.WinLevelOne(out moves, out scoreAtClear);
			Play.Click("LevelCleared.OnBackToMenuClicked");
			Play.WaitFor("Level Map");

			Play.Wait(1);
			Play.Click("LevelSelection.OnLevelSelect", "1");
			Play.WaitFor("GameLevel");
			Play.PressPlay();
			Play.WinLevelOne(out moves, out scoreAtClear);
			Play.Click("LevelCleared.OnNextClicked");
			Play.Wait(3);
			Assert.Equal(2, GM.getLevel().LevelNumber);
			Assert.Equal(GameManager.GameModes.Init, GM.GameMode);
			Play.NoErrors();
		}

		// Job 11: out of moves -> 5 moves for 100 coins, 5 for a video, the shop when coins are
		// short, give up -> mission failed -> retry; a bomb's or the fire's failure -> close, retry.
		[Fact]
		public void LoseOffersMovesVideoRetryAndClose()
		{
			string prefs = Play.NewPlayerInLevelOne(1);
			Progress(prefs, 1, 21);
			Play.OpenFromMap(15);
			Play.PlayOut();
			Assert.Equal(GameManager.GameModes.BuyOutOfMoves, GM.GameMode);
			Assert.False(Play.Find<OutOfMovesWatchAd>().ViewadButton.enabled);
			Play.Click("GameManager.OnOutOfMovesBuy");
			Play.Wait(3);
			Assert.Equal(0, ShopManager.current.GetCoins());
			Assert.Equal(5, Header.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Play, GM.GameMode);

			Play.PlayOut();
			MyAdRotator.StandInLoadVideo();
			Play.Wait(1.5f);
			Assert.True(Play.Find<OutOfMovesWatchAd>().ViewadButton.enabled);
			Play.Click("GameManager.OnOutOfMovesWatchAd");
			Play.Wait(3);
			Assert.Equal(1, GM.ExtraMoveVideosWatched);
			Assert.Equal(5, Header.GetMovesLeft());
			Assert.Equal(GameManager.GameModes.Play, GM.GameMode);

			Play.PlayOut();
			Play.Click("GameManager.OnOutOfMovesBuy");
			Play.Wait(3);
			Assert.NotNull(Play.Find<Shop>());
			Play.Click("GameManager.OnBackButtonPressed");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.BuyOutOfMoves, GM.GameMode);
			Play.Click("GameManager.OnOutOfMovesClose");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.MissionFailed, GM.GameMode);
			Assert.Equal("Mission Failed!", GM.MissionFailedText.text);
			Play.Click("GameManager.OnMissionFailedRetry");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.Init, GM.GameMode);
			Assert.Equal(LevelFactory.GetLevel(15).MaxMoves, Header.GetMovesLeft());

			// Level 16's bombs count down one a move (moves at least 5 s apart).
			Play.Start(prefs, 1);
			Play.OpenFromMap(16);
			Play.PlayOut(5);
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.MissionFailed, GM.GameMode);
			Assert.Equal("A bomb exploded!", GM.MissionFailedText.text);
			Play.Click("GameManager.OnMissionFailedClose");
			Play.WaitFor("Level Map");

			// Level 22's inferno spreads to its loss count of 30 cells (seed 7 set once the menu
			// runs: this board's spread needs it).
			Play.Start(prefs);
			Random.InitState(7);
			Play.OpenFromMap(22);
			Play.PlayOut();
			Assert.Equal(GameManager.GameModes.MissionFailed, GM.GameMode);
			Assert.True(Header.GetMovesLeft() > 0);
			Play.Click("GameManager.OnMissionFailedRetry");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.Init, GM.GameMode);
			Assert.Equal(22, GM.getLevel().LevelNumber);
			Play.NoErrors();
		}

		// Job 12: Escape pauses, Resume plays on; sound and music toggles; Restart; back to the map.
		[Fact]
		public void PauseResumesTogglesSoundRestartsAndLeaves()
		{
			string prefs = Play.NewPlayerInLevelOne(1);
			Progress(prefs, 1, 9);
			Play.OpenFromMap(10);
			Play.HintMove(1);
			Play.Settle();
			Host.Game.Escape();
			Play.Wait(0.1f);
			Assert.NotNull(Play.Find<PauseMenu>());
			Assert.Equal(GameManager.GameModes.Paused, GM.GameMode);
			Assert.Equal(0f, Time.timeScale);
			Play.Click("PauseMenu.Resume");
			Assert.Null(Play.Find<PauseMenu>());
			Assert.Equal(GameManager.GameModes.Play, GM.GameMode);
			Assert.Equal(1f, Time.timeScale);

			Play.Click("GameManager.OnPauseClicked");
			Play.Click("SettingsWindow.OnSoundClick");
			Play.Click("SettingsWindow.OnMusicClick");
			Assert.Equal(0, SoundManager.current.SoundVolume);
			Assert.Equal(0, SoundManager.current.MusicVolume);
			Play.Click("SettingsWindow.OnSoundClick");
			Assert.Equal(100, SoundManager.current.SoundVolume);
			Play.Click("PauseMenu.Retry");
			Host.Game.Escape(); // while the gates close: the restart goes on
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.Init, GM.GameMode);
			Assert.Equal(35, Header.GetMovesLeft());

			Play.PressPlay();
			Play.Click("GameManager.OnPauseClicked");
			Play.Click("PauseMenu.GoBackToMenu");
			Play.WaitFor("Level Map");
			Play.NoErrors();
		}

		// Level's rules: the target score, relics and lit torches hold back completion; the spread
		// count fails a level; running out of moves on a cleared board is no loss. Booster counts:
		// saved, never below 0.
		[Fact]
		public void LevelRulesAndBoosterCounts()
		{
			string prefs = Play.NewPlayerInLevelOne(1);
			Progress(prefs, 1, 1);
			Play.OpenFromMap(1);
			Assert.Equal(GameManager.GameModes.Play, GM.GameMode);
			Level level = LevelFactory.GetLevel(1);
			Assert.False(level.IsLevelCompleted());
			Header.SetMoves(0);
			Header.AddScore(level.TargetScore - Header.GetScore(), Vector3.zero, true);
			Assert.True(level.IsLevelCompleted());
			level.BananaLeft = 1;
			Assert.False(level.IsLevelCompleted());
			level.BananaLeft = 0;
			var torch = ((GameObject)Object.Instantiate(Resources.Load("Blocks/Torch"))).GetComponent<Torch>();
			torch.gameObject.SetActive(false);
			level.AddTorch(torch);
			Assert.False(level.IsLevelCompleted());
			torch.IsOn = false;
			Assert.True(level.IsLevelCompleted());

			level.SpreadCountLossCondition = 2;
			level.setLevelMapCodeAtLocation(30, 0, 0);
			Assert.False(level.IsLevelFailed());
			level.setLevelMapCodeAtLocation(33, 1, 0);
			Assert.True(level.IsLevelFailed());
			Assert.False(level.IsLevelCompleted());
			level.SpreadCountLossCondition = 0;
			Assert.False(level.IsLevelFailed());

			// The running level with its target reached and no moves left: cleared, not out of moves.
			GM.CheckNoMoreMoves();
			Assert.Equal(GameManager.GameModes.Play, GM.GameMode);
			Play.Wait(0.1f);
			Assert.Equal(GameManager.GameModes.LevelCleared, GM.GameMode);

			Scores.OnBoosterUse(2);
			Assert.Equal(3, Scores.GetBoosterCount(2));
			for (int i = 0; i < 4; i++)
				Scores.OnBoosterUse(2);
			Assert.Equal(0, Scores.GetBoosterCount(2));
			Scores.AddBooster(2, 3);
			Play.Start(prefs);
			Assert.Equal(3, Scores.GetBoosterCount(2));
			Assert.Equal(4, Scores.GetBoosterCount(0));
			Play.NoErrors();
		}
	}
}
