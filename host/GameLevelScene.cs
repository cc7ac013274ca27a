// The GameLevel scene: the board (GameManager, PoolManager, camera, input) and its windows, as the
// board scripts find and reference them; plus the board's screen points and text for `show`.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Static builder for the GameLevel scene: Register queues the scene, BuildScene creates and
	/// wires its objects, and CellToScreen and DescribeBoard read the live board for the host's
	/// touch and show commands.
	/// </summary>
	public static class GameLevelScene
	{
		/// <summary>
		/// BoardPrefabs registers first, then BuildScene is handed to Build.Scene under the name
		/// "GameLevel"; BuildScene is passed as a method group, not called here.
		/// </summary>
		public static void Register()
		{
			BoardPrefabs.Register();
			Build.Scene("GameLevel", BuildScene);
		}

		// The screen point of the cell GameManager puts at world (column, row); ControlKit's touch
		// there maps back to that cell (PoolManager.GetJewelAtPosition rounds to the nearest cell).
		public static Vector2 CellToScreen(int column, int row)
		{
			// Camera.main finds the camera tagged MainCamera, which Scenes.Basics tags; if no such
			// camera exists, the method falls back to the screen origin instead of throwing.
			Camera cam = Camera.main;
			if (cam == null)
				return Vector2.zero;
			// Column is world x and row is world y at depth 0; WorldToScreenPoint returns the
			// camera-space depth in z, which is dropped because a touch only needs x and y.
			Vector3 p = cam.WorldToScreenPoint(new Vector3(column, row, 0f));
			return new Vector2(p.x, p.y);
		}

		// One line per row, top row first: each cell is its jewel (B R G P Y W colours, O orb,
		// F relic, A acorn, D dirt; after the colour - silver row, | silver column, * gold,
		// ! bomb) and its obstacle (# crate, % colour crate, & chained, w web, ^ fire, r rock,
		// 0 boulder, k skull, @ angry wall, f flower, t torch, s switch, ? puzzle, l leaves,
		// g enemy, ~ teleporter); . an empty cell, blank no cell.
		public static string DescribeBoard()
		{
			// With no running GameManager, no level or no pool there is nothing to draw, and the
			// caller gets an empty string rather than a partial board.
			if (GameManager.current == null || GameManager.current.getLevel() == null || PoolManager.current == null)
				return string.Empty;
			Level level = GameManager.current.getLevel();
			var sb = new StringBuilder();
			// The first line carries the summary fields; moves are added only for a level with a
			// positive MaxMoves limit, and target only for a positive TargetScore.
			sb.Append("level " + level.LevelNumber + "  mode " + GameManager.current.GameMode);
			if (level.MaxMoves > 0 && GameBoardHeader.current != null)
				sb.Append("  moves " + GameBoardHeader.current.GetMovesLeft());
			if (GameBoardHeader.current != null)
				sb.Append("  score " + GameBoardHeader.current.GetScore());
			if (level.TargetScore > 0)
				sb.Append("  target " + level.TargetScore);
			sb.AppendLine();
			// The header starts with three spaces to match the row labels, which are padded to 3;
			// each column index is padded to 4, the same width as a cell. For 3 columns this gives
			// "   0   1   2" once trailing spaces are trimmed.
			var top = new StringBuilder("   ");
			for (int c = 0; c < level.Columns; c++)
				top.Append(c.ToString().PadRight(4));
			sb.AppendLine(top.ToString().TrimEnd());
			// Rows run from Rows - 1 down to 0 because row is world y, which grows upward, so the
			// top row of the screen prints first.
			for (int r = level.Rows - 1; r >= 0; r--)
			{
				var line = new StringBuilder(r.ToString().PadRight(3));
				for (int c = 0; c < level.Columns; c++)
					line.Append(Cell(level, c, r).PadRight(4));
				sb.AppendLine(line.ToString().TrimEnd());
			}
			// AppendLine leaves a line break after the last row; trimming it keeps the printed
			// board from ending in a blank line.
			return sb.ToString().TrimEnd('\n', '\r');
		}

		/// <summary>
		/// Builds the jewel code first and appends the obstacle code to it, so a cell can read, for
		/// example, "G*#" (gold green jewel under a crate). A pooled jewel whose object is inactive
		/// counts as no jewel.
		/// </summary>
		static string Cell(Level level, int c, int r)
		{
			string code = string.Empty;
			Jewel jewel = PoolManager.current.GetJewelAtCoordination(c, r);
			if (jewel != null && jewel.MyGameObject != null && jewel.MyGameObject.activeInHierarchy)
			{
				// The checks run in order and the first match wins: relic, acorn, dirt and orb
				// replace the colour letter, and only the remaining jewels get a colour and a
				// power-up mark.
				if (jewel.IsFruit) code = "F";
				else if (jewel.IsAcorn) code = "A";
				else if (jewel.IsDirt) code = "D";
				else if (jewel.tag == "orb") code = "O";
				else
				{
					code = Letter(jewel.color);
					// A bomb gets "!" and no power-up mark; PowerUp values other than 1 and 2 add
					// nothing after the colour letter.
					if (jewel.IsBomb) code += "!";
					else if (jewel.PowerUp == 1) code += jewel.Horizontal ? "-" : "|";
					else if (jewel.PowerUp == 2) code += "*";
				}
			}
			code += Obstacle(level, c, r);
			// Only a cell with neither a jewel nor an obstacle reaches this check: a Map value of
			// 0 prints a blank (no cell), and any other value prints "." (an empty cell).
			if (code == string.Empty)
				code = level.Map[c, r] == 0 ? " " : ".";
			return code;
		}

		/// <summary>
		/// Maps the six colour names to their letters; any other string falls through to "?", the
		/// same character the puzzle obstacle uses.
		/// </summary>
		static string Letter(string color)
		{
			switch (color)
			{
				case "blue": return "B";
				case "red": return "R";
				case "green": return "G";
				case "pink": return "P";
				case "yellow": return "Y";
				case "white": return "W";
			}
			return "?";
		}

		static string Obstacle(Level level, int c, int r)
		{
			string code = string.Empty;
			// Casting with `as Component` turns a result that is not a Component into null, so
			// such a block adds no block code.
			var block = level.GetBlockAtLocation(c, r) as Component;
			if (block != null)
			{
				// The first matching test wins. Exact script types are checked first, then
				// components on the block's object, then the "web" tag, and last the object's
				// name.
				if (block is Torch) code = "t";
				else if (block is TorchSwitch) code = "s";
				else if (block is Puzzle) code = "?";
				else if (block is Skull) code = "k";
				else if (block is AngryWall) code = "@";
				else if (block.GetComponent<Fire>() != null) code = "^";
				else if (block.GetComponent<ColorCrate>() != null) code = "%";
				else if (block.GetComponent<Boulder>() != null) code = "0";
				else if (block.tag == "web") code = "w";
				else
				{
					// The name fallback matches prefixes only, so any name that starts with a
					// listed prefix counts; a block that matches none of them prints "#".
					string name = block.gameObject.name;
					if (name.StartsWith("Chain") || name.StartsWith("Bamboo")) code = "&";
					else if (name.StartsWith("SoftRock") || name.StartsWith("HardRock")) code = "r";
					else if (name.StartsWith("Flower")) code = "f";
					else code = "#";
				}
				// A crate that holds a Child gets an extra "&", unless its code is already "&", so
				// a chained block never shows "&&". For example, a plain crate with a child prints
				// "#&".
				var crate = block as Crate;
				if (crate != null && crate.Child != null && code != "&")
					code += "&";
			}
			// Leaves, enemy and teleporter are appended after any block and can stack, for example
			// "#lg~" or just "l" on an otherwise empty cell.
			if (level.GetLeavesAtLocation(c, r) != null) code += "l";
			if (level.GetGhostAtLocation(c, r) != null) code += "g";
			if (level.GetTeleporterAtLocation(c, r) != null) code += "~";
			return code;
		}

		// ---- the scene ----

		static void BuildScene()
		{
			// Basics creates the main camera (which CellToScreen reads through Camera.main), the
			// EventSystem and ControlKit; the camera is also handed to GameManager as GameCamera
			// at the end.
			var cam = Scenes.Basics(8.36f, new Vector3(4f, 4.55f, -9f));

			// The pools first: their jewels are made and hidden in PoolManager.Awake, before
			// GameManager.current is set (a hidden jewel reports to GameManager when there is one).
			var board = Build.Obj("GameBoard");
			var pool = Build.Add<PoolManager>(Build.Obj("PoolManager"));
			pool.GameBoard = board;
			pool.JewelPrefabs = BoardPrefabs.JewelPrefabs();
			pool.BombPrefab = BoardPrefabs.Bomb();
			pool.FruitPrefab = BoardPrefabs.Fruit();
			pool.AcornPrefab = BoardPrefabs.Acorn();
			pool.DirtPrefab = BoardPrefabs.Dirt();
			pool.TimeBonusPrefab = BoardPrefabs.Attachment("TimeBonus");
			pool.SilverEffect = BoardPrefabs.Attachment("SilverGlow");
			pool.GoldGlowPrefab = BoardPrefabs.Attachment("GoldGlow");
			pool.GoldExplosionPrefab = BoardPrefabs.Effect("GoldExplosion", 0.6f);
			pool.SilverExplosionsPrefabs = BoardPrefabs.SilverExplosions();
			pool.TouchEffectPrefab = BoardPrefabs.Effect("TouchEffect", 0.4f);
			pool.JewelScorePrefab = BoardPrefabs.JewelScore();
			pool.StarSpawnEffectPrefab = BoardPrefabs.Effect("StarSpawn", 0.6f);
			pool.DustPrefab = BoardPrefabs.Effect("Dust", 0.6f);
			pool.ShatterEffectPrefabs = BoardPrefabs.Shatters();
			pool.ThunderboltPrefab = BoardPrefabs.Thunderbolt();
			pool.PotionEffectPrefab = BoardPrefabs.Effect("PotionEffect", 1f);
			pool.FireBoosterPrefab = BoardPrefabs.FireBooster("FireBooster");
			pool.VineBoosterPrefab = BoardPrefabs.FireBooster("VineBooster");
			pool.PreStormBoosterPrefab = BoardPrefabs.Effect("PreStorm", 1.5f);
			pool.StormBoosterPrefab = BoardPrefabs.StormBooster();
			pool.WhirlpoolBoosterPrefab = BoardPrefabs.Effect("Whirlpool", 1.5f);

			// The hint hand (world space) and the combo messages.
			var hand = Build.Obj("HintHand");
			Build.Add<Animator>(hand);
			var hintHand = Build.Add<HintHand>(hand);
			hintHand.HandSprite = BoardPrefabs.Sprite(hand, "Hand", true);

			var feedback = Build.Add<MessageFeedback>(Build.Obj("MessageFeedback"));
			// Six inactive sprite children named "Message 1" to "Message 6" fill the array by
			// index.
			feedback.Messages = new GameObject[6];
			for (int i = 0; i < 6; i++)
				feedback.Messages[i] = BoardPrefabs.Sprite(feedback.gameObject, "Message " + (i + 1), false);

			// Header pieces drawn in the world: moves, timer and relic counter.
			var headerMoves = Build.Add<HeaderMoves>(Build.Obj("HeaderMoves"));
			// Both digit renderers are active sprite children. The numbers array is sized to ten
			// null slots, one per digit; Placeholders fills null elements of an existing array but
			// skips a null array, so the size matters.
			headerMoves.digits = new[] { BoardPrefabs.Sprite(headerMoves.gameObject, "Digit 1", true).GetComponent<SpriteRenderer>(), BoardPrefabs.Sprite(headerMoves.gameObject, "Digit 2", true).GetComponent<SpriteRenderer>() };
			headerMoves.numbers = new Sprite[10];
			headerMoves.MoveAddEffect = Build.Child(headerMoves.gameObject, "MoveAddEffect", false);
			headerMoves.ParticleEffects = new[] { BoardPrefabs.Fx(headerMoves.gameObject, "Particles", false) };

			var headerTimer = Build.Add<HeaderTimer>(Build.Obj("HeaderTimer"));
			headerTimer.minuteSprite = BoardPrefabs.Sprite(headerTimer.gameObject, "Minutes", true).GetComponent<SpriteRenderer>();
			headerTimer.secondsSprite1 = BoardPrefabs.Sprite(headerTimer.gameObject, "Seconds 1", true).GetComponent<SpriteRenderer>();
			headerTimer.secondsSprite2 = BoardPrefabs.Sprite(headerTimer.gameObject, "Seconds 2", true).GetComponent<SpriteRenderer>();
			headerTimer.numbers = new Sprite[10];

			var fruitCounter = Build.Add<FruitCounter>(Build.Obj("FruitCounter"));
			fruitCounter.spriteRenderer = Build.Add<SpriteRenderer>(fruitCounter.gameObject);
			fruitCounter.digits = new Sprite[10];
			fruitCounter.DropEffect = Build.Child(fruitCounter.gameObject, "DropEffect", false);
			fruitCounter.ParticleEffects = new[] { BoardPrefabs.Fx(fruitCounter.gameObject, "Particles", false) };

			// The UI.
			var canvas = UI("Canvas", null);
			var leftGate = UI("LeftGate", canvas, 20f);
			var rightGate = UI("RightGate", canvas, -20f);

			var header = UI("Header", canvas);
			var headerTitle = Scenes.Label("HeaderTitle", header);

			var boardHeader = BoardHeader(canvas);

			// The coins and idols bar; its menu buttons are off in a level.
			var headerBoard = UI("HeaderBoard", canvas);
			// The bar's own object holds its counters and spin button, while the inactive
			// NavigationButtons child takes the menu buttons.
			Scenes.HeaderBar(headerBoard.gameObject, Build.Obj("NavigationButtons", headerBoard, false), headerBoard);

			// Both start inactive and are the same objects that Inventory and GameManager later
			// reference.
			var grayWindow = Build.Obj("GrayWindow", canvas.transform, false);
			var backButton = Build.Obj("BackButton", canvas.transform, false);

			var objectives = Window("LevelObjectives", canvas);
			var levelObjectives = Build.Add<LevelObjectives>(objectives.gameObject);
			levelObjectives.ObjectivesText = Scenes.Label("ObjectivesText", objectives);
			levelObjectives.Stars = Stars(objectives);
			levelObjectives.IdolSparkles = Build.Obj("IdolSparkles", objectives.transform, false);
			levelObjectives.StarImagesOff = Images(objectives, "StarOff", 3);
			levelObjectives.StarImagesOn = Images(objectives, "StarOn", 3);
			// Two null sprite slots, sized so the array exists for whatever fills it.
			levelObjectives.IdolSprites = new Sprite[2];
			levelObjectives.NeedBoostButton = Build.Obj("NeedBoostButton", objectives.transform, false);

			var cleared = Window("LevelCleared", canvas);
			var levelCleared = Build.Add<LevelCleared>(cleared.gameObject);
			levelCleared.ScoreText = Scenes.Label("ScoreText", cleared, "0");
			levelCleared.BestScoreText = Scenes.Label("BestScoreText", cleared, "0");
			levelCleared.Stars = Stars(cleared);
			levelCleared.IdolImage = Build.Add<Image>(Build.Obj("Idol", cleared.transform, false));
			levelCleared.FlashEffect = Build.Obj("FlashEffect", cleared.transform, false);
			levelCleared.StarEffects = Hidden(cleared, "StarEffect", 3);
			levelCleared.BehindIdolEffect = Build.Obj("BehindIdolEffect", cleared.transform, false);
			levelCleared.IdolParticles = Build.Obj("IdolParticles", cleared.transform, false);
			levelCleared.StarImagesOff = Images(cleared, "StarOff", 3);
			levelCleared.StarImagesOn = Images(cleared, "StarOn", 3);
			levelCleared.IdolSprites = new Sprite[2];
			// The Share button has only a text label; no script field references it.
			Scenes.Label("Text", UI("Share Button", cleared), "Share");

			// Shown while the board celebrates; its animation hides it again.
			var clearedMessage = UI("LevelClearedMessage", canvas);
			Scenes.Label("Text", clearedMessage, "Level Cleared!");
			Build.Add<EffectEnd>(clearedMessage.gameObject).Seconds = 2f;
			// Deactivated only after EffectEnd is added and configured, so the object is fully
			// built but hidden until GameManager activates it through LevelClearedMessageObj.
			clearedMessage.gameObject.SetActive(false);

			var failed = Window("MissionFailed", canvas);
			var failedText = Scenes.Label("MissionFailedText", failed);

			var outOfMoves = Window("OutOfMoves", canvas);
			var watchAd = Build.Add<OutOfMovesWatchAd>(outOfMoves.gameObject);
			var watchButton = UI("WatchAdButton", outOfMoves);
			watchAd.ButtonImage = Build.Add<Image>(watchButton.gameObject);
			// global:: selects the game's own Button type, not UnityEngine.UI.Button, which the
			// using directive would otherwise bring in.
			watchAd.ViewadButton = Build.Add<global::Button>(watchButton.gameObject);
			watchAd.WatchAdText = Scenes.Label("Text", watchButton, "Watch a video");
			// The outline and shadow sit on the button's label object, not on the button.
			watchAd.WatchAdOutLine = Build.Add<Outline>(watchAd.WatchAdText.gameObject);
			watchAd.WatchAdShadow = Build.Add<Shadow>(watchAd.WatchAdText.gameObject);

			var shop = Window("Shop", canvas);
			var shopWindow = Build.Add<Shop>(shop.gameObject);
			// Six price labels named "Price 0" to "Price 5", indexed from zero.
			shopWindow.CoinPrices = new Text[6];
			for (int i = 0; i < 6; i++)
				shopWindow.CoinPrices[i] = Scenes.Label("Price " + i, shop);

			var loading = Window("Loading", canvas);
			// Window places every window at y -2000; Loading is moved to the centre instead but
			// still starts inactive.
			loading.anchoredPosition = Vector2.zero;
			var loadingText = Scenes.Label("LoadingText", loading);

			var inventoryRect = Window("Inventory", canvas);
			var inventory = Build.Add<Inventory>(inventoryRect.gameObject);
			// Inventory receives the same back button, shop, gray window, header and title that
			// GameManager receives below.
			inventory.BackButton = backButton;
			inventory.ShopRect = shop;
			inventory.GrayWindow = grayWindow;
			inventory.GameboardHeader = boardHeader;
			inventory.InventoryHeader = header;
			inventory.HeaderTitleText = headerTitle;
			// Six inactive lock icons and six inactive unlock icons, one pair per index.
			inventory.LockIcons = Hidden(inventoryRect, "Lock", 6);
			inventory.UnlockIcons = Hidden(inventoryRect, "Unlock", 6);

			var pauseRect = Window("PauseMenu", canvas);
			// Like Loading, the pause window is centred but inactive until opened.
			pauseRect.anchoredPosition = Vector2.zero;
			var pause = Build.Add<PauseMenu>(pauseRect.gameObject);
			pause.LeftGate = leftGate;
			pause.RightGate = rightGate;
			// The pause window's sound and music toggles.
			var settingsRect = UI("Settings", pauseRect);
			var settings = Build.Add<SettingsWindow>(settingsRect.gameObject);
			settings.ConnectText = Scenes.Label("ConnectText", settingsRect);
			settings.MusicSlider = Build.Add<Slider>(Build.Obj("MusicSlider", settings.transform));
			settings.SoundSlider = Build.Add<Slider>(Build.Obj("SoundSlider", settings.transform));
			settings.MenuConnectButton = Build.Obj("ConnectButton", settings.transform, false);

			var rate = Window("RateUs", canvas);
			Build.Add<RateUs>(rate.gameObject);

			var noMoves = Window("NoPossibleMoves", canvas);
			// This window starts above the screen (y 1500) rather than at Window's y -2000; it is
			// still inactive.
			noMoves.anchoredPosition = new Vector2(0f, 1500f);
			Scenes.Label("Text", noMoves, "No more moves!");

			var tutorialRect = Window("Tutorial", canvas);
			// The tutorial starts at y -1500, and its arrow is hidden right after creation.
			tutorialRect.anchoredPosition = new Vector2(0f, -1500f);
			var hint = Build.Add<HintManager>(tutorialRect.gameObject);
			hint.ArrowRect = UI("Arrow", tutorialRect);
			hint.ArrowRect.gameObject.SetActive(false);
			hint.ContinueButton = Build.Obj("ContinueButton", tutorialRect.transform, false);
			hint.TutotialText = Scenes.Label("TutorialText", tutorialRect);
			// The same hint hand object is also given to GameManager as HintHandObj.
			hint.HintHandObj = hand;
			hint.CellOverGround = BoardPrefabs.CellOverGround();

			// GameManager last: its Start begins the level once every other piece has woken.
			var gm = Build.Obj("GameManager");
			Build.Add<AudioSource>(gm);
			var manager = Build.Add<GameManager>(gm);
			manager.GameCamera = cam;
			manager.LeftGate = leftGate;
			manager.RightGate = rightGate;
			// One inactive dust object per gate, parented under the gate it belongs to.
			manager.GateDustEffects = new[] { Build.Obj("GateDust 1", leftGate.transform, false), Build.Obj("GateDust 2", rightGate.transform, false) };
			manager.HintHandObj = hand;
			manager.LevelClearedMessageObj = clearedMessage.gameObject;
			manager.CellBackground = BoardPrefabs.CellBackgrounds();
			manager.NoPossibleMovesRect = noMoves;
			manager.TeleporterPrefabs = BoardPrefabs.TeleporterPrefabs();
			manager.LeavePrefabs = BoardPrefabs.LeavePrefabs();
			manager.RopePrefab = BoardPrefabs.Rope();
			manager.CratePrefabs = BoardPrefabs.CratePrefabs();
			manager.ChainPrefabs = BoardPrefabs.ChainPrefabs();
			manager.FirePrefabs = BoardPrefabs.FirePrefabs();
			manager.WebPrefab = BoardPrefabs.Web();
			manager.GrayWindow = grayWindow;
			manager.PauseWindow = pauseRect.gameObject;
			manager.GameboardHeaderRect = boardHeader;
			manager.LevelObjectivesRect = objectives;
			manager.LevelClearedWindowRect = cleared;
			manager.HeaderRect = header;
			manager.HeaderTitle = headerTitle;
			manager.MissionFailedRect = failed;
			manager.MissionFailedText = failedText;
			manager.OutOfMovesRect = outOfMoves;
			manager.ShopRect = shop;
			manager.LoadingRect = loading;
			manager.LoadingText = loadingText;
			manager.InventoryRect = inventoryRect;
			manager.BackButton = backButton;
			manager.RateWindowRect = rate;
			manager.Tutorial = tutorialRect.gameObject;
		}

		// The score bar: score, moves, stars, the boosters (Curse, Potion, Spell Book) and the
		// four spells; locks and counters start hidden, GameBoardHeader.Awake shows what applies.
		static RectTransform BoardHeader(RectTransform canvas)
		{
			// Builds the header with its score and moves labels, star images, booster slots, spell
			// slots and relic counter.
			var rect = UI("GameBoardHeader", canvas);
			var h = Build.Add<GameBoardHeader>(rect.gameObject);
			h.ScoreText = Scenes.Label("ScoreText", rect, "0");
			h.MovesText = Scenes.Label("MovesText", rect);
			h.StarProgresssImage = Build.Add<Image>(Build.Obj("StarProgress", rect.transform));
			h.Stars = Hidden(rect, "Star", 3);
			h.StarEffects = Hidden(rect, "StarEffect", 3);
			h.BookOpenIcon = Build.Obj("BookOpenIcon", rect.transform, false);
			h.StarImagesOff = Images(rect, "StarOff", 3);
			h.StarImagesOn = Images(rect, "StarOn", 3);
			h.IdolSprites = new Sprite[2];
			// Index i is the same booster across the six parallel arrays: Boosters, BoosterIcons,
			// BoosterLocks, BoosterAddButtons, BoosterCounters and BoosterCounterTexts.
			string[] boosters = { "Curse", "Potion", "SpellBook" };
			h.Boosters = new GameObject[3];
			h.BoosterIcons = new GameObject[3];
			h.BoosterLocks = new GameObject[3];
			h.BoosterAddButtons = new GameObject[3];
			h.BoosterCounters = new GameObject[3];
			h.BoosterCounterTexts = new Text[3];
			for (int i = 0; i < 3; i++)
			{
				var b = UI(boosters[i], rect);
				Build.Add<JMButton>(b.gameObject);
				h.Boosters[i] = b.gameObject;
				h.BoosterIcons[i] = Build.Obj("Icon", b.transform);
				// Lock starts hidden and the add button visible; the counter is created active and
				// then deactivated, and its Count label lives under it.
				h.BoosterLocks[i] = Build.Obj("Lock", b.transform, false);
				h.BoosterAddButtons[i] = Build.Obj("Add", b.transform);
				var counter = UI("Counter", b);
				counter.gameObject.SetActive(false);
				h.BoosterCounters[i] = counter.gameObject;
				h.BoosterCounterTexts[i] = Scenes.Label("Count", counter);
			}
			string[] spells = { "Inferno", "Vines", "Whirlpool", "Storm" };
			h.SpellRects = new RectTransform[4];
			h.SpellLocks = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				var s = UI(spells[i], rect);
				Build.Add<JMButton>(s.gameObject);
				// x is -150 + 100i, which places the four spells at -150, -50, 50 and 150, all at
				// y -120; each spell starts inactive with a hidden lock.
				s.anchoredPosition = new Vector2(-150f + i * 100f, -120f);
				s.gameObject.SetActive(false);
				h.SpellRects[i] = s;
				h.SpellLocks[i] = Build.Obj("Lock", s.transform, false);
			}
			// The relic counter and its text start hidden.
			var leric = UI("RelicCounter", rect);
			leric.gameObject.SetActive(false);
			h.LericCounter = leric.gameObject;
			h.LericCounterText = Scenes.Label("Text", leric);
			return rect;
		}

		// ---- helpers ----

		static RectTransform UI(string name, RectTransform parent, float x = 0, float y = 0, bool active = true)
		{
			// Adapts Scenes.Ui to this file's RectTransform-based calls: it takes a RectTransform
			// parent, which is a Transform, and returns the new object's RectTransform.
			return Scenes.Rect(Scenes.Ui(name, parent, x, y, active));
		}

		// A window that starts closed, below the screen where WindowManager slides it in from.
		static RectTransform Window(string name, RectTransform canvas)
		{
			// The window starts at (0, -2000) and inactive. A caller that changes anchoredPosition
			// moves its start point, but the window stays inactive.
			return UI(name, canvas, 0f, -2000f, false);
		}

		/// <summary>
		/// Three inactive rects named "Star 1" to "Star 3".
		/// </summary>
		static RectTransform[] Stars(RectTransform parent)
		{
			var stars = new RectTransform[3];
			for (int i = 0; i < 3; i++)
				stars[i] = UI("Star " + (i + 1), parent, 0, 0, false);
			return stars;
		}

		/// <summary>
		/// n active Image objects named "name 1" to "name n".
		/// </summary>
		static Image[] Images(RectTransform parent, string name, int n)
		{
			var images = new Image[n];
			for (int i = 0; i < n; i++)
				images[i] = Build.Add<Image>(Build.Obj(name + " " + (i + 1), parent.transform));
			return images;
		}

		/// <summary>
		/// n inactive objects named "name 1" to "name n", for icons and effects that their scripts
		/// switch on.
		/// </summary>
		static GameObject[] Hidden(RectTransform parent, string name, int n)
		{
			var list = new GameObject[n];
			for (int i = 0; i < n; i++)
				list[i] = Build.Obj(name + " " + (i + 1), parent.transform, false);
			return list;
		}
	}
}
