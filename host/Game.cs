// What the host's commands do, for Program and the tests alike: start, frames, touches, button
// clicks, the Escape key, and a text view of the running scene.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Game
	{
		public const float Frame = 1f / 60f;

		public static void Start()
		{
			Scenes.Register();
			GameLevelScene.Register();
			Prefabs.Register();
			Build.FillNewPrefabs();
			Engine.LoadSceneNow("MenuLevel");
		}

		// s seconds of frames at 1/60 s, at least one.
		public static void Wait(float s)
		{
			int frames = Math.Max(1, (int)Math.Round(s * 60f));
			for (int i = 0; i < frames; i++)
				Step();
		}

		// One frame, once the web requests on their way have their answers (at most 20 s, the
		// requests' time-out), so a reply always lands on the frame after its request.
		public static void Step()
		{
			for (int t = 0; WWW.AnyPending && t < 2000; t++)
				System.Threading.Thread.Sleep(10);
			Engine.Step(Frame);
		}

		// A fast finger: down on the cell, a cell's move in dir the next frame, up the next, then none.
		public static void Swipe(int c, int r, string dir)
		{
			Vector2 start = Point(c, r);
			Vector2 d;
			switch (dir)
			{
				case "left": d = Point(c - 1, r) - start; break;
				case "right": d = Point(c + 1, r) - start; break;
				case "up": d = Point(c, r + 1) - start; break;
				case "down": d = Point(c, r - 1) - start; break;
				default: throw new ArgumentException("direction is left, right, up or down: " + dir);
			}
			Touch(start, Vector2.zero, TouchPhase.Began);
			Touch(start + d, d, TouchPhase.Moved);
			Touch(start + d, Vector2.zero, TouchPhase.Ended);
			Input.SetTouches();
			Step();
		}

		public static void Tap(int c, int r)
		{
			Vector2 p = Point(c, r);
			Touch(p, Vector2.zero, TouchPhase.Began);
			Touch(p, Vector2.zero, TouchPhase.Ended);
			Input.SetTouches();
			Step();
		}

		static void Touch(Vector2 position, Vector2 delta, TouchPhase phase)
		{
			Input.SetTouches(new Touch { fingerId = 0, position = position, deltaPosition = delta, phase = phase });
			Step();
		}

		// The cell's screen point on the board; off the board (the menus) a grid of 100 px cells
		// around the screen's centre, so swipes there still page.
		static Vector2 Point(int c, int r)
		{
			if (SceneManager.GetActiveScene().name == "GameLevel")
				return GameLevelScene.CellToScreen(c, r);
			return new Vector2(Screen.width / 2f + c * 100f, Screen.height / 2f + r * 100f);
		}

		// What a button's onClick does: the public method Class.Method on the active scene object
		// holding that component (the newest, i.e. the window on top, when several do), arg converted to its one parameter; a returned IEnumerator runs
		// as a coroutine on that component. Then a frame.
		public static object Click(string classDotMethod, string arg = null)
		{
			int dot = classDotMethod.LastIndexOf('.');
			if (dot <= 0)
				throw new ArgumentException("click Class.Method [arg]: " + classDotMethod);
			string className = classDotMethod.Substring(0, dot), methodName = classDotMethod.Substring(dot + 1);
			Assembly game = typeof(MainMenu).Assembly;
			Type type = game.GetType(className) ?? game.GetType("Elreno." + className);
			if (type == null)
				throw new InvalidOperationException("no class " + className);
			var target = Engine.SceneObjects.Where(o => o.activeInHierarchy)
				.SelectMany(o => o.GetComponents<Component>())
				.LastOrDefault(x => type.IsInstanceOfType(x));
			if (target == null)
				throw new InvalidOperationException("no active " + className + " in scene " + SceneManager.GetActiveScene().name);
			int args = arg == null ? 0 : 1;
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args);
			if (method == null)
				throw new InvalidOperationException("no public " + className + "." + methodName + " with " + args + " argument(s)");
			object[] values = args == 0 ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
			object result;
			try
			{
				result = method.Invoke(target, values);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			var routine = result as IEnumerator;
			if (routine != null)
				((MonoBehaviour)target).StartCoroutine(routine);
			Step();
			return result;
		}

		static object Convert(string arg, Type type)
		{
			if (type == typeof(string))
				return arg;
			if (type.IsEnum)
				return Enum.Parse(type, arg, true);
			return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void Escape()
		{
			Input.PressKey(KeyCode.Escape);
			Step();
		}

		// The active scene, the text of active Text and TextMesh objects, and the board when a
		// level runs.
		public static string Show()
		{
			var sb = new StringBuilder();
			string scene = SceneManager.GetActiveScene().name;
			sb.AppendLine("scene " + scene);
			foreach (var go in Engine.SceneObjects)
			{
				if (!go.activeInHierarchy)
					continue;
				var text = go.GetComponent<Text>();
				var mesh = go.GetComponent<TextMesh>();
				string s = text != null && text.enabled ? text.text : mesh != null ? mesh.text : null;
				if (string.IsNullOrEmpty(s))
					continue;
				var parent = go.transform.parent;
				string name = parent != null ? parent.gameObject.name + "/" + go.name : go.name;
				sb.AppendLine("  " + name + ": " + s.Replace("\r", "").Replace("\n", " / "));
			}
			if (scene == "GameLevel")
				sb.AppendLine(GameLevelScene.DescribeBoard());
			return sb.ToString().TrimEnd('\n', '\r');
		}
	}
}
