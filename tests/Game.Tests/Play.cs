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
		public static string Start(string prefsFile = null)
		{
			for (int t = 0; WWW.AnyPending && t < 2000; t++)
				System.Threading.Thread.Sleep(10);
			Engine.Reset();
			foreach (var s in statics)
				s.Key.SetValue(null, Copy(s.Value));
			UnityEngine.Random.InitState(12345);
			prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
			Host.Game.Start();
			Host.Game.Wait(1);
			return prefsFile;
		}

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
			Jewel a = m.jewels[0], b = m.jewels[1];
			Host.Game.Swipe(a.column, a.row, b.column > a.column ? "right" : b.column < a.column ? "left" : b.row > a.row ? "up" : "down");
			Host.Game.Wait(wait);
			return true;
		}
	}
}
