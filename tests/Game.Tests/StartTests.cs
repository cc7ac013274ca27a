using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// The highest the rect goes over a little more than one bob.
		static float Top(RectTransform rect)
		{
			float top = float.MinValue;
			for (int i = 0; i < 70; i++)
			{
				Play.Wait(1 / 60f);
				top = System.Math.Max(top, rect.anchoredPosition.y);
			}
			return top;
		}

		// Job 1: MenuLevel opens, the managers start, each start counts a session, the ad
		// rotator's news reaches the menu (a new version opens the update window); the logo bobs
		// about its place.
		[Fact]
		public void MenuOpensAndCountsTheSession()
		{
			string path = Play.Start();
			Assert.Equal("MenuLevel", Play.Scene);
			Assert.Equal(1, PlayerPrefs.GetInt("totalsessions"));
			var logo = Play.Find<FloatingUI>().GetComponent<RectTransform>();
			float first = Top(logo);
			Play.Wait(30);
			Assert.InRange(Top(logo), first - 1, first + 1);
			Play.NoErrors();
			Play.Start(path);
			Assert.Equal(2, PlayerPrefs.GetInt("totalsessions"));
			Play.Restart(() => Elreno.Adrotator.MyAdRotator.current.NewVersionAvailable = true);
			Assert.True(MainMenu.current.UpdateWindow.activeSelf);
			Assert.False(MainMenu.current.PlayButton.activeSelf);
			Play.NoErrors();
		}

		// Job 2: a new player goes straight to level 1, a returning one to Chapters.
		[Fact]
		public void NewPlayerPlaysLevelOne()
		{
			Play.NewPlayerInLevelOne();
			Assert.Equal(1, LevelFactory.CurrentLevel);
			Assert.Equal(1, GameManager.current.getLevel().LevelNumber);
			Play.NoErrors();
			Play.Returning(1, 2);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.NoErrors();
		}
	}
}
