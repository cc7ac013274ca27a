// The game board's prefabs: jewels, blockers, enemies and effects that GameManager, PoolManager and
// the board scripts instantiate, and the Resources paths they load (Background/*, Blocks/*, Puzzles/*).
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds the board's prefabs in code: each builder makes a root through Root, hangs sprite,
	/// particle and body children under it, and ends with Done. The public getters go through Get,
	/// so every later call for the same key returns the object made by the first call.
	/// </summary>
	public static class BoardPrefabs
	{
		// PoolManager's colour order; jewel prefabs, shatters and silver beams are indexed by it.
		public static readonly string[] Colors = { "blue", "red", "green", "pink", "yellow", "white" };

		// The backgrounds GameManager.StartGame loads by level range.
		public static readonly string[] Backgrounds = { "Secret Path", "Deep Jungle", "Ancient Gate", "Lost Temple", "Bonus Levels" };

		// ResourceManager.LoadPuzzle's names, by PuzzleType.
		static readonly string[] Puzzles = { "Ship", "Skull", "Chest", "Dagger", "Sword", "Crate", "Fire", "Inferno", "Switch", "GemPuzzle",
			"MysteryPuzzle", "SwitchSmall", "SkullReplace", "Ghost", "Bat", "MysteryPuzzle2", "MysteryPuzzle3" };

		// A falling piece's pull. Strong enough that a landing bounce (1.1 up) turns back within the
		// frame, so a settled piece always rests exactly on its cell.
		static readonly Vector3 Gravity = new Vector3(0f, -80f, 0f);

		/// <summary>
		/// Cache behind Get, keyed by prefab name. All getters share it, so two getters passing the
		/// same key get one object, whichever builder ran first.
		/// </summary>
		static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

		/// <summary>
		/// Must run before any Resources load of a Blocks, Puzzles or Background path, since those
		/// paths exist only once registered here.
		/// </summary>
		public static void Register()
		{
			// Tested for null: a piece is chained only when Child is set, an orb only has a star.
			Placeholders.LeaveNull.Add("Puzzle.Child");
			// Both names are added before the Register calls below start building prefabs through
			// Done.
			Placeholders.LeaveNull.Add("Jewel.OrbStar");
			// Each background is a bare sprite prefab registered as Background/ plus its name, for
			// example Background/Deep Jungle.
			foreach (string name in Backgrounds)
				Resources.Register("Background/" + name, Plain(name));

			// Soft rocks take 2 hits and hard rocks 3. Rock also lets a match in a neighbouring
			// cell hit them.
			Resources.Register("Blocks/SoftRock", Rock("SoftRock", 2));
			Resources.Register("Blocks/HardRock", Rock("HardRock", 3));
			// Boulders use the same hit counts as rocks: 2 for soft and 3 for hard.
			Resources.Register("Blocks/SoftBoulder", Boulder("SoftBoulder", 2));
			Resources.Register("Blocks/HardBoulder", Boulder("HardBoulder", 3));
			// All four skulls take 2 hits. Every name but Skull makes the piece a fire skull.
			Resources.Register("Blocks/Skull", Skull("Skull"));
			Resources.Register("Blocks/FireSkull", Skull("FireSkull"));
			Resources.Register("Blocks/InfernoSkull", Skull("InfernoSkull"));
			Resources.Register("Blocks/BlazeSkull", Skull("BlazeSkull"));
			// The wall takes 2 hits and the rock 3. Each starts at full lives, which are also its
			// MaxLives.
			Resources.Register("Blocks/AngryWall", AngryWall("AngryWall", 2));
			Resources.Register("Blocks/AngryRock", AngryWall("AngryRock", 3));
			Resources.Register("Blocks/Flower", Rock("Flower", 2));
			Resources.Register("Blocks/Torch", Torch());
			// Cached under the key Switch, so this block and every switch puzzle's SwitchPrefab
			// are one object.
			Resources.Register("Blocks/Switch", Get("Switch", Switch));
			Resources.Register("Blocks/BlackGhost", BlackGhost());
			// Same builder for both; only the object name differs.
			Resources.Register("Blocks/FireGuardian", PurpleGhost("FireGuardian"));
			Resources.Register("Blocks/PurpleGhost", PurpleGhost("PurpleGhost"));
			Resources.Register("Blocks/WanderingSpider", Spider());
			Resources.Register("Blocks/BombGuardian", BombGuardian());
			Resources.Register("Blocks/Bug", Bug());

			// One prefab per entry in Puzzles, seventeen in all, registered as Puzzles/ plus the
			// name.
			for (int i = 0; i < Puzzles.Length; i++)
				Resources.Register("Puzzles/" + Puzzles[i], Puzzle(Puzzles[i]));
		}

		// ---- prefabs held by GameManager, PoolManager and HintManager fields ----

		public static GameObject[] JewelPrefabs()
		{
			// Six colour jewels in Colors order, then the orb. With the current arrays the orb
			// sits at index 6.
			var list = new List<GameObject>();
			foreach (string color in Colors)
				list.Add(Get("Jewel " + color, () => Jewel(color)));
			list.Add(Get("Jewel orb", Orb));
			return list.ToArray();
		}

		public static GameObject Bomb() { return Get("Bomb", BombJewel); }
		/// <summary>
		/// The fruit is cached and named Relic, tagged relic, and gets its IsFruit field set. The
		/// acorn works the same way with IsAcorn.
		/// </summary>
		public static GameObject Fruit() { return Get("Relic", () => Special("Relic", "relic", "IsFruit")); }
		public static GameObject Acorn() { return Get("Acorn", () => Special("Acorn", "acorn", "IsAcorn")); }
		public static GameObject Dirt() { return Get("Dirt", DirtJewel); }

		/// <summary>
		/// Index 0 is a one-hit crate that neighbouring matches can hit; index 1 is the colour
		/// crate.
		/// </summary>
		public static GameObject[] CratePrefabs() { return new[] { Get("Crate", () => Beside(Crate("Crate", 1))), Get("ColorCrate", ColorCrate) }; }
		/// <summary>
		/// The order is chain, chain lock, then bamboo, a one-hit crate.
		/// </summary>
		public static GameObject[] ChainPrefabs() { return new[] { Chain(), ChainLock(), Get("Bamboo", () => Crate("Bamboo", 1)) }; }
		/// <summary>
		/// Inferno is built with fast spread and Blaze as a blaze; plain Fire has neither.
		/// </summary>
		public static GameObject[] FirePrefabs() { return new[] { Get("Fire", () => Fire("Fire", false, false)), Get("Inferno", () => Fire("Inferno", true, false)), Get("Blaze", () => Fire("Blaze", false, true)) }; }
		/// <summary>
		/// Green leaves take 1 hit, brown leaves 2.
		/// </summary>
		public static GameObject[] LeavePrefabs() { return new[] { Get("Leaves", () => Leaves("Leaves", 1)), Get("BrownLeaves", () => Leaves("BrownLeaves", 2)) }; }
		/// <summary>
		/// The In teleporter is built with IsDown true, the Out one with false.
		/// </summary>
		public static GameObject[] TeleporterPrefabs() { return new[] { Get("TeleporterIn", () => Teleporter("TeleporterIn", true)), Get("TeleporterOut", () => Teleporter("TeleporterOut", false)) }; }
		/// <summary>
		/// A one-hit crate that differs from the others only by its web tag.
		/// </summary>
		public static GameObject Web() { return Get("Web", () => { var go = Crate("Web", 1); go.tag = "web"; return go; }); }
		public static GameObject Rope() { return Get("Rope", RopePrefab); }
		public static GameObject[] CellBackgrounds() { return new[] { Get("Cell 0", () => Plain("Cell 0")), Get("Cell 1", () => Plain("Cell 1")) }; }
		public static GameObject CellOverGround() { return Get("CellOverGround", () => Plain("CellOverGround")); }

		// Effects PoolManager keeps in pools; a pooled effect hides itself when done.
		public static GameObject Effect(string name, float seconds) { return Get(name, () => EffectPrefab(name, seconds, null)); }

		/// <summary>
		/// Seven entries: the six colours in Colors order, each tagged with its colour, then an
		/// acorn shatter. Each hides itself after 0.6 s.
		/// </summary>
		public static GameObject[] Shatters()
		{
			var list = new List<GameObject>();
			foreach (string color in Colors)
				list.Add(Get("Shatter " + color, () => EffectPrefab("Shatter " + color, 0.6f, color)));
			list.Add(Get("Shatter acorn", () => EffectPrefab("Shatter acorn", 0.6f, "acorn")));
			return list.ToArray();
		}

		/// <summary>
		/// One beam per colour in Colors order, each hiding after 0.5 s. They also get an Animator,
		/// which the other effects do not have.
		/// </summary>
		public static GameObject[] SilverExplosions()
		{
			var list = new List<GameObject>();
			foreach (string color in Colors)
				list.Add(Get("SilverBeam " + color, () =>
				{
					var go = EffectPrefab("SilverBeam " + color, 0.5f, color);
					Build.Add<Animator>(go);
					return go;
				}));
			return list.ToArray();
		}

		// Attached to a jewel while it holds a power-up; Jewel hides it.
		public static GameObject Attachment(string name) { return Get(name, () => Plain(name)); }

		public static GameObject JewelScore()
		{
			return Get("JewelScore", () =>
			{
				// The root has no sprite of its own; the score is drawn by the TextMesh on its
				// Text child.
				var go = Root("JewelScore");
				var score = Build.Add<JewelScore>(go);
				score.ScoreText = Build.Add<TextMesh>(Build.Child(go, "Text"));
				return Done(go);
			});
		}

		public static GameObject FireBooster(string name)
		{
			return Get(name, () =>
			{
				// A root particle system with a FireBooster on it. It is cached by name, so each
				// distinct name gives its own prefab.
				var go = Root(name);
				Particles(go);
				Build.Add<FireBooster>(go);
				return Done(go);
			});
		}

		public static GameObject StormBooster()
		{
			return Get("StormBooster", () =>
			{
				var go = Root("StormBooster");
				Particles(go);
				Build.Add<StormBooster>(go);
				return Done(go);
			});
		}

		public static GameObject Thunderbolt()
		{
			return Get("Thunderbolt", () =>
			{
				// The effect hides itself after 1 s. The ThunderBolt's single particle entry is
				// the active Bolt child.
				var go = EffectPrefab("Thunderbolt", 1f, null);
				Build.Add<ThunderBolt>(go).Particles = new[] { Fx(go, "Bolt", true) };
				return go;
			});
		}

		// ---- jewels ----

		static GameObject Jewel(string color)
		{
			// The root is tagged with the colour before JewelParts runs, because JewelParts copies
			// the tag into jewel.color.
			var go = Root("Jewel " + color, color);
			Build.Add<SpriteRenderer>(go);
			var jewel = Build.Add<Jewel>(go);
			JewelParts(go, jewel);
			return Done(go);
		}

		static void JewelParts(GameObject go, Jewel jewel)
		{
			jewel.color = go.tag;
			jewel.gravity = Gravity;
			// The gold and both silver overlays start inactive, so a new jewel shows none of them.
			jewel.Gold = Sprite(go, "Gold", false);
			jewel.HorizontalSilver = Sprite(go, "HorizontalSilver", false);
			jewel.VerticalSilver = Sprite(go, "VerticalSilver", false);
		}

		static GameObject Orb()
		{
			var go = Root("Jewel orb", "orb");
			Build.Add<SpriteRenderer>(go);
			var jewel = Build.Add<Jewel>(go);
			jewel.color = "orb";
			jewel.gravity = Gravity;
			// Only the star starts active; the orb effect child is built inactive.
			jewel.OrbStar = Sprite(go, "OrbStar", true).transform;
			jewel.OrbEffect = Fx(go, "OrbEffect", false);
			return Done(go);
		}

		// Relic (fruit) and acorn: jewels that never match.
		static GameObject Special(string name, string tag, string flag)
		{
			var go = Root(name, tag);
			Build.Add<SpriteRenderer>(go);
			var jewel = Build.Add<Jewel>(go);
			jewel.color = tag;
			jewel.gravity = Gravity;
			// The flag is set by reflection on a public field of Jewel. A name that is no such
			// field makes GetField return null and SetValue throw.
			typeof(Jewel).GetField(flag).SetValue(jewel, true);
			return Done(go);
		}

		static GameObject DirtJewel()
		{
			var go = Root("Dirt", "dirt");
			Build.Add<SpriteRenderer>(go);
			var dirt = Build.Add<Dirt>(go);
			dirt.color = "dirt";
			dirt.IsDirt = true;
			dirt.gravity = Gravity;
			// Sixteen empty dust-sprite slots. The Dust child starts active, while Crack and the
			// destroy effect start hidden.
			dirt.DustSprites = new Sprite[16];
			dirt.dustSpriteRenderer = Sprite(go, "Dust", true).GetComponent<SpriteRenderer>();
			dirt.Crack = Sprite(go, "Crack", false);
			dirt.DestroyEffect = Fx(go, "DestroyEffect", false);
			// The destroy effect hides itself 1 s after it is turned on.
			Ends(dirt.DestroyEffect, 1f);
			return Done(go);
		}

		// A jewel with a Bomb: PoolManager sets its colour (tag) when it is placed.
		static GameObject BombJewel()
		{
			// No tag and no jewel colour are set here.
			var go = Root("Bomb");
			var sprite = Build.Add<SpriteRenderer>(go);
			var jewel = Build.Add<Jewel>(go);
			jewel.gravity = Gravity;
			var bomb = Build.Add<Bomb>(go);
			bomb.spriteRenderer = sprite;
			// Six empty bomb-sprite slots and ten digit slots, one per decimal digit.
			bomb.BombSprites = new Sprite[6];
			bomb.FuesParts = new[] { Sprite(go, "Fuse 1", false), Sprite(go, "Fuse 2", false) };
			bomb.Sparkle = Sprite(go, "Sparkle", false);
			// The counter starts hidden. Under it, the single-digit renderer starts active and the
			// tens and units renderers start inactive.
			bomb.Counter = Build.Child(go, "Counter", false);
			bomb.Digits = new Sprite[10];
			bomb.SingleDigit = Sprite(bomb.Counter, "Digit", true).GetComponent<SpriteRenderer>();
			bomb.DoubleDigits = new[] { Sprite(bomb.Counter, "Tens", false).GetComponent<SpriteRenderer>(), Sprite(bomb.Counter, "Units", false).GetComponent<SpriteRenderer>() };
			// Cached by key, so every bomb prefab shares one explosion prefab: a particle root
			// with three particle children that hides after 2 s.
			bomb.ExplosionEffectPrefab = Get("BombExplosion", () => ParticlePrefab("BombExplosion", 2f, 3));
			return Done(go);
		}

		// ---- blocks ----

		// A block that breaks after lives hits, with chain and chain-lock prefabs to add.
		static GameObject Crate(string name, int lives)
		{
			// An untagged root whose sprite and hit state are filled in by CrateParts.
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var crate = Build.Add<Crate>(go);
			CrateParts(go, crate, lives);
			return Done(go);
		}

		static void CrateParts(GameObject go, Crate crate, int lives)
		{
			crate.spriteRenderer = go.GetComponent<SpriteRenderer>();
			// Lives sets both the hit count and the number of hit-sprite slots. HardRock, for
			// example, gets HitLives 3 and three empty HitSprites.
			crate.HitLives = lives;
			crate.HitSprites = new Sprite[lives];
			crate.AddDust = true;
			// Every crate-type piece gets its own hidden break effect child with three flying
			// bits.
			crate.BreakEffect = BreakEffect(go);
			// Without this test, building Chain would call Chain again through CrateParts before
			// Get had cached it, and recurse without end. The chain lock and its Chain child skip
			// it for the same reason.
			if (go.name != "Chain" && go.name != "ChainLock")
			{
				crate.ChainPrefab = Chain();
				crate.ChainLockPrefab = ChainLock();
			}
		}

		// Pieces that fly apart when a block breaks.
		static GameObject BreakEffect(GameObject owner)
		{
			// The child starts inactive, so its three bits stay hidden until the block breaks.
			var fx = Build.Child(owner, "BreakEffect", false);
			var breaker = Build.Add<BlockBreak>(fx);
			var bits = new List<Rigidbody2D>();
			for (int i = 0; i < 3; i++)
			{
				var bit = Sprite(fx, "Bit " + i, true);
				bits.Add(Build.Add<Rigidbody2D>(bit));
				Build.Add<PolygonCollider2D>(bit);
			}
			breaker.RigidBodies = bits.ToArray();
			return fx;
		}

		// Fills the art left unset.
		static GameObject Done(GameObject go)
		{
			// Each builder routes its root through here as its last step.
			Placeholders.Fill(go);
			return go;
		}

		static GameObject Chain() { return Get("Chain", () => Crate("Chain", 1)); }

		// A lock over a chain: the chain child takes the hits first.
		static GameObject ChainLock()
		{
			return Get("ChainLock", () =>
			{
				var go = Root("ChainLock");
				Build.Add<SpriteRenderer>(go);
				var crate = Build.Add<Crate>(go);
				CrateParts(go, crate, 1);
				// The lock and its chain child are each one-hit crates with their own break
				// effects.
				var chainObj = Build.Child(go, "Chain");
				Build.Add<SpriteRenderer>(chainObj);
				var chain = Build.Add<Crate>(chainObj);
				CrateParts(chainObj, chain, 1);
				// Linked both ways: the lock holds the chain as Child, and the chain points back
				// to the lock as Parent.
				chain.Parent = go;
				crate.Child = chainObj;
				return Done(go);
			});
		}

		static GameObject ColorCrate()
		{
			var go = Root("ColorCrate");
			Build.Add<SpriteRenderer>(go);
			var crate = Build.Add<Crate>(go);
			CrateParts(go, crate, 1);
			// Colour-sensitive, and hit by neighbouring matches.
			crate.ColorSensitive = true;
			crate.AllowNeighborHit = true;
			// Six empty crate-sprite slots, the same count as Colors.
			Build.Add<ColorCrate>(go).crateSprites = new Sprite[6];
			return Done(go);
		}

		static GameObject Rock(string name, int lives)
		{
			// Only the crate's neighbour-hit flag is set, after Crate has already filled its
			// parts.
			return Beside(Crate(name, lives));
		}

		// A block standing in its own cell, with no jewel to match on it: a match beside it hits it.
		static GameObject Beside(GameObject go)
		{
			// Expects a Crate on go; a root without one makes GetComponent return null and this
			// line throw.
			go.GetComponent<Crate>().AllowNeighborHit = true;
			return go;
		}

		static GameObject Boulder(string name, int lives)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var crate = Build.Add<Crate>(go);
			CrateParts(go, crate, lives);
			crate.AllowNeighborHit = true;
			Build.Add<Boulder>(go);
			return Done(go);
		}

		static GameObject Skull(string name)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var skull = Build.Add<Skull>(go);
			// A Skull goes through CrateParts just like a Crate, so it gets the same break effect
			// and chain prefabs.
			CrateParts(go, skull, 2);
			skull.IsFireSkull = name != "Skull";
			// Two more bodies are added under the break effect that CrateParts made, next to its
			// three bits.
			skull.ExplosionBits = Bits(skull.BreakEffect, 2);
			return Done(go);
		}

		static GameObject AngryWall(string name, int lives)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var wall = Build.Add<AngryWall>(go);
			CrateParts(go, wall, lives);
			// Three stages of four empty sprite slots each. The heal effect starts hidden and ends
			// 1 s after it shows.
			wall.MaxLives = lives;
			wall.Stage1 = new Sprite[4];
			wall.Stage2 = new Sprite[4];
			wall.Stage3 = new Sprite[4];
			wall.HealEffect = new[] { Fx(go, "HealEffect", false) };
			Ends(wall.HealEffect[0], 1f);
			wall.ExplosionBits = Bits(wall.BreakEffect, 2);
			return Done(go);
		}

		static GameObject Fire(string name, bool fast, bool blaze)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var crate = Build.Add<Crate>(go);
			CrateParts(go, crate, 1);
			// Fire is a one-hit crate that neighbouring matches can hit. Its flames and sparks
			// children start active.
			crate.AllowNeighborHit = true;
			var fire = Build.Add<Fire>(go);
			fire.FastSpread = fast;
			fire.IsBlaze = blaze;
			fire.Particles = new[] { Fx(go, "Flames", true), Fx(go, "Sparks", true) };
			return Done(go);
		}

		static GameObject Torch()
		{
			var go = Root("Torch");
			Build.Add<SpriteRenderer>(go);
			// A torch has no Crate and no hit lives. Its overlay, fire and particle children start
			// active, while the smoke starts hidden.
			var torch = Build.Add<Torch>(go);
			torch.spriteRenderer = go.GetComponent<SpriteRenderer>();
			torch.TorchOverlay = Sprite(go, "TorchOverlay", true);
			torch.FireEffect = Fx(go, "FireEffect", true);
			torch.FireParticles = Fx(go, "FireParticles", true);
			torch.Smoke = Fx(go, "Smoke", false);
			return Done(go);
		}

		static GameObject Switch()
		{
			var go = Root("Switch");
			Build.Add<SpriteRenderer>(go);
			// One hit-sprite slot on a TorchSwitch; this builder sets no lives.
			var sw = Build.Add<TorchSwitch>(go);
			sw.spriteRenderer = go.GetComponent<SpriteRenderer>();
			sw.HitSprites = new Sprite[1];
			return Done(go);
		}

		static GameObject Leaves(string name, int lives)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var leaves = Build.Add<Leaves>(go);
			// Leaves set their hit count directly and go through no CrateParts, so they get no
			// break effect or chain prefabs.
			leaves.HitLives = lives;
			leaves.DestroyEffect = Fx(go, "DestroyEffect", false);
			Ends(leaves.DestroyEffect, 1f);
			return Done(go);
		}

		static GameObject Teleporter(string name, bool down)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var tp = Build.Add<Teleporter>(go);
			// The down flag is passed in from TeleporterPrefabs.
			tp.IsDown = down;
			tp.particles = new[] { Fx(go, "Glow", true) };
			return Done(go);
		}

		static GameObject RopePrefab()
		{
			var go = Root("Rope");
			Build.Add<SpriteRenderer>(go);
			Build.Add<Animator>(go);
			var rope = Build.Add<Rope>(go);
			// Both rope ends start shown and both knots start hidden.
			rope.RightEnd = Sprite(go, "RightEnd", true);
			rope.LeftEnd = Sprite(go, "LeftEnd", true);
			rope.RightKnot = Sprite(go, "RightKnot", false);
			rope.LeftKnot = Sprite(go, "LeftKnot", false);
			return Done(go);
		}

		// A picture piece. Replacement pieces turn into the named item once solved; mystery pieces
		// show their group's sprite; nine-piece pictures have pieces 4 and 7 unrotated.
		static GameObject Puzzle(string name)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var puzzle = Build.Add<Puzzle>(go);
			// The defaults cover the puzzles not listed below, such as Ship, Skull or Chest: no
			// replacement and nine pieces.
			string replacement = string.Empty;
			int pieces = 9;
			switch (name)
			{
				case "Crate": replacement = "Crate"; pieces = 1; break;
				case "Fire": replacement = "Fire"; pieces = 1; break;
				case "Inferno": replacement = "Inferno"; pieces = 1; break;
				// The Switch puzzle keeps nine pieces but has a replacement name.
				case "Switch": replacement = "Switch"; break;
				case "SwitchSmall": replacement = "SwitchSmall"; pieces = 1; break;
				case "SkullReplace": replacement = "Skull"; pieces = 1; break;
				case "Ghost": replacement = "BlackGhost"; pieces = 1; break;
				case "Bat": replacement = "Bat"; pieces = 1; break;
				case "MysteryPuzzle": replacement = "Mystery"; pieces = 1; break;
				case "MysteryPuzzle2": replacement = "Mystery2"; pieces = 1; break;
				case "MysteryPuzzle3": replacement = "Mystery3"; pieces = 1; break;
			}
			puzzle.Replacement = replacement;
			puzzle.Scrambled = new Sprite[pieces];
			puzzle.Solved = new Sprite[pieces];
			// Four mystery slots for names starting with Mystery, which are the three mystery
			// puzzles; every other puzzle gets an empty array.
			puzzle.MysteryTypes = new Sprite[name.StartsWith("Mystery") ? 4 : 0];
			if (name == "Switch" || name == "SwitchSmall")
				puzzle.SwitchPrefab = Get("Switch", Switch);
			puzzle.ChainPrefab = Chain();
			puzzle.ChainLockPrefab = ChainLock();
			puzzle.Glow = Sprite(go, "Glow", false).GetComponent<SpriteRenderer>();
			puzzle.RevealEffect = Fx(go, "RevealEffect", false);
			Ends(puzzle.RevealEffect, 1f);
			// The destroy effect is a plain hidden child that ends after 2 s. Its two explosion
			// bits are built under it.
			puzzle.DestroyEffect = Build.Child(go, "DestroyEffect", false);
			Ends(puzzle.DestroyEffect, 2f);
			puzzle.ExplosionBits = Bits(puzzle.DestroyEffect, 2);
			puzzle.Particles = new[] { Fx(go, "Sparkles", true) };
			puzzle.MysteryGlow = Sprite(go, "MysteryGlow", false);
			return Done(go);
		}

		// ---- enemies ----

		static GameObject BlackGhost()
		{
			var go = Root("BlackGhost");
			Build.Add<SpriteRenderer>(go);
			Build.Add<Animator>(go);
			var ghost = Build.Add<BlackGhost>(go);
			ghost.RightHand = Sprite(go, "RightHand", false);
			// The scythe is a child of the scythe hand, and both start shown. Each scythe effect
			// and scythe fire has one particle child.
			ghost.SytheHand = Sprite(go, "SytheHand", true);
			ghost.Sythe = Sprite(ghost.SytheHand, "Sythe", true);
			Build.Add<Rigidbody2D>(ghost.Sythe);
			ghost.SytheEffects = new[] { Fx(ghost.SytheHand, "SytheEffect 1", false, 1), Fx(ghost.SytheHand, "SytheEffect 2", false, 1) };
			ghost.SytheFires = new[] { Fx(ghost.Sythe, "Fire", false, 1), Fx(ghost.Sythe, "Inferno", false, 1), Fx(ghost.Sythe, "Blaze", false, 1) };
			ghost.FirstHits = new[] { Sprite(go, "FirstHit 1", false), Sprite(go, "FirstHit 2", false) };
			// The first-hit pieces start hidden. The second-hit pieces start shown and each get a
			// body.
			ghost.SecondHits = new[] { Sprite(go, "SecondHit 1", true), Sprite(go, "SecondHit 2", true) };
			foreach (var hit in ghost.SecondHits)
				Build.Add<Rigidbody2D>(hit);
			// Both effect prefabs are cached by key: the hit effect lasts 1 s with one child, and
			// the explosion lasts 2 s with two.
			ghost.GhostHitEffect = Get("GhostHitEffect", () => ParticlePrefab("GhostHitEffect", 1f, 1));
			ghost.ExplosionEffectPrefab = Get("GhostExplosion", () => ParticlePrefab("GhostExplosion", 2f, 2));
			ghost.Explosion = Build.Child(go, "Explosion", false);
			// The hidden explosion child carries three bodies and hides itself 3 s after it is
			// shown.
			Bits(ghost.Explosion, 3);
			Ends(ghost.Explosion, 3f);
			ghost.HitSounds = new AudioClip[2];
			return Done(go);
		}

		// Fire guardian and purple ghost: throws fire (inferno or blaze when set) at a jewel.
		static GameObject PurpleGhost(string name)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			var ghost = Build.Add<PurpleGhost>(go);
			// The Animator added here is also stored in the ghost's _anim field.
			ghost._anim = Build.Add<Animator>(go);
			var holder = Build.Child(go, "Fireball holder");
			// Four entries: two fireballs under the root, a third under the holder, and the holder
			// object itself last.
			ghost.Fireballs = new[] { Sprite(go, "Fireball 1", false), Sprite(go, "Fireball 2", false), Sprite(holder, "Fireball 3", false), holder };
			ghost.InfernoFire = new Sprite[3];
			ghost.BlazeFire = new Sprite[3];
			ghost.BodySpriteRenderer = Sprite(go, "Body", true).GetComponent<SpriteRenderer>();
			ghost.HeadSpriteRenderer = Sprite(go, "Head", true).GetComponent<SpriteRenderer>();
			ghost.CircleSpriteRenderer = Sprite(go, "Circle", true).GetComponent<SpriteRenderer>();
			ghost.BodySprites = new Sprite[3];
			ghost.HeadSprites = new Sprite[3];
			ghost.CircleSprites = new Sprite[3];
			// Only the first mouth starts shown.
			ghost.Mouths = new[] { Sprite(go, "Mouth 1", true), Sprite(go, "Mouth 2", false), Sprite(go, "Mouth 3", false) };
			ghost.SmokeEffect = Fx(go, "Smoke", false);
			Ends(ghost.SmokeEffect, 1f);
			ghost.GhostHitEffect = Fx(go, "HitEffect", false);
			Ends(ghost.GhostHitEffect, 1f);
			ghost.Explosion = Build.Child(go, "Explosion", false);
			Bits(ghost.Explosion, 3);
			Ends(ghost.Explosion, 3f);
			ghost.GhostEffect = Fx(go, "GhostEffect", false);
			Ends(ghost.GhostEffect, 2f);
			ghost.HitSounds = new AudioClip[2];
			return Done(go);
		}

		static GameObject Spider()
		{
			var go = Root("WanderingSpider");
			Build.Add<SpriteRenderer>(go);
			Build.Add<Animator>(go);
			var spider = Build.Add<Spider>(go);
			// The body renderer is an active child sprite, separate from the root's own renderer.
			// Both damage pieces start hidden.
			spider.bodySpriteRenderer = Sprite(go, "Body", true).GetComponent<SpriteRenderer>();
			spider.Damages = new[] { Sprite(go, "Damage 1", false), Sprite(go, "Damage 2", false) };
			spider.HitEffect = Fx(go, "HitEffect", false);
			Ends(spider.HitEffect, 1f);
			spider.Explosion = Build.Child(go, "Explosion", false);
			Bits(spider.Explosion, 3);
			Ends(spider.Explosion, 3f);
			return Done(go);
		}

		static GameObject BombGuardian()
		{
			var go = Root("BombGuardian");
			Build.Add<SpriteRenderer>(go);
			Build.Add<Animator>(go);
			var guardian = Build.Add<BombGuardian>(go);
			guardian.bodySpriteRenderer = Sprite(go, "Body", true).GetComponent<SpriteRenderer>();
			guardian.DamageBodies = new Sprite[3];
			// The bomb child starts hidden; its renderer is stored as well.
			guardian.BatBomb = Sprite(go, "Bomb", false);
			guardian.BatBombSpriteRenderer = guardian.BatBomb.GetComponent<SpriteRenderer>();
			guardian.BombSprites = new Sprite[6];
			guardian.HitEffect = Fx(go, "HitEffect", false);
			Ends(guardian.HitEffect, 1f);
			guardian.DestroyEffect2 = Fx(go, "DestroyEffect", false);
			Ends(guardian.DestroyEffect2, 2f);
			guardian.Explosion = Build.Child(go, "Explosion", false);
			Bits(guardian.Explosion, 3);
			Ends(guardian.Explosion, 3f);
			guardian.HitSounds = new AudioClip[2];
			return Done(go);
		}

		static GameObject Bug()
		{
			var go = Root("Bug");
			Build.Add<SpriteRenderer>(go);
			Build.Add<Animator>(go);
			var bug = Build.Add<Bug>(go);
			bug._leftWingSpriteRenderer = Sprite(go, "LeftWing", true).GetComponent<SpriteRenderer>();
			bug._rightWingSpriteRenderer = Sprite(go, "RightWing", true).GetComponent<SpriteRenderer>();
			bug._leftWingSprites = new Sprite[2];
			// Two empty wing-sprite slots per side.
			bug._righttWingSprites = new Sprite[2];
			bug.Damages = new[] { Sprite(go, "Damage 1", false), Sprite(go, "Damage 2", false) };
			bug.HitEffect = Fx(go, "HitEffect", false);
			Ends(bug.HitEffect, 1f);
			bug.KillEffect = Fx(go, "KillEffect", false);
			Ends(bug.KillEffect, 2f);
			bug.DestroyBits = Build.Child(go, "DestroyBits", false);
			Bits(bug.DestroyBits, 3);
			Ends(bug.DestroyBits, 3f);
			bug.HitSounds = new AudioClip[2];
			return Done(go);
		}

		// ---- plain pieces ----

		static GameObject Plain(string name)
		{
			var go = Root(name);
			Build.Add<SpriteRenderer>(go);
			return Done(go);
		}

		// A particle effect that hides itself after seconds (tagged with a colour where the pool
		// looks the effect up by tag).
		static GameObject EffectPrefab(string name, float seconds, string tag)
		{
			// A null tag leaves the root untagged, as every non-shatter effect is.
			var go = Root(name, tag);
			Particles(go);
			Ends(go, seconds);
			return Done(go);
		}

		// An effect instantiated on its own: a particle system with particle children.
		static GameObject ParticlePrefab(string name, float seconds, int children)
		{
			var go = Root(name);
			Particles(go);
			// For example, a children count of 3 gives Particles 0, Particles 1 and Particles 2
			// under the root.
			for (int i = 0; i < children; i++)
				Particles(Build.Child(go, "Particles " + i));
			Ends(go, seconds);
			return Done(go);
		}

		// ---- helpers ----

		static GameObject Get(string key, System.Func<GameObject> make)
		{
			GameObject go;
			// Builds and caches on a cache miss or when the cached entry compares equal to null.
			// Otherwise make is not called at all.
			if (!made.TryGetValue(key, out go) || go == null)
			{
				go = make();
				made[key] = go;
			}
			return go;
		}

		static GameObject Root(string name, string tag = null)
		{
			// The tag is applied only when given, so callers pass null for untagged roots.
			var go = GameObject.CreatePrefab(name);
			if (tag != null)
				go.tag = tag;
			return go;
		}

		public static GameObject Sprite(GameObject parent, string name, bool active)
		{
			// An inactive sprite child stays hidden until a script shows it.
			var go = Build.Child(parent, name, active);
			Build.Add<SpriteRenderer>(go);
			return go;
		}

		// A particle system (with its renderer) on go.
		static void Particles(GameObject go)
		{
			Build.Add<ParticleSystem>(go);
			// The renderer is added alongside the particle system, on the same object.
			Build.Add<Renderer>(go);
		}

		// A child particle system, with children particle systems of its own.
		public static GameObject Fx(GameObject parent, string name, bool active, int children = 0)
		{
			var go = Build.Child(parent, name, active);
			Particles(go);
			// Each nested child is named Particles with its index and holds its own particle
			// system.
			for (int i = 0; i < children; i++)
				Particles(Build.Child(go, "Particles " + i));
			return go;
		}

		// n flying pieces under owner, each with a body the scripts push.
		static GameObject[] Bits(GameObject owner, int n)
		{
			var bits = new GameObject[n];
			for (int i = 0; i < n; i++)
			{
				// Bits named Bit 0 up to Bit n-1. Every bit starts active, with a body and a
				// polygon collider.
				bits[i] = Sprite(owner, "Bit " + i, true);
				Build.Add<Rigidbody2D>(bits[i]);
				Build.Add<PolygonCollider2D>(bits[i]);
			}
			return bits;
		}

		static void Ends(GameObject go, float seconds)
		{
			// Adds the timer that hides go the given number of seconds after each time it is
			// enabled.
			Build.Add<EffectEnd>(go).Seconds = seconds;
		}
	}

	// Stands in for what Unity's particle systems and animation clips do at their end: the effect
	// object hides itself (pooled effects are then free again).
	public class EffectEnd : MonoBehaviour
	{
		/// <summary>
		/// Ends always overwrites this default.
		/// </summary>
		public float Seconds = 1f;

		void OnEnable()
		{
			// Drops any End still pending from an earlier enable, so only the new timer of Seconds
			// runs.
			CancelInvoke();
			Invoke("End", Seconds);
		}

		void End()
		{
			// Deactivating the object ends the effect. Turning it back on runs OnEnable again and
			// restarts the timer.
			gameObject.SetActive(false);
		}
	}
}
