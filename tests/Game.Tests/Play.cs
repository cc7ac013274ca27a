// Starts the game as the host does, each test as if in a fresh process: the engine reset, every
// static field of the game and of the stand-ins back to its first value, a new PlayerPrefs file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class Play
	{
		static readonly List<KeyValuePair<FieldInfo, object>> statics = Snapshot();

		static List<KeyValuePair<FieldInfo, object>> Snapshot()
		{
			var list = new List<KeyValuePair<FieldInfo, object>>();
			foreach (var asm in new[] { typeof(GameManager).Assembly, typeof(Engine).Assembly, typeof(Build).Assembly })
				foreach (var t in asm.GetTypes().Where(t => !t.ContainsGenericParameters))
					foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly)
							list.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			return list;
		}

		static object Copy(object value)
		{
			var array = value as Array;
			return array != null ? array.Clone() : value;
		}

		// A new player (or the player whose PlayerPrefs file is given) starts the game: MenuLevel.
		// The engine's random numbers are seeded first, so boards and spreads repeat.
		public static string Start(string prefsFile = null, int seed = 12345)
		{
			for (int t = 0; WWW.AnyPending && t < 2000; t++)
				System.Threading.Thread.Sleep(10);
			Engine.Reset();
			foreach (var s in statics)
				s.Key.SetValue(null, Copy(s.Value));
			UnityEngine.Random.InitState(seed);
			prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
			Host.Game.Start();
			Host.Game.Wait(1);
			return prefsFile;
		}

		// A returning player: the given levels cleared with those stars (level, stars pairs),
		// stored by the game's own progress restore, then the game started again.
		public static string Returning(params int[] levelStars)
		{
			string path = Start();
			string data = string.Empty;
			for (int i = 0; i < levelStars.Length; i += 2)
				data += JMUtil.EncryptInt(levelStars[i]) + "," + JMUtil.EncryptInt(levelStars[i + 1]) + "," + JMUtil.EncryptInt(1000) + "-";
			ScoreManager.instance().RestoreProgress(data);
			Start(path);
			return path;
		}

		// The game started again on the same PlayerPrefs with something set up before the
		// scene's Start runs (the ad rotator's news, the platform).
		public static void Restart(Action before)
		{
			Engine.Reset();
			Host.Game.Start();
			before();
			Wait(1);
		}

		// Play on the menu of a player with no level cleared: level 1.
		public static Level IntoLevelOne()
		{
			Click("MainMenu.OnPlayClick");
			WaitFor("GameLevel");
			return GameManager.current.getLevel();
		}

		// A new player starts the game and goes into level 1.
		public static string NewPlayerInLevelOne(int seed = 12345)
		{
			string prefs = Start(null, seed);
			IntoLevelOne();
			return prefs;
		}

		// Loads the GameLevel scene straight with level n (level done cleared first, through
		// level 1, so n is the last unlocked level when done is n - 1 and its tutorial runs),
		// then presses Play on the objectives window. The random numbers are seeded again just
		// before the load, so the board does not depend on what ran before it.
		public static Level LoadLevel(int n, int done = 0)
		{
			if (done > 0)
			{
				NewPlayerInLevelOne();
				ScoreManager.instance().OnLevelCompleted(done, 3, 5000);
			}
			else
				Start();
			UnityEngine.Random.InitState(12345);
			LevelFactory.CurrentLevel = n;
			SceneManager.LoadScene("GameLevel");
			PressPlay();
			return GameManager.current.getLevel();
		}

		// Menu -> Chapters -> Level Map (paging to the level's page) -> level n, then Play on the
		// objectives window.
		public static void OpenFromMap(int n)
		{
			Click("MainMenu.OnPlayClick");
			WaitFor("Chapters");
			Wait(1);
			Click("Chapters.OnChapterSelect", "0");
			WaitFor("Level Map");
			Wait(1);
			for (int page = (ScoreManager.instance().GetLastUnlockedLevel() - 1) / 16; page > (n - 1) / 16; page--)
			{
				Click("LevelSelection.PreviousPage");
				Wait(1);
			}
			Click("LevelSelection.OnLevelSelect", ((n - 1) % 16 + 1).ToString());
			WaitFor("GameLevel");
			Assert.Equal(n, GameManager.current.getLevel().LevelNumber);
			PressPlay();
		}

		// Play on the level's objectives window.
		public static void PressPlay()
		{
			Wait(1);
			Click("GameManager.OnObjectivesPlayClicked");
			Wait(4);
		}

		// Waits until the board is still and takes a move, at most 10 s.
		public static void Settle()
		{
			var gm = GameManager.current;
			for (int i = 0; i < 100 && !(gm.IsLanded && gm.AllowMove && PoolManager.current.AllJewelsLanded()); i++)
				Wait(0.1f);
		}

		// Plays as a player does until the level leaves play: the tutorial's Continue and the move
		// its hand shows, else the game's own hint.
		public static void PlayOut(float pause = 0)
		{
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			FieldInfo target = typeof(HintManager).GetField("targetJewel", flags), dest = typeof(HintManager).GetField("destinationJewel", flags);
			for (int i = 0; i < 80; i++)
			{
				if (GameManager.current.GameMode == GameManager.GameModes.Hint)
				{
					var hm = HintManager.current;
					if (hm.ContinueButton.activeInHierarchy)
						Click("HintManager.OnContinueButtonPressed");
					else if (target.GetValue(hm) != null && GameManager.current.IsLanded)
						Move((Jewel)target.GetValue(hm), (Jewel)dest.GetValue(hm));
					Wait(1);
				}
				else if (GameManager.current.GameMode == GameManager.GameModes.Play)
				{
					Match m = GameManager.current.getLevel().GetHint();
					if (m.length > 1)
						Move(m.jewels[0], m.jewels[1]);
					else
						Wait(1);
					Wait(pause);
				}
				else
					break;
			}
			Wait(3);
		}

		// A swipe of a toward b, then the board left to settle.
		public static void Move(Jewel a, Jewel b)
		{
			Swipe(a, b);
			Wait(0.5f);
			Settle();
		}

		// Plays level 1 to its clear and waits for the level-cleared window to finish counting.
		public static void WinLevelOne(out int movesAtClear, out int scoreAtClear)
		{
			PlayOut();
			Assert.Equal(GameManager.GameModes.LevelCleared, GameManager.current.GameMode);
			movesAtClear = GameManager.current.getLevel().MovesLeft;
			scoreAtClear = GameManager.current.getLevel().PreScores;
			for (int i = 0; i < 30 && Find<LevelCleared>() == null; i++)
				Wait(1);
			Wait(4);
			Assert.NotNull(Find<LevelCleared>());
		}

		// A swipe of jewel a toward its neighbour b.
		public static void Swipe(Jewel a, Jewel b) =>
			Host.Game.Swipe(a.column, a.row, b.column > a.column ? "right" : b.column < a.column ? "left" : b.row > a.row ? "up" : "down");

		public static string Scene => SceneManager.GetActiveScene().name;

		public static void Wait(float s) => Host.Game.Wait(s);

		public static object Click(string classDotMethod, string arg = null) => Host.Game.Click(classDotMethod, arg);

		// Waits until the scene is the one named, at most s seconds.
		public static void WaitFor(string scene, float s = 10)
		{
			for (float t = 0; t < s && Scene != scene; t += 0.1f)
				Host.Game.Wait(0.1f);
			Assert.Equal(scene, Scene);
		}

		public static T Find<T>() where T : Component =>
			Engine.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);

		public static void NoErrors() => Assert.Empty(Engine.Errors);

		// Swipes the move the game's own hint finds (Level.GetHint); false when the level is not in
		// play or has no move.
		public static bool HintMove(float wait = 2.5f)
		{
			var gm = GameManager.current;
			if (gm == null || gm.GameMode != GameManager.GameModes.Play)
				return false;
			var m = gm.getLevel().GetHint();
			if (m.length < 2)
				return false;
			Swipe(m.jewels[0], m.jewels[1]);
			Host.Game.Wait(wait);
			return true;
		}
	}
}
