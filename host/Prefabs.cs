// Builders of the Resources prefabs the menu scripts load (Shop, DailySpin, SoundManager,
// SocialManager, MenuTransition, LevelMap/*) and of the prefabs the menu scenes' fields hold.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Builds the menu prefabs: Register creates the ones loaded by Resources path, while Captain
	/// and UiCoin create field-held prefabs on demand.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>
		/// Caches for Captain and UiCoin, so repeated scene builds share one prefab of each; a
		/// Unity object tests false when it is null or destroyed.
		/// </summary>
		static GameObject captain, uiCoin;

		public static void Register()
		{
			SoundManagerPrefab();
			// SocialManager needs no child objects, only its component.
			var social = Build.Prefab("SocialManager");
			Build.Add<SocialManager>(social);

			var fade = Build.Prefab("MenuTransition");
			// The SpriteRenderer is added before MenuTransition, so the renderer already exists on
			// the object when the script is attached.
			Build.Add<SpriteRenderer>(fade);
			Build.Add<MenuTransition>(fade);

			ShopPrefab();
			DailySpinPrefab();
			LevelMapHeads();
		}

		// A prefab no Resources path names: a field holds it.
		public static GameObject FieldPrefab(string name)
		{
			// The new prefab is recorded in Build.NewPrefabs; it gets no Resources path name.
			var go = GameObject.CreatePrefab(name);
			Build.NewPrefabs.Add(go);
			return go;
		}

		// A TextMesh child with the Renderer the scripts sort it by.
		public static TextMesh TextMeshChild(GameObject parent, string name, bool active = true)
		{
			var go = Build.Child(parent, name, active);
			// The Renderer is added before the TextMesh on the same child object.
			Build.Add<Renderer>(go);
			return Build.Add<TextMesh>(go);
		}

		static void SoundManagerPrefab()
		{
			var go = Build.Prefab("SoundManager");
			// SoundManager.init takes sources 0-8 by position (SoundManager.cs:99-109).
			for (int i = 0; i < 9; i++)
				Build.Add<AudioSource>(go);
			// The clip arrays are sized with null entries, one per sound slot the script indexes.
			var sm = Build.Add<SoundManager>(go);
			sm.CreateFireSound = new AudioClip[2];
			sm.ItemRevealSounds = new AudioClip[3];
			sm.BoosterSounds = new AudioClip[6];
			sm.LevelStarReachSounds = new AudioClip[4];
			sm.SpellBookOpenClose = new AudioClip[2];
		}

		// The captain Dialogue puts on the map's cut-scenes, its Animator set as the Inspector sets it.
		public static GameObject Captain()
		{
			// Returns the cached captain when it exists, so every Dialogue shares one prefab.
			if (captain)
				return captain;
			captain = FieldPrefab("Captain");
			Build.Add<SpriteRenderer>(captain);
			Build.Add<AudioSource>(captain);
			var anim = Build.Add<Animator>(captain);
			var c = Build.Add<Captain>(captain);
			c.anim = anim;
			c.LaughSounds = new AudioClip[4];
			c.AngrySounds = new AudioClip[1];
			c.Mumbles = new AudioClip[7];
			c.Aha = new AudioClip[2];
			// Two inactive blink children; the talking and laughing sprite arrays below are sized
			// with null entries.
			c.Blinks = new[] { Build.Child(captain, "Blink 1", false), Build.Child(captain, "Blink 2", false) };
			c.TalkingSprites = new Sprite[5];
			c.LaughingSprites = new Sprite[3];
			return captain;
		}

		// The coin SpinningWheel flies to the header (a RectTransform, SpinningWheel.cs:483).
		public static GameObject UiCoin()
		{
			if (uiCoin)
				return uiCoin;
			uiCoin = FieldPrefab("Prize Coin");
			// The RectTransform is added explicitly, because the prefab starts as a plain object.
			Build.Add<RectTransform>(uiCoin);
			Build.Add<Image>(uiCoin);
			return uiCoin;
		}

		static void ShopPrefab()
		{
			// The Shop prefab slides in through DroppingWindow and has six coin packs.
			var go = Build.Prefab("Shop");
			Build.Add<DroppingWindow>(go);
			var shop = Build.Add<Shop>(go);
			shop.CoinPrices = new Text[6];
			for (int i = 0; i < 6; i++)
			{
				var pack = Build.Child(go, "Pack " + (i + 1));
				// Packs are stacked 1.2 units apart, from y 3 for pack 1 down to y -3 for pack 6
				// (3 - 5 * 1.2).
				pack.transform.localPosition = new Vector3(0, 3 - i * 1.2f, 0);
				shop.CoinPrices[i] = Build.Add<Text>(Build.Child(pack, "Price"));
			}
		}

		static void DailySpinPrefab()
		{
			var go = Build.Prefab("DailySpin");
			Build.Add<DroppingWindow>(go);
			Build.Add<AudioSource>(go);
			var ds = Build.Add<DailySpin>(go);

			// Clicks find their target by name with Physics2D.OverlapPoint (DailySpin.cs:395-420).
			ds.SpinBoardPivot = Build.Child(go, "Spin Board Pivot");
			// The spin button's local y is 8 under a pivot at y -12, so it sits at y -4 relative
			// to the prefab root.
			ds.SpinBoardPivot.transform.localPosition = new Vector3(0, -12, 0);
			var spin = Build.Child(ds.SpinBoardPivot, "SpinButton");
			spin.transform.localPosition = new Vector3(0, 8, 0);
			// The 3 by 1.5 collider is what an OverlapPoint at the click position hits; the name
			// "SpinButton" is how DailySpin identifies it.
			Build.Add<Collider2D>(spin).size = new Vector2(3, 1.5f);
			Build.Add<Button>(spin);
			// Only "Free Spin" starts visible; "Stop" and "Paid Spin" start hidden.
			ds.SpinButtons = new[] { Build.Child(spin, "Free Spin"), Build.Child(spin, "Stop", false), Build.Child(spin, "Paid Spin", false) };

			ds.Wheel = Build.Child(go, "Wheel");
			ds.Prizes = new GameObject[10];
			for (int i = 0; i < 10; i++)
			{
				// Prize i is upright when the wheel stands at 36 * i + 26 degrees (DailySpin.cs:112-133).
				ds.Prizes[i] = Build.Child(ds.Wheel, "Prize " + (i + 1));
				// The negative angle cancels the wheel's own angle: prize 1 gets -26 degrees and
				// prize 10 gets -350, so the wheel at 36i + 26 degrees brings prize i back to 0.
				ds.Prizes[i].transform.localRotation = Quaternion.Euler(0, 0, -(36f * i + 26f));
			}
			ds.Flipper = Build.Child(go, "Flipper");
			ds.CloseButton = Build.Child(go, "CloseSpin");
			// The close button sits at (4, 6) and, like the spin button, has a collider so it can
			// be hit by point.
			ds.CloseButton.transform.localPosition = new Vector3(4, 6, 0);
			Build.Add<Collider2D>(ds.CloseButton);
			Build.Add<Button>(ds.CloseButton);

			ds.PrizeBoard = Build.Child(go, "Prize Board", false);
			// Six digit renderers under the inactive prize board. The icon names are in the same
			// order as PrizeIcons: coins first, then boosters 1 to 5.
			ds.PrizeDigits = new SpriteRenderer[6];
			for (int i = 0; i < 6; i++)
				ds.PrizeDigits[i] = Build.Add<SpriteRenderer>(Build.Child(ds.PrizeBoard, "Digit " + (i + 1)));
			ds.PrizeIcons = new GameObject[6];
			string[] icons = { "Coins", "Booster 1", "Booster 2", "Booster 3", "Booster 4", "Booster 5" };
			for (int i = 0; i < 6; i++)
				ds.PrizeIcons[i] = Build.Child(ds.PrizeBoard, icons[i], false);
			ds.AllDigits = new Sprite[10];
			ds.LaughSounds = new AudioClip[3];

			var effect = Build.Child(go, "Win Effect", false);
			// The win effect starts hidden and carries a ParticleSystem and a Renderer.
			Build.Add<ParticleSystem>(effect);
			Build.Add<Renderer>(effect);
			ds.WinEffect = new[] { effect };
		}

		/// <summary>
		/// Each map head is a Resources prefab under "LevelMap/" with a sprite renderer and an
		/// audio source; callers add the script for that head.
		/// </summary>
		static GameObject Head(string name)
		{
			var go = Build.Prefab("LevelMap/" + name);
			Build.Add<SpriteRenderer>(go);
			Build.Add<AudioSource>(go);
			return go;
		}

		/// <summary>
		/// Explorer, Simon and Wizard share the ExplorerHead script with five talk sprites and five
		/// mumbles.
		/// </summary>
		static void ExplorerLike(string name)
		{
			var e = Build.Add<ExplorerHead>(Head(name));
			e.TalkSprites = new Sprite[5];
			e.Mumbles = new AudioClip[5];
		}

		static void LevelMapHeads()
		{
			var crustyObj = Head("Crusty");
			var crusty = Build.Add<Crusty>(crustyObj);
			crusty.Mouth = Build.Child(crustyObj, "Mouth", false);
			crusty.Bubble = Build.Child(crustyObj, "Bubble", false);
			crusty.Eyebrows = new[] { Build.Child(crustyObj, "Eyebrow Left", false), Build.Child(crustyObj, "Eyebrow Right", false) };
			crusty.LaughingSprites = new Sprite[4];
			crusty.TalkSprites = new Sprite[5];
			crusty.AngryTalkSprites = new Sprite[5];
			crusty.Mumbles = new AudioClip[5];
			crusty.LaughSounds = new AudioClip[3];

			var roger = Head("Roger");
			var r = Build.Add<RogerHead>(roger);
			r.anim = Build.Add<Animator>(roger);
			r.Mumbles = new AudioClip[4];
			var pete = Head("LittlePete");
			var p = Build.Add<LittlePete>(pete);
			p.anim = Build.Add<Animator>(pete);
			p.Mumbles = new AudioClip[5];
			var web = Head("MrWeb");
			var w = Build.Add<MrWeb>(web);
			w.anim = Build.Add<Animator>(web);
			w.Mumbles = new AudioClip[5];

			ExplorerLike("Explorer");
			ExplorerLike("Simon");
			ExplorerLike("Wizard");
			// Skeleton gets only the base head and no script.
			Head("Skeleton");
		}
	}
}
