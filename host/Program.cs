// The host: plays Unity's part for the game's scripts. Reads commands from standard input, one a
// line, and prints what they show: wait S · swipe C R left|right|up|down · tap C R ·
// click Class.Method [arg] · key escape · show · quit. Each command runs at least one frame.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main()
		{
			Game.Start();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0 || w[0].StartsWith("#"))
					continue;
				if (w[0] == "quit")
					break;
				try
				{
					Run(w);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
					if (!(e is InvalidOperationException || e is ArgumentException || e is FormatException))
						Console.Error.WriteLine(e);
					Game.Step();
				}
			}
			Engine.Quit();
			return 0;
		}

		static void Run(string[] w)
		{
			switch (w[0])
			{
				case "wait":
					Game.Wait(float.Parse(Arg(w, 1), System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "swipe":
					Game.Swipe(int.Parse(Arg(w, 1)), int.Parse(Arg(w, 2)), Arg(w, 3));
					break;
				case "tap":
					Game.Tap(int.Parse(Arg(w, 1)), int.Parse(Arg(w, 2)));
					break;
				case "click":
					object r = Game.Click(Arg(w, 1), w.Length > 2 ? string.Join(" ", w, 2, w.Length - 2) : null);
					if (r != null && !(r is System.Collections.IEnumerator))
						Console.WriteLine(r);
					break;
				case "key":
					if (Arg(w, 1) != "escape")
						throw new ArgumentException("key escape is the only key");
					Game.Escape();
					break;
				case "show":
					Console.WriteLine(Game.Show());
					Game.Step();
					break;
				default:
					throw new ArgumentException("unknown command " + w[0] + " (wait, swipe, tap, click, key, show, quit)");
			}
		}

		static string Arg(string[] w, int i)
		{
			if (i >= w.Length)
				throw new ArgumentException(w[0] + ": missing argument");
			return w[i];
		}
	}
}
