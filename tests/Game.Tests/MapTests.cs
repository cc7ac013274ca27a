using System.Linq;
using Elreno.Adrotator;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MapTests
	{
		// A returning player (level 1 won with one star) goes from the menu to Chapters.
		static string OpenChapters()
		{
			string path = Play.Returning(1, 1);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(3);
			return path;
		}

		static string OpenMap()
		{
			string path = OpenChapters();
			Play.Click("Chapters.OnChapterSelect", "0");
			Play.WaitFor("Level Map");
			Play.Wait(2);
			return path;
		}

		// A mouse press on the named object, where DailySpin looks for it (Physics2D.OverlapPoint).
		static void Press(string name)
		{
			var go = Engine.SceneObjects.Last(x => x.name == name && x.activeInHierarchy);
			Input.SetMouse(Camera.main.WorldToScreenPoint(go.transform.position), true);
			Play.Wait(0.02f);
		}

		// Coins and boosters: what a prize adds to.
		static int Wealth() =>
			ShopManager.current.GetCoins() + Enumerable.Range(0, 5).Sum(i => ScoreManager.instance().GetBoosterCount(i));

		// Job 15: free once the server's time is known, then 50 coins a spin; prizes saved.
		[Fact]
		public void DailySpinIsFreeOnceADayThenCosts50Coins()
		{
			string path = OpenMap();
			SessionManager.current.SetServerTime(1700000000); // what the server's log-in answer sets
			Play.Click("LevelMapUIManager.OpenSpin");
			Play.Wait(4);
			var spin = Play.Find<DailySpin>();
			Assert.True(spin.SpinButtons[0].activeSelf);
			int wealth = Wealth();
			Press("SpinButton");
			Play.Wait(4);
			Press("SpinButton"); // stop
			Play.Wait(20);
			Assert.True(Wealth() > wealth);
			Assert.Equal(1, JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-spins"), 0));
			Assert.True(spin.SpinButtons[2].activeSelf);

			int coins = ShopManager.current.GetCoins();
			Press("SpinButton");
			Play.Wait(1);
			Assert.Equal(coins - 50, ShopManager.current.GetCoins());
			Play.Wait(3);
			Press("SpinButton");
			Play.Wait(20);
			Press("CloseSpin");
			Play.Wait(5);
			Assert.Null(Play.Find<DailySpin>());
			Assert.True(Play.Find<LevelMapUIManager>().ReturnButton.activeSelf);
			Play.NoErrors();

			wealth = Wealth();
			Play.Start(path);
			Assert.Equal(wealth, Wealth());
		}

		// Job 16: a spin earned on the timer turns the wheel only after a watched video; the wheel
		// shown again starts from rest; its top gives any of its boosters.
		[Fact]
		public void MysteryWheelSpinsAfterAWatchedVideo()
		{
			OpenChapters();
			var session = SessionManager.current;
			session.SpinTimer = 1; // the timer's last second
			Play.Wait(1.5f);
			Assert.Equal(2, session.FreeReadySpins);
			Play.Click("Chapters.OnMysteryWheelPressed");
			Play.Wait(3);
			int wealth = Wealth();
			Play.Click("SpinningWheel.Spin");
			Play.Wait(3);
			Assert.Equal(2, session.FreeReadySpins); // no video loaded: no spin

			MyAdRotator.StandInLoadVideo();
			Play.Wait(1);
			Play.Click("SpinningWheel.Spin");
			Play.Wait(20);
			Assert.Equal(1, session.FreeReadySpins);
			Assert.Equal(1, session.LifeTimeAdViews);
			Assert.True(Wealth() > wealth);

			// Shown again after being hidden, the wheel starts from rest. (Closing only slides the
			// panel away, so it is hidden here as Unity hides a window: SetActive(false); the
			// game's SlideIn activates it again.)
			var wheel = Play.Find<SpinningWheel>();
			Assert.False(wheel.WheelRect.rotation == Quaternion.identity);
			Play.Click("Chapters.OnBackButtonPressed");
			Play.Wait(4);
			wheel.gameObject.SetActive(false);
			Play.Click("Chapters.OnMysteryWheelPressed");
			Play.Wait(3);
			Assert.True(wheel.gameObject.activeSelf);
			Assert.True(wheel.WheelRect.rotation == Quaternion.identity);

			// The top of the wheel draws any of the three boosters; this seed stops it there and
			// draws the last.
			MyAdRotator.StandInLoadVideo();
			Play.Wait(1);
			int last = ScoreManager.instance().GetBoosterCount(2);
			Random.InitState(130);
			Play.Click("SpinningWheel.Spin");
			Play.Wait(20);
			Assert.Equal(last + 1, ScoreManager.instance().GetBoosterCount(2));
			Play.NoErrors();
		}

		// Job 22: the map's windows (shop, video reward, invite), its panning, and every cut-scene.
		[Fact]
		public void MapWindowsAndCutScenes()
		{
			OpenMap();
			var ui = Play.Find<LevelMapUIManager>();
			Play.Click("LevelMapUIManager.OpenShop");
			Play.Wait(3);
			Assert.True(Shop.IsShopActive);
			Assert.False(ui.UICanvas.activeSelf);
			Play.Click("DroppingWindow.MoveUp");
			Play.Wait(4);
			Assert.False(Shop.IsShopActive);
			Assert.True(ui.UICanvas.activeSelf);

			MyAdRotator.StandInLoadVideo();
			Play.Wait(2);
			Assert.True(ui.ViewAdButton.activeSelf);
			int coins = ShopManager.current.GetCoins();
			Play.Click("LevelMapUIManager.PlayVideoAd");
			Play.Wait(5);
			Assert.Equal(coins + 5, ShopManager.current.GetCoins());
			Assert.Equal(1, SessionManager.current.LifeTimeAdViews);

			Vector3 camera = Camera.main.transform.position;
			Host.Game.Swipe(0, 0, "up");
			Play.Wait(1);
			Assert.NotEqual(camera, Camera.main.transform.position);

			foreach (string name in new[] { "Crusty", "Roger", "LittlePete", "RogerGem", "MrWeb", "Explorer",
				"ExplorerGateOpen", "MysteryCaveLava", "Skeleton", "Simon", "Wizard" })
			{
				SceneManager.LoadScene("Level Map");
				Play.Wait(0.5f);
				Play.Click("Dialogue.ShowIntro", name);
				Play.Wait(0.7f);
				var dialogue = Play.Find<Dialogue>();
				Assert.NotEqual("", dialogue.Text.text);
				Assert.Contains(Engine.SceneObjects, o => o.GetComponent<Captain>() != null);
				Play.Wait(40);
				Assert.Null(Play.Find<Dialogue>());
			}
			Play.NoErrors();
		}

		// SessionManager's spin timing: the daily spin's once-a-day rule from the server's time, and
		// the wheel's spins earned on its timer, both kept across sessions.
		[Fact]
		public void SpinTimingRules()
		{
			string path = Play.Start();
			var s = SessionManager.current;
			Assert.False(s.IsFreeSpinReady()); // server time unknown
			Assert.Equal(24 * 3600 - 1, s.GetTimeToNextSpin());
			s.SetServerTime(12345); // not a time: ignored
			Assert.False(s.IsFreeSpinInit());
			s.SetServerTime(1700000000);
			Assert.True(s.IsFreeSpinReady());
			s.OnSpin(true);
			Assert.False(s.IsFreeSpinReady());
			Assert.InRange(s.GetTimeToNextSpin(), 24 * 3600 - 10, 24 * 3600 - 1);

			Assert.Equal(0, s.FreeReadySpins);
			s.SpinTimer = 2;
			Play.Wait(2.5f);
			Assert.Equal(2, s.FreeReadySpins);
			s.FreeReadySpins = 0; // both spent: the timer starts again
			Play.Wait(0.1f);
			Assert.InRange(s.SpinTimer, 590f, 600f);
			s.SaveData();

			Play.Start(path);
			s = SessionManager.current;
			Assert.InRange(s.SpinTimer, 580f, 600f);
			s.SetServerTime(1700000000 + 3600); // an hour later
			Assert.False(s.IsFreeSpinReady());
			s.SetServerTime(1700000000 + 24 * 3600); // the next day
			Assert.True(s.IsFreeSpinReady());
			Play.NoErrors();
		}
	}
}
