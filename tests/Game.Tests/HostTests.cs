using Xunit;

namespace Game.Tests
{
	public class HostTests
	{
		// The start (issue 7): a new player goes from the menu to level 1, plays its tutorial by
		// swipes and clears it, then goes back through the Level Map and Chapters to the menu.
		[Fact]
		public void NewPlayerClearsLevelOneAndWalksBackToTheMenu()
		{
			Play.NewPlayerInLevelOne();
			Play.Wait(4);
			Play.Click("GameManager.OnObjectivesPlayClicked");
			string[][] tutorial = { new[] { "4", "4", "up" }, new[] { "6", "3", "left" } };
			int step = 0;
			for (int i = 0; i < 120 && GameManager.current.GameMode != GameManager.GameModes.LevelCleared; i++)
			{
				var hints = HintManager.current;
				if (hints != null && hints.ContinueButton.activeInHierarchy)
					Play.Click("HintManager.OnContinueButtonPressed");
				else if (GameManager.current.GameMode == GameManager.GameModes.Hint && hints != null && step < tutorial.Length && hints.HintHandObj.activeInHierarchy)
				{
					var s = tutorial[step++];
					Host.Game.Swipe(int.Parse(s[0]), int.Parse(s[1]), s[2]);
				}
				else if (!Play.HintMove())
					Play.Wait(0.5f);
			}
			Assert.Equal(GameManager.GameModes.LevelCleared, GameManager.current.GameMode);
			for (int i = 0; i < 60 && Play.Find<LevelCleared>() == null; i++)
				Play.Wait(1);
			Play.Wait(3);
			Assert.True(ScoreManager.instance().GetLevelStars(1) > 0);
			Assert.Equal(2, ScoreManager.instance().GetLastUnlockedLevel());
			Play.Click("LevelCleared.OnBackToMenuClicked");
			Play.WaitFor("Level Map");
			Play.Wait(3);
			Host.Game.Escape();
			Play.WaitFor("Chapters");
			Play.Wait(3);
			Host.Game.Escape();
			Play.WaitFor("MenuLevel");
			Play.NoErrors();
		}
	}
}
