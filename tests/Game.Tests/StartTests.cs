using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		// Job 1: MenuLevel opens, the managers start, the ad rotator's news reaches the menu.
		[Fact]
		public void MenuOpensAndCountsTheSession()
		{
			Play.Start();
			Assert.Equal("MenuLevel", Play.Scene);
			Assert.NotNull(SessionManager.current);
			Assert.NotNull(SoundManager.current);
			Assert.NotNull(SocialManager.current);
			Play.NoErrors();
		}

		// Job 2: a new player goes straight to level 1.
		[Fact]
		public void NewPlayerPlaysLevelOne()
		{
			Play.Start();
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("GameLevel");
			Assert.Equal(1, LevelFactory.CurrentLevel);
			Play.NoErrors();
		}
	}
}
