using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ObstacleTests
	{
		// Opens level n in the GameLevel scene, presses Play and waits for a still board.
		static Level Open(int n)
		{
			Level lv = Play.LoadLevel(n);
			Play.Settle();
			Play.Wait(0.5f);
			return lv;
		}

		static string Color(Level lv, int c, int r)
		{
			Jewel j = lv.GetJewel(c, r);
			return j == null || !j.gameObject.activeInHierarchy || j.IsBomb || !j.IsMatchable() || j.PowerUp > 0 ? null : j.color;
		}

		// Swipes a plain jewel so that a match takes in a cell want accepts, and lets the board settle.
		static bool SwipeMatch(Func<int, int, bool> want, bool dryRun = false)
		{
			Level lv = GameManager.current.getLevel();
			for (int c = 0; c < lv.Columns; c++)
				for (int r = 0; r < lv.Rows; r++)
					for (int d = 0; d < 2; d++)
					{
						int c2 = c + 1 - d, r2 = r + d;
						if (Color(lv, c, r) == null || Color(lv, c2, r2) == null || lv.GetJewel(c, r).IsLocked() || lv.GetJewel(c2, r2).IsLocked())
							continue;
						Func<int, int, string> at = (x, y) => x == c && y == r ? Color(lv, c2, r2) : x == c2 && y == r2 ? Color(lv, c, r) : Color(lv, x, y);
						if (Run(at, c, r).Concat(Run(at, c2, r2)).Any(p => want(p.Key, p.Value)))
						{
							if (dryRun)
								return true;
							Host.Game.Swipe(c, r, d == 0 ? "right" : "up");
							Play.Settle();
							Play.Wait(0.5f);
							return true;
						}
					}
			return false;
		}

		// A match beside the block at (c, r), after other moves if none is there yet.
		static bool HitBeside(int c, int r)
		{
			for (int i = 0; i < 10 && !SwipeMatch((x, y) => Beside(x, y, c, r), true); i++)
				SwipeMatch((x, y) => Math.Abs(x - c) + Math.Abs(y - r) > 2);
			return SwipeMatch((x, y) => Beside(x, y, c, r));
		}

		// The cells of the lines of 3 or more through (c, r).
		static IEnumerable<KeyValuePair<int, int>> Run(Func<int, int, string> at, int c, int r)
		{
			string s = at(c, r);
			var found = new List<KeyValuePair<int, int>>();
			foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
			{
				var line = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(c, r) };
				for (int k = 1; at(c + k * dx, r + k * dy) == s; k++) line.Add(new KeyValuePair<int, int>(c + k * dx, r + k * dy));
				for (int k = 1; at(c - k * dx, r - k * dy) == s; k++) line.Add(new KeyValuePair<int, int>(c - k * dx, r - k * dy));
				if (line.Count >= 3) found.AddRange(line);
			}
			return found;
		}

		static bool Beside(int x, int y, int c, int r) => Math.Abs(x - c) + Math.Abs(y - r) == 1;

		// What map code n builds, by the name of its component (web, relic, acorn: jewel kinds).
		static string Want(int n)
		{
			if (n == 20 || n == 21 || n == 22 || n == 10 || n == 11 || n == 114 || (n >= 40 && n <= 48)) return "Crate";
			if (n == -23 || (n >= 25 && n <= 27)) return "ColorCrate";
			if ((n >= 30 && n <= 35) || (n >= 49 && n <= 51)) return "Fire";
			if (n == 52 || n == 54) return "Boulder";
			if (n >= 56 && n <= 67) return "Skull";
			if (n >= 75 && n <= 78) return "AngryWall";
			if (n >= 80 && n <= 89) return n % 2 == 0 ? "Torch" : "TorchSwitch";
			if (n >= 90 && n < 400 && n % 100 >= 90) return "Puzzle";
			if (n >= 100 && n < 310 && n % 100 < 10) return "Teleporter";
			switch (n)
			{
				case 5: case 6: case 7: return "Bomb";
				case 8: case 9: return "relic";
				case 15: return "web";
				case 16: return "acorn";
				case 17: case 18: case 1017: case 2017: case 3017: case 4017: case 5017: return "Leaves";
				case 116: return "Dirt";
				case 28: return "Bug";
				case 68: case 79: case 111: case 112: case 113: return "BlackGhost";
				case 69: case 70: case 71: return "PurpleGhost";
				case 72: case 73: return "Spider";
				case 74: return "BombGuardian";
			}
			return null;
		}

		// The kinds of what stands on a cell.
		static List<string> Have(Level lv, int c, int r)
		{
			var have = new List<string>();
			foreach (Component x in new Component[] { lv.GetBlockAtLocation(c, r) as Component, lv.GetGhostAtLocation(c, r), lv.GetLeavesAtLocation(c, r), lv.GetTeleporterAtLocation(c, r) })
				if (x != null)
				{
					have.AddRange(x.GetComponents<MonoBehaviour>().Select(b => b.GetType().Name));
					if (x.tag == "web") have.Add("web");
				}
			Jewel j = lv.GetJewel(c, r);
			if (j != null && j.gameObject.activeInHierarchy)
			{
				have.AddRange(j.GetComponents<MonoBehaviour>().Select(b => b.GetType().Name));
				if (j.IsFruit) have.Add("relic");
				if (j.IsAcorn) have.Add("acorn");
				if (j.IsBomb) have.Add("Bomb");
			}
			return have;
		}

		// Job 7: every obstacle and enemy code of the levels is built into its component when the
		// level's board is spawned, and the ropes are hung.
		[Fact]
		public void MapCodesBuildEveryKind()
		{
			var seen = new HashSet<string>();
			for (int n = 5; n <= LevelFactory.TotalLevels; n++)
			{
				int[,] map = LevelFactory.GetLevel(n).Map;
				Level lv = Open(n);
				for (int c = 0; c < lv.Columns; c++)
					for (int r = 0; r < lv.Rows; r++)
					{
						string want = Want(map[c, r]);
						if (want == null)
							continue;
						Assert.True(Have(lv, c, r).Contains(want), "level " + n + " cell " + c + "," + r + ": no " + want + " for code " + map[c, r]);
						seen.Add(want);
					}
				Assert.Equal(lv.HorizontalRopes.Count + lv.VerticalRopes.Count, Engine.SceneObjects.Count(o => o.activeInHierarchy && o.GetComponent<Rope>() != null));
				Play.NoErrors();
			}
			Assert.Equal(21, seen.Count);
		}

		static T Block<T>(int c, int r) where T : Crate => GameManager.current.getLevel().GetBlockAtLocation(c, r) as T;

		// A match beside a block hits it once: a crate breaks and frees its cell, a chain comes off
		// the crate under it, a hard rock loses one of its three lives.
		[Fact]
		public void AdjacentMatchesHitBlocks()
		{
			Level lv = Open(8);
			Crate chained = Block<Crate>(5, 5);
			Assert.NotNull(chained.Child);
			Assert.True(SwipeMatch((x, y) => Beside(x, y, 1, 6)));
			Assert.Null(Block<Crate>(1, 6));
			Assert.Equal(1, lv.getLevelMapItemAtLocation(1, 6));
			Assert.True(SwipeMatch((x, y) => Beside(x, y, 5, 5)));
			Assert.Same(chained, Block<Crate>(5, 5));
			Assert.True(chained.Child == null);

			Open(10);
			Crate rock = Block<Crate>(2, 1);
			Assert.Equal(3, rock.HitLives);
			Assert.True(HitBeside(2, 1));
			Assert.Same(rock, Block<Crate>(2, 1));
			Assert.Equal(2, rock.HitLives);
			Play.NoErrors();
		}

		static List<Crate> Fires() =>
			Engine.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<Fire>() != null).Select(o => o.GetComponent<Crate>()).ToList();

		// Fire left alone takes a jewel beside it after a move; a match beside a fire puts it out.
		[Fact]
		public void UnhitFireSpreadsAndAMatchPutsItOut()
		{
			Open(13);
			var fires = Fires();
			Assert.True(SwipeMatch((x, y) => !fires.Any(f => Math.Abs(f.column - x) + Math.Abs(f.row - y) <= 1)));
			Assert.True(Fires().Count > fires.Count);
			Assert.True(Block<Crate>(1, 2).GetComponent<Fire>() != null);
			Assert.True(SwipeMatch((x, y) => Beside(x, y, 1, 2)));
			Assert.Null(Block<Crate>(1, 2));
			Play.NoErrors();
		}

		// A bomb turned into a power-up leaves its replacement exactly on the bomb's cell, even
		// when the bomb stood off it (a bounce leaves it a little above), and the board plays on.
		[Fact]
		public void BombTurnedIntoAPowerUpLeavesItsJewelOnTheCell()
		{
			Level lv = Open(16);
			Jewel bomb = Engine.SceneObjects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Jewel>()).First(j => j != null && j.IsBomb);
			int c = bomb.column, r = bomb.row;
			bomb.MyTransform.position = new Vector3(c, r + 0.2f, bomb.MyTransform.position.z);
			bomb.SetPowerUp(1, true, false);
			Jewel jewel = lv.GetJewel(c, r);
			Assert.False(jewel.IsBomb);
			Assert.Equal(1, jewel.PowerUp);
			Assert.Equal(new[] { (float)c, r }, new[] { jewel.MyTransform.position.x, jewel.MyTransform.position.y });
			Play.Settle();
			Assert.True(Play.HintMove());
			Play.Settle();
			Assert.True(GameManager.current.IsLanded);
			Play.NoErrors();
		}

		// A match beside a switch turns its torch off, the next one on again.
		[Fact]
		public void SwitchTogglesItsTorch()
		{
			Open(20);
			Torch torch = Block<Torch>(1, 7);
			Assert.Same(torch, Block<TorchSwitch>(1, 1).TargetTorch);
			Assert.True(torch.IsOn);
			Assert.True(HitBeside(1, 1));
			Assert.False(torch.IsOn);
			Assert.True(HitBeside(1, 1));
			Assert.True(torch.IsOn);
			Assert.True(Block<Torch>(7, 7).IsOn);
			Play.NoErrors();
		}
	}
}
