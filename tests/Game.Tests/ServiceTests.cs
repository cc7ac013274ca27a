// The jobs that reach outside services (store, Facebook, the game server) and the rules they rest
// on. The server stand-in runs in-process on a free loopback port; the engine's WWW reaches it
// through GAME_SERVER.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
	public class ServiceTests : IDisposable
	{
		Task server;
		string overrides;

		void Serve(params string[] args)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			global::Program.Start(new[] { port.ToString(), "YOUR_API_SECRET" }.Concat(args).ToArray());
			server = Task.Run(global::Program.Serve);
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			if (server != null)
			{
				global::Program.Stop();
				server.Wait(5000);
			}
			if (overrides != null)
				File.Delete(overrides);
		}

		static bool Answered(string line)
		{
			lock (global::Program.Answered)
				return global::Program.Answered.Contains(line);
		}

		// Frames until done: the server answers in real time, and frames run faster.
		static void Until(Func<bool> done)
		{
			var clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < 10)
			{
				Play.Wait(0.05f);
				Thread.Sleep(5);
			}
			Assert.True(done());
		}

		string Overrides()
		{
			overrides = Path.Combine(Path.GetTempPath(), "overrides-" + Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(overrides, "<levels><version>7</version><level number=\"1\" score2=\"1111\" score3=\"2222\">9</level></levels>");
			return overrides;
		}

		// Job 14: on the Level Map the shop's packs go through the store: the unpaid store refuses;
		// an approved purchase adds the pack's coins and posts the verify request.
		[Fact]
		public void ShopSellsCoinsThroughTheStore()
		{
			Serve();
			string prefs = Play.NewPlayerInLevelOne();
			ScoreManager.instance().OnLevelCompleted(1, 3, 1000);
			Play.Start(prefs);
			Play.Click("MainMenu.OnPlayClick");
			Play.WaitFor("Chapters");
			Play.Wait(2);
			Play.Click("Chapters.OnChapterSelect", "0");
			Play.WaitFor("Level Map");
			Play.Wait(2);
			Play.Click("LevelMapUIManager.OpenShop");
			Play.Wait(2);
			int coins = ShopManager.current.GetCoins();
			Play.Click("Shop.BuyCoins", "0");
			Play.Wait(1);
			Assert.Equal(coins, ShopManager.current.GetCoins());

			StandInStore.ApproveNextPurchase();
			Play.Click("Shop.BuyCoins", "1");
			Until(() => ShopManager.current.GetCoins() == coins + 1200);
			Assert.True(Answered("verify 200"));
			Assert.Equal(coins + 1200, JMUtil.DecryptInt(PlayerPrefs.GetString("coins"), 0));
			Play.NoErrors();
		}

		// Job 18: Facebook connect posts the totals with the token and gets back the server's time
		// and the progress saved from another device; disconnect posts the log-out; the share
		// from the level-cleared window logs in again.
		[Fact]
		public void FacebookConnectsWithTheServer()
		{
			Serve();
			Play.Start();
			FB.StandInSetUser("1001", "token-18");
			Play.Click("MainMenu.OnConnectClick");
			Play.IntoLevelOne();
			ScoreManager.instance().OnLevelCompleted(1, 3, 1000);
			Until(() => Answered("saveprogress 200"));

			Play.Start();
			Assert.Equal(1, ScoreManager.instance().GetLastUnlockedLevel());
			FB.StandInSetUser("1001", "token-18");
			Play.Click("MainMenu.OnConnectClick");
			Until(() => ScoreManager.instance().GetLastUnlockedLevel() == 2);
			Assert.True(SessionManager.current.ServerTime > 0);
			Assert.False(MainMenu.current.ConnectButton.activeSelf);
			Assert.Equal("yes", PlayerPrefs.GetString("FacebookLogin"));

			Play.Click("MainMenu.OnSettingsClick");
			Play.Click("SettingsWindow.OnConnectClick");
			Until(() => Answered("logout 200"));
			Assert.False(SocialManager.current.IsLoggedIn());

			Play.Click("SettingsWindow.Close");
			Play.OpenFromMap(1);
			Play.WinLevelOne(out int moves, out int score);
			Play.Click("LevelCleared.OnShareClicked");
			Assert.True(SocialManager.current.IsLoggedIn());
			Play.NoErrors();
		}

		// Job 19: the override file is read, checked and applied to level 1's moves and star
		// scores; finishing the level posts the progress, which the server accepts.
		[Fact]
		public void LevelOverridesApplyAndProgressIsPosted()
		{
			Serve(Overrides(), "--level-secret", "YOUR_LEVEL_CONFIG_SECRET");
			Play.Start();
			Until(() => LevelOverrideManager.current.IsLoaded);
			Level level = Play.IntoLevelOne();
			Assert.NotEqual(9, level.DefaultMoves);
			Assert.Equal(new[] { 9, 1111, 2222 }, new[] { level.MaxMoves, level.Score2Star, level.Score3Star });
			Assert.Equal("7", level.ConfigVersion);

			ScoreManager.instance().OnLevelCompleted(1, 3, 3000);
			Until(() => Answered("saveprogress 200"));
			Play.NoErrors();
		}

		// Rule: an override file signed with another secret is not applied.
		[Fact]
		public void OverrideWithAWrongHashIsNotApplied()
		{
			Serve(Overrides(), "--level-secret", "another-secret");
			Play.Start();
			Until(() => Answered("levels 200"));
			Play.Wait(0.5f);
			Assert.False(LevelOverrideManager.current.IsLoaded);
			Level level = Play.IntoLevelOne();
			Assert.Equal(level.DefaultMoves, level.MaxMoves);
		}

		// Job 23: a gift box in the server's answer adds its coins, kept for the next start, and
		// the menu shows the gift.
		[Fact]
		public void ServerGiftAddsCoins()
		{
			Serve("--gift", "*:1200");
			string prefs = Play.Start();
			Until(() => MainMenu.current.GiftWindow.activeSelf);
			Assert.Equal("x1200", MainMenu.current.GiftAmount.text);
			Assert.Equal(1300, ShopManager.current.GetCoins());
			Play.Start(prefs);
			Assert.Equal(1300, ShopManager.current.GetCoins());
			Play.NoErrors();
		}

		// Rule: ShopManager's coin checks: 100 to start, never shown below 0, over 1000 after
		// a few seconds of play with no gift or purchase is reset, an altered total reads as 100.
		[Fact]
		public void ShopManagerChecksTheCoins()
		{
			string prefs = Play.Start();
			Assert.Equal(100, ShopManager.current.GetCoins());
			ShopManager.current.DeductCoins(150);
			Assert.Equal(0, ShopManager.current.GetCoins());
			ShopManager.current.AddCoins(2050);
			Assert.Equal(2000, ShopManager.current.GetCoins());
			Play.Start(prefs);
			Assert.Equal(0, ShopManager.current.GetCoins());

			ShopManager.current.AddCoins(500);
			string saved = PlayerPrefs.GetString("coins");
			PlayerPrefs.SetString("coins", (saved[0] == '0' ? "1" : "0") + saved.Substring(1));
			PlayerPrefs.Save();
			Play.Start(prefs);
			Assert.Equal(100, ShopManager.current.GetCoins());
		}
	}
}
