using System;
using Elreno.Adrotator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		static string Chapters(int level = 5)
		{
			string path = Play.Returning(level, 3);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(1);
			return path;
		}

		// Job 3: a locked chapter stays shut, swipes page the covers, Escape goes home; chapter 2,
		// open once level 81 is, shows levels 81 to 99 on its Level Map, then "Coming soon", and
		// its levels play on the Deep Jungle background.
		[Fact]
		public void ChaptersPageAndOpenTheUnlockedOne()
		{
			Chapters(80);
			var ch = Play.Find<global::Chapters>();
			Play.Click("Chapters.OnChapterSelect", "2");
			Play.Wait(2);
			Assert.Equal("Chapters", Play.Scene);
			Assert.Equal(-850, ch.ChaptersListRect.anchoredPosition.x);
			Host.Game.Swipe(0, 0, "left");
			Play.Wait(2);
			Assert.Equal(-1700, ch.ChaptersListRect.anchoredPosition.x);
			Host.Game.Swipe(0, 0, "right");
			Play.Wait(2);
			Assert.Equal(-850, ch.ChaptersListRect.anchoredPosition.x);
			Host.Game.Escape();
			Play.WaitFor("MenuLevel");
			Play.Wait(2);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(1);
			Play.Click("Chapters.OnChapterSelect", "1");
			Play.Click("Chapters.OnBonusLevelSelect"); // refused while the chapter slides out
			Play.WaitFor("Level Map");
			Assert.Equal(1, LevelFactory.CurrentChapter);
			Play.Wait(2);
			var sel = Play.Find<LevelSelection>();
			Assert.Equal("81", sel.Levels[0].Find("Text").GetComponent<Text>().text);
			Assert.False(sel.ComingSoon.activeSelf);
			Host.Game.Swipe(0, 0, "left");
			Play.Wait(3);
			Assert.Equal("99", sel.Levels[2].Find("Text").GetComponent<Text>().text);
			Assert.False(sel.Levels[3].gameObject.activeSelf);
			Assert.True(sel.ComingSoon.activeSelf);
			Host.Game.Swipe(0, 0, "right");
			Play.Wait(3);
			Play.Click("LevelSelection.OnLevelSelect", "1");
			Play.WaitFor("GameLevel");
			Assert.Equal(81, GameManager.current.getLevel().LevelNumber);
			Assert.Equal("Deep Jungle(Clone)", GameManager.current.GameBackground.name);
			Play.NoErrors();
		}

		// Job 4: Escape back to Chapters; a locked level stays on the map, also after paging;
		// an unlocked one opens GameLevel with that level.
		[Fact]
		public void LevelMapOpensOnlyUnlockedLevels()
		{
			Chapters();
			Play.Click("Chapters.OnChapterSelect", "0");
			Play.WaitFor("Level Map");
			Play.Wait(2);
			Host.Game.Escape();
			Play.WaitFor("Chapters");
			Play.Wait(1);
			Play.Click("Chapters.OnChapterSelect", "0");
			Play.WaitFor("Level Map");
			Play.Wait(2);
			var sel = Play.Find<LevelSelection>();
			Play.Click("LevelSelection.OnLevelSelect", "7");
			Play.Wait(1);
			Assert.Equal("Level Map", Play.Scene);
			Host.Game.Swipe(0, 0, "left");
			Play.Wait(3);
			Assert.Equal("17", sel.Levels[0].Find("Text").GetComponent<Text>().text);
			Play.Click("LevelSelection.OnLevelSelect", "9");
			Play.Wait(1);
			Assert.Equal("Level Map", Play.Scene);
			Play.Click("LevelSelection.PreviousPage");
			Play.Wait(3);
			Play.Click("LevelSelection.OnLevelSelect", "6");
			Play.WaitFor("GameLevel");
			Assert.Equal(6, LevelFactory.CurrentLevel);
			Assert.Equal(6, GameManager.current.getLevel().LevelNumber);
			Play.NoErrors();
		}

		// Job 13: ten idols unlock bonus level 1 (and flag it in Chapters); it plays as level -1
		// and keeps its own stars and score apart from level 1's.
		[Fact]
		public void BonusLevelOpensByIdolsAndKeepsItsOwnStars()
		{
			string path = Play.NewPlayerInLevelOne();
			for (int level = 1; level <= 10; level++)
				ScoreManager.instance().OnLevelCompleted(level, 3, 2000);
			Play.Start(path);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(1);
			Assert.True(Play.Find<global::Chapters>().NewBonusLevelAlert.activeSelf);
			Play.Click("Chapters.OnBonusLevelSelect");
			Play.WaitFor("Bonus Levels");
			Play.Wait(2);
			Assert.Equal("no", PlayerPrefs.GetString("Show-New-Bonus"));
			Play.Click("BonusLevels.OnLevelSelect", "2");
			Play.Wait(1);
			Assert.Equal("Bonus Levels", Play.Scene);
			Play.Click("BonusLevels.OnLevelSelect", "1");
			Play.WaitFor("GameLevel");
			Assert.Equal(-1, LevelFactory.CurrentLevel);
			ScoreManager.instance().OnLevelCompleted(GameManager.current.getLevel().LevelNumber, 2, 3000);
			Play.Start(path);
			var sm = ScoreManager.instance();
			Assert.Equal(2, sm.GetBonusLevelStars(1));
			Assert.Equal(3000, sm.GetBonusLevelScores(1));
			Assert.Equal(3, sm.GetLevelStars(1));
			Assert.Equal(2000, sm.GetBestScore(1));
			Assert.Equal(12, sm.GetIdols());
			Play.NoErrors();
		}

		// Job 17: the sound slider and the music toggle set the volumes, Close keeps them, the
		// next start plays the menu music at the kept volume.
		[Fact]
		public void SettingsKeepTheVolumes()
		{
			string path = Play.Start();
			Play.Click("MainMenu.OnSettingsClick");
			var window = Play.Find<SettingsWindow>();
			Assert.Equal(1f, window.MusicSlider.value);
			window.SoundSlider.value = 0.4f;
			Play.Click("SettingsWindow.OnSoundVolumeChange");
			Play.Click("SettingsWindow.OnMusicClick");
			Play.Click("SettingsWindow.Close");
			Assert.False(window.gameObject.activeSelf);
			Assert.True(MainMenu.current.PlayButton.activeSelf);
			Assert.True(MainMenu.current.ConnectButton.activeSelf);
			Play.Start(path);
			Assert.Equal(40, SoundManager.current.SoundVolume);
			Assert.Equal(0, SoundManager.current.MusicVolume);
			Assert.Equal(0f, Play.Find<MenuMusic>().GetComponent<AudioSource>().volume);
			Play.Click("MainMenu.OnSettingsClick");
			Assert.Equal(0.4f, Play.Find<SettingsWindow>().SoundSlider.value, 3);
			Play.NoErrors();
		}

		// Job 20: rate us (once rated the menu shows Like instead), the like page, the promoted
		// game (hidden after its click) and the update window open their URLs.
		[Fact]
		public void LinksOpenTheirPagesAndRemember()
		{
			Play.Returning(10, 3);
			Assert.True(MainMenu.current.RateButton.activeSelf);
			Play.Click("MainMenu.OnRateClick");
			Assert.Equal("market://details?id=YOUR_ANDROID_PACKAGE_ID", Application.LastOpenedURL);
			Play.Click("MainMenu.OnLikeClick");
			Play.Wait(1.5f);
			Assert.Equal(URLManager.FacebookPageURL, Application.LastOpenedURL);
			Action news = () =>
			{
				var ad = MyAdRotator.current;
				ad.NewVersionAvailable = true;
				ad.NewGameCode = "game2";
				ad.NewGameTitle = "Another Game";
				ad.NewGameURL = "http://example.com/game2";
				ad.NewGameIcon = new Sprite();
			};
			Play.Restart(news);
			Assert.True(MenuNewGame.current.NewGameObject.activeSelf);
			Play.Click("MenuNewGame.NewGameDownload");
			Assert.Equal("http://example.com/game2", Application.LastOpenedURL);
			Assert.False(MenuNewGame.current.NewGameObject.activeSelf);
			Play.Click("UpdateManager.OnUpdateClicked");
			Assert.Equal(URLManager.GetUpdateURL(), Application.LastOpenedURL);
			Assert.False(MainMenu.current.UpdateWindow.activeSelf);
			Assert.True(MainMenu.current.PlayButton.activeSelf);
			Assert.False(MainMenu.current.RateButton.activeSelf);
			Play.Restart(news);
			Assert.False(MenuNewGame.current.NewGameObject.activeSelf);
			Play.NoErrors();
		}

		// Job 21: on iOS a remembered Game Center sign-in is tried at start; the stand-in refuses
		// it, so it is forgotten (Android leaves it), and the leaderboards button signs in again
		// without remembering the refusal as a sign-in.
		[Fact]
		public void LeaderboardsSignInOnIos()
		{
			string path = Play.Returning(3, 3);
			PlayerPrefs.SetString("GameCenterLoggedIn", "yes");
			PlayerPrefs.Save();
			Play.Start(path);
			Assert.Equal("yes", PlayerPrefs.GetString("GameCenterLoggedIn"));
			Application.platform = RuntimePlatform.IPhonePlayer;
			Play.Restart(() => { });
			Assert.Equal("no", PlayerPrefs.GetString("GameCenterLoggedIn"));
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(1);
			Play.Click("Chapters.OnLeaderboardsPressed");
			Assert.Equal("no", PlayerPrefs.GetString("GameCenterLoggedIn"));
			Play.NoErrors();
		}

		// ScoreManager's rules: completing a level unlocks the next; stars and best score are
		// each kept only when better; a 3-star level is an idol; the last level stays the last
		// unlocked and has chapter 2 (levels 81+) open, chapter 3 locked; all kept in PlayerPrefs.
		[Fact]
		public void ScoreManagerUnlocksAndKeepsTheBest()
		{
			string path = Play.NewPlayerInLevelOne();
			var sm = ScoreManager.instance();
			Assert.Equal(1, sm.GetLastUnlockedLevel());
			sm.OnLevelCompleted(1, 2, 1500);
			Assert.Equal(2, sm.GetLastUnlockedLevel());
			sm.OnLevelCompleted(1, 1, 1200);
			Assert.Equal(2, sm.GetLevelStars(1));
			Assert.Equal(1500, sm.GetBestScore(1));
			Assert.Equal(0, sm.GetIdols());
			sm.OnLevelCompleted(1, 3, 1400);
			sm.OnLevelCompleted(LevelFactory.TotalLevels, 1, 100);
			Play.Start(path);
			sm = ScoreManager.instance();
			Assert.Equal(3, sm.GetLevelStars(1));
			Assert.Equal(1500, sm.GetBestScore(1));
			Assert.Equal(1, sm.GetIdols());
			Assert.Equal(1, sm.GetChapterIdols(0));
			Assert.Equal(LevelFactory.TotalLevels, sm.GetLastUnlockedLevel());
			Assert.True(sm.IsChapterUnlocked(1));
			Assert.False(sm.IsChapterUnlocked(2));
			Play.NoErrors();
		}
	}
}
