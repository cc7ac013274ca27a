// Builders of the menu scenes: MenuLevel (the first), Chapters, Level Map, Bonus Levels.
// Each holds what the scripts find or reference there; windows that start closed start inactive.
using Elreno;
using Elreno.Adrotator;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the four menu scenes and provides the small UI helpers that GameLevelScene also uses.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Sizes the chapter arrays and sets the number of cover slots; the bonus tile is placed
		/// after the last chapter.
		/// </summary>
		public const int Chapters = 4;

		public static void Register()
		{
			Build.Scene("MenuLevel", MenuLevel);
			Build.Scene("Chapters", ChaptersScene);
			Build.Scene("Level Map", LevelMap);
			Build.Scene("Bonus Levels", BonusLevelsScene);
		}

		// A UI object: RectTransform at (x, y).
		public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, bool active = true)
		{
			// Creates the object through Build.Obj, then adds a RectTransform and sets its
			// anchored position to (x, y).
			var go = Build.Obj(name, parent, active);
			Build.Add<RectTransform>(go).anchoredPosition = new Vector2(x, y);
			return go;
		}

		/// <summary>
		/// A Ui object carrying a Text with the given string; the default text is empty.
		/// </summary>
		public static Text Label(string name, Transform parent, string text = "", bool active = true)
		{
			var t = Build.Add<Text>(Ui(name, parent, 0, 0, active));
			t.text = text;
			return t;
		}

		public static Image Pic(string name, Transform parent, bool active = true)
		{
			return Build.Add<Image>(Ui(name, parent, 0, 0, active));
		}

		/// <summary>
		/// GetComponent returns null when the object has no RectTransform; objects made by Ui
		/// always have one.
		/// </summary>
		public static RectTransform Rect(GameObject go)
		{
			return go.GetComponent<RectTransform>();
		}

		// Camera tagged MainCamera, an EventSystem and ControlKit: every scene has them.
		public static Camera Basics(float cameraSize, Vector3 cameraPosition)
		{
			// Tagging the camera MainCamera is what makes Camera.main find it.
			var camObj = Build.Obj("Main Camera");
			camObj.tag = "MainCamera";
			camObj.transform.position = cameraPosition;
			var cam = Build.Add<Camera>(camObj);
			cam.orthographicSize = cameraSize;
			Build.Add<EventSystem>(Build.Obj("EventSystem"));
			Build.Add<ControlKit>(Build.Obj("ControlKit"));
			return cam;
		}

		// The coins and idols bar (HeaderBoard) on bar: its counters and spin wheel button under
		// labels, its menu buttons in navigation.
		public static HeaderBoard HeaderBar(GameObject bar, GameObject navigation, Transform labels)
		{
			// Every label and the spin button go under labels, while only the NavigationButtons
			// field points at navigation.
			var hb = Build.Add<HeaderBoard>(bar);
			hb.NavigationButtons = navigation;
			hb.CoinsCount = Label("Coins Count", labels);
			hb.IdolCount = Label("Idol Count", labels);
			hb.SpinTimerText = Label("Spin Timer", labels);
			// The spin wheel button sits at x 250, and its icon is a child of the button.
			var spinButton = Ui("Spin Wheel Button", labels, 250, 0);
			hb.SpinWheelButton = Build.Add<Button>(spinButton);
			hb.SpinWheelButtonRect = Rect(spinButton);
			hb.SpinWheelIcon = Rect(Ui("Spin Wheel Icon", spinButton.transform));
			return hb;
		}

		static void MenuLevel()
		{
			Basics(5f, new Vector3(0, 0, -10));
			Build.Add<MyAdRotator>(Build.Obj("MyAdRotator"));
			Build.Add<Leaderboards>(Build.Obj("Leaderboards"));
			Build.Add<LevelOverrideManager>(Build.Obj("LevelOverrideManager"));
			var music = Build.Obj("MenuMusic");
			Build.Add<AudioSource>(music);
			Build.Add<MenuMusic>(music);
			Build.Add<Loading>(Build.Obj("Loading"));
			Build.Add<MenuSun>(Build.Obj("Sun"));

			var canvas = Ui("Canvas", null).transform;
			// The sun rays rotate about z at a rate of 0.2.
			Build.Add<UIRotator>(Ui("Sun Rays", canvas)).Rotation = new Vector3(0, 0, 0.2f);
			Build.Add<FloatingUI>(Ui("Logo", canvas, 0, 400));

			var menu = Build.Add<MainMenu>(Ui("Main Menu", canvas));
			var m = menu.transform;
			menu.GrayBackground = Ui("Gray Background", m, 0, 0, false);
			menu.PlayButton = Ui("Play Button", m, 0, -200);
			menu.ConnectButton = Ui("Connect Button", m, 0, -350);
			menu.SettingsButton = Ui("Settings Button", m, -250, -550);
			// Like and Rate are placed at the same point, (250, -550).
			menu.LikeButton = Ui("Like Button", m, 250, -550);
			menu.RateButton = Ui("Rate Button", m, 250, -550);
			// The gates start 2000 units off to each side.
			menu.LeftGate = Rect(Ui("Left Gate", m, -2000, 0));
			menu.RightGate = Rect(Ui("Right Gate", m, 2000, 0));
			Label("Text", menu.PlayButton.transform, "Play");
			Label("Text", menu.ConnectButton.transform, "Connect");
			Label("Text", menu.SettingsButton.transform, "Settings");
			Label("Text", menu.LikeButton.transform, "Like");
			Label("Text", menu.RateButton.transform, "Rate");
			menu.EyeGlows = new[] { Ui("Eye Glow Left", m, -60, 300, false), Ui("Eye Glow Right", m, 60, 300, false) };

			var settings = Ui("Settings Window", m, 0, 0, false);
			var sw = Build.Add<SettingsWindow>(settings);
			sw.ConnectText = Label("Connect Text", settings.transform, "Connect");
			sw.MusicSlider = Build.Add<Slider>(Ui("Music Slider", settings.transform));
			sw.SoundSlider = Build.Add<Slider>(Ui("Sound Slider", settings.transform));
			// The settings window's connect button is the main menu's Connect button, one shared
			// object.
			sw.MenuConnectButton = menu.ConnectButton;
			menu.SettingsWindow = settings;

			menu.UpdateWindow = Ui("Update Window", m, 0, 0, false);
			Build.Add<UpdateManager>(menu.UpdateWindow);
			Label("Update Text", menu.UpdateWindow.transform, "A new version is available!");

			menu.GiftWindow = Ui("Gift Window", m, 0, 0, false);
			Build.Add<GiftWindow>(menu.GiftWindow);
			menu.GiftAmount = Label("Gift Amount", menu.GiftWindow.transform);

			var newGame = Build.Add<MenuNewGame>(Ui("New Game", canvas));
			// The new game button starts hidden at (300, 500), and its icon is an Image child.
			newGame.NewGameObject = Ui("New Game Button", newGame.transform, 300, 500, false);
			newGame.NewGameIcon = Pic("Icon", newGame.NewGameObject.transform);
		}

		static void ChaptersScene()
		{
			Basics(5f, new Vector3(0, 0, -10));
			var canvas = Ui("Canvas", null).transform;
			var ch = Build.Add<Chapters>(Ui("Chapters", canvas));
			var c = ch.transform;

			var header = Ui("Header", c, 0, 0);
			ch.HeaderRect = Rect(header);
			ch.HeaderTitleText = Label("Title", header.transform, "Chapters");
			ch.HeaderNavigation = Ui("Navigation", header.transform);
			ch.BackButton = Ui("Back Button", header.transform, -300, 0, false);
			// The header's navigation object serves as both the bar's navigation and the parent of
			// its labels.
			HeaderBar(header, ch.HeaderNavigation, ch.HeaderNavigation.transform);

			// The chapters body starts 2000 below the centre, where it slides up from.
			var body = Ui("Chapters Body", c, 0, -2000);
			ch.ChaptersRect = Rect(body);
			var list = Ui("Chapters List", body.transform);
			ch.ChaptersListRect = Rect(list);
			ch.CoverImages = new Image[Chapters];
			ch.IdolCountTexts = new Text[Chapters];
			ch.LockIcons = new GameObject[Chapters];
			ch.IdolCounts = new GameObject[Chapters];
			ch.ChapterUnlockedSprites = new Sprite[Chapters];
			for (int i = 0; i < Chapters; i++)
			{
				// Covers are spaced 850 apart: x 0, 850, 1700 and 2550 for four chapters; the
				// bonus tile follows at 4 * 850 = 3400.
				var cover = Ui("Chapter " + (i + 1), list.transform, i * 850, 0);
				ch.CoverImages[i] = Build.Add<Image>(cover);
				Label("Name", cover.transform, LevelFactory.GetChapterName(i));
				ch.LockIcons[i] = Ui("Lock", cover.transform);
				ch.IdolCounts[i] = Ui("Idol Count", cover.transform);
				ch.IdolCountTexts[i] = Label("Text", ch.IdolCounts[i].transform);
			}
			var bonus = Ui("Bonus Levels", list.transform, Chapters * 850, 0);
			ch.BonusLevelIdolCountText = Label("Idol Count", bonus.transform);
			ch.NewBonusLevelAlert = Ui("New Alert", bonus.transform, 0, 0, false);

			ch.LoadingWindow = Ui("Loading Window", c, 0, 0, false);
			ch.LoadingText = Label("Text", ch.LoadingWindow.transform);

			var shop = Ui("Shop", c, 0, -2000, false);
			ch.ShopRect = Rect(shop);
			var s = Build.Add<Shop>(shop);
			s.CoinPrices = new Text[6];
			for (int i = 0; i < 6; i++)
				s.CoinPrices[i] = Label("Price " + (i + 1), Ui("Pack " + (i + 1), shop.transform, 0, 300 - i * 120).transform);

			var wheelPanel = Ui("Mystery Wheel", c, 0, -2000, false);
			ch.MysteryWheelRect = Rect(wheelPanel);
			var w = Build.Add<SpinningWheel>(wheelPanel);
			var wp = wheelPanel.transform;
			w.WheelRect = Rect(Ui("Wheel", wp));
			w.BackButtonRect = Rect(Ui("Back Button Holder", wp, -300, 550));
			w.SpinButton = Pic("Spin Button", wp);
			w.SpinButtonSprites = new Sprite[2];
			w.TipRect = Rect(Ui("Tip", wp, 0, -450));
			w.TipText = Label("Text", w.TipRect.transform);
			w.PrizeRect = Rect(Ui("Prize", wp, 1000, 0));
			w.PrizeCount = Label("Count", w.PrizeRect.transform);
			w.Prizes = new GameObject[4];
			string[] prizes = { "Curse", "Potion", "Spell Book", "Coins" };
			for (int i = 0; i < 4; i++)
				w.Prizes[i] = Ui(prizes[i], w.PrizeRect.transform, 0, 0, false);
			// The view-ad button starts hidden at the same spot as the visible loading button.
			w.ViewAdButton = Ui("View Ad Button", wp, 0, -250, false);
			w.LoadingButton = Ui("Loading Button", wp, 0, -250);
			w.turningSound = Build.Add<AudioSource>(wheelPanel);
			// The coin prefab is the shared cached one from Prefabs.UiCoin.
			w.PrizeCoinPrefab = Prefabs.UiCoin();
			w._coinSpawnPoint = Rect(Ui("Coin Spawn", wp));
			w._coinDestination = Rect(Ui("Coin Destination", wp, 250, 600));
		}

		static void LevelMap()
		{
			var cam = Basics(16f, new Vector3(0, -40, -10));
			Build.Add<CharacterController>(cam.gameObject);

			var map = Build.Obj("Level Map");
			// The renderer bounds are centred on the origin with size 40 by 120, so the map spans
			// x -20 to 20 and y -60 to 60.
			Build.Add<Renderer>(map).bounds = new Bounds(Vector3.zero, new Vector3(40, 120, 0));
			var move = Build.Add<LevelMapMove>(map);
			move.selectedCamera = cam;
			var ui = Build.Add<LevelMapUIManager>(map);

			var crusty = Build.Obj("Crusty", map.transform);
			crusty.transform.position = new Vector3(5, -30, 0);
			Build.Add<AudioSource>(crusty);
			var cm = Build.Add<CrustyMap>(crusty);
			cm.Chest = Build.Child(crusty, "Chest");
			cm.Bubble = Build.Child(crusty, "Bubble");
			cm.Mouth = Build.Child(crusty, "Mouth");

			var avatar = Build.Obj("Avatar", map.transform);
			avatar.transform.position = new Vector3(0, -45, 0);
			var av = Build.Add<MapAvatar>(avatar);
			av.PictureRenderer = Build.Add<SpriteRenderer>(Build.Child(avatar, "Picture"));
			av.Wheel = Build.Child(avatar, "Wheel");
			Build.Add<SpriteRenderer>(av.Wheel);
			av.TxtName = Prefabs.TextMeshChild(avatar, "Name", false);
			av.TxtShadow = Prefabs.TextMeshChild(avatar, "Name Shadow Text", false);
			av.NameShadow = Build.Child(avatar, "Name Shadow", false);
			av.ChallengeButton = Build.Child(avatar, "Challenge Button", false);

			// Dialogue is a child of the camera, 10 units in front of it, so it moves with the
			// view; its text and shadow are TextMesh children.
			var dialogue = Build.Obj("Dialogue", cam.transform);
			dialogue.transform.localPosition = new Vector3(0, 0, 10);
			var d = Build.Add<Dialogue>(dialogue);
			d.CaptainPrefab = Prefabs.Captain();
			d.Text = Prefabs.TextMeshChild(dialogue, "Text");
			d.Shadow = Prefabs.TextMeshChild(dialogue, "Shadow");

			var canvas = Ui("UI Canvas", null);
			var cv = canvas.transform;
			ui.UICanvas = canvas;
			ui.CoinsCounter = Ui("Coins Counter", cv, 250, 600);
			ui.CoinsCounterText = Label("Text", ui.CoinsCounter.transform).gameObject;
			ui.SpinTimer = Ui("Spin Timer", cv, 0, 500, false);
			ui.SpinTimerText = Label("Text", ui.SpinTimer.transform);
			ui.ConnectionErrorObj = Ui("Connection Error", cv, 0, 500, false);
			Label("Text", ui.ConnectionErrorObj.transform, "No connection");
			ui.AddFriendsButton = Ui("Add Friends Button", cv, -250, -550);
			ui.DailySpinIconObj = Ui("Daily Spin Icon", cv, 250, -550, false);
			var icon = Build.Add<DailySpinIcon>(ui.DailySpinIconObj);
			icon.Flipper = Ui("Flipper", ui.DailySpinIconObj.transform);
			icon.SpinWheel = Ui("Wheel", ui.DailySpinIconObj.transform);
			ui.ShopIconObj = Ui("Shop Icon", cv, 250, -400);
			ui.ViewAdButton = Ui("View Ad Button", cv, -250, -400, false);
			Build.Add<CanvasRenderer>(ui.ViewAdButton);
			ui.ViewAdCoins = new GameObject[5];
			for (int i = 0; i < 5; i++)
				ui.ViewAdCoins[i] = Ui("Coin " + (i + 1), cv, -250, -400, false);
			// Null parent makes the unlock effect a root object; it starts inactive.
			ui.LevelUnlockEffect = Build.Obj("Level Unlock Effect", null, false);
			Build.Add<ParticleSystem>(ui.LevelUnlockEffect);

			// The shop's purchase refreshes HeaderBoard.current (Shop.cs:120): a bar whose
			// navigation is hidden, as the map shows its own coin counter.
			var bar = Ui("Header Board", cv, 0, 2000);
			var barNav = Ui("Navigation", bar.transform, 0, 0, false);
			// The bar's navigation object also takes its labels, and both are hidden together.
			HeaderBar(bar, barNav, barNav.transform);

			var sel = Build.Add<LevelSelection>(Ui("Level Selection", cv));
			var st = sel.transform;
			var header = Ui("Header", st);
			sel.HeaderRect = Rect(header);
			sel.LevelCounterText = Label("Chapter Name", header.transform);
			sel.HeaderNavigation = Ui("Navigation", header.transform);
			sel.BackButton = Ui("Back Button", header.transform, -300, 0, false);
			// The map's return button is the selection's back button: hidden while the daily spin
			// is open, so Escape then closes only the spin (LevelSelection.cs:129).
			ui.ReturnButton = sel.BackButton;
			var body = Ui("Level Map Body", st, 0, -2000);
			sel.LevelMapRect = Rect(body);
			var levels = Ui("Levels", body.transform);
			sel.LevelsRect = Rect(levels);
			sel.Levels = new RectTransform[16];
			for (int i = 0; i < 16; i++)
			{
				// Slots form a 4-column grid 150 apart: x is (i % 4) * 150 - 225 and y is 300 - (i
				// / 4) * 150. Slot 0 sits at (-225, 300), slot 5 at (-75, 150) and slot 15 at
				// (225, -150).
				var slot = Ui("Level " + (i + 1), levels.transform, (i % 4) * 150 - 225, 300 - (i / 4) * 150);
				Build.Add<Image>(slot);
				Label("Text", slot.transform);
				Ui("Lock", slot.transform);
				Pic("Star 1", slot.transform);
				Pic("Star 2", slot.transform);
				Pic("Star 3", slot.transform);
				sel.Levels[i] = Rect(slot);
			}
			sel.NextPageButton = Pic("Next Page", body.transform);
			sel.PreviousPageButton = Pic("Previous Page", body.transform);
			sel.StarSprites = new Sprite[2];
			sel.IdolSprites = new Sprite[2];
			sel.LevelSprite = new Sprite[2];
			// One page indicator per 16 levels of a chapter, by integer division.
			sel.PageNavigations = new Image[LevelFactory.LevelsPerChapter / 16];
			for (int i = 0; i < sel.PageNavigations.Length; i++)
				sel.PageNavigations[i] = Pic("Page " + (i + 1), body.transform);
			sel.ComingSoon = Ui("Coming Soon", body.transform, 0, 0, false);
			Label("Text", sel.ComingSoon.transform, "Coming soon");
		}

		static void BonusLevelsScene()
		{
			Basics(5f, new Vector3(0, 0, -10));
			var canvas = Ui("Canvas", null).transform;
			var bl = Build.Add<BonusLevels>(Ui("Bonus Levels", canvas));
			var b = bl.transform;
			var header = Ui("Header", b);
			bl.HeaderRect = Rect(header);
			Label("Title", header.transform, "Bonus Levels");
			bl.BackButton = Ui("Back Button", header.transform, -300, 0, false);
			bl.Hint = Ui("Hint", b, 0, -500, false);
			Label("Text", bl.Hint.transform, "Collect idols to unlock bonus levels");

			var body = Ui("Bonus Levels Body", b, 0, -2000);
			bl.LevelMapRect = Rect(body);
			var levels = Ui("Levels", body.transform);
			bl.LevelsRect = Rect(levels);
			bl.Levels = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				// Bonus slots are stacked 200 apart: y 300, 100, -100 and -300; each has a hidden
				// countdown with a text label.
				var slot = Ui("Bonus Level " + (i + 1), levels.transform, 0, 300 - i * 200);
				Build.Add<Image>(slot);
				Label("Number", slot.transform);
				Ui("Lock", slot.transform);
				Pic("Star 1", slot.transform);
				Pic("Star 2", slot.transform);
				Pic("Star 3", slot.transform);
				Label("Text", Ui("Count Down", slot.transform, 0, 0, false).transform);
				bl.Levels[i] = slot;
			}
			bl.NextPageButton = Pic("Next Page", body.transform);
			bl.PreviousPageButton = Pic("Previous Page", body.transform);
			bl.IdolSprites = new Sprite[2];
			bl.LevelSprite = new Sprite[2];
			// As many indicators as BonusLevels.Awake counts pages (BonusLevels.cs:87).
			bl.PageNavigations = new Image[BonusLevelFactory.TotalBonusLevels / 4 + 1];
			for (int i = 0; i < bl.PageNavigations.Length; i++)
				bl.PageNavigations[i] = Pic("Page " + (i + 1), body.transform);
		}
	}
}
