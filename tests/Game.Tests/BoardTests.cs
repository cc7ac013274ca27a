using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class BoardTests
	{
		static GameManager Game => GameManager.current;
		static Level Board => GameManager.current.getLevel();
		static int Score => GameBoardHeader.current.GetScore();
		static int Moves => GameBoardHeader.current.GetMovesLeft();

		// A swipe; moves are read half a second on, before any cascade could end the level; then
		// the blasts, falls and refills until the board is still. Returns the points it scored.
		static int Move(int c, int r, string dir)
		{
			int score = Score;
			Host.Game.Swipe(c, r, dir);
			Play.Wait(0.5f);
			moves = Moves;
			for (float t = 0; t < 15 && !(Game.IsLanded && Full()); t += 0.1f)
				Play.Wait(0.1f);
			Play.Wait(0.5f);
			return Score - score;
		}

		static int moves;

		static string Colours() =>
			string.Join(" ", Enumerable.Range(0, 81).Select(i => Board.GetJewel(i % 9, i / 9)?.color));

		static bool Full() =>
			Enumerable.Range(0, 81).All(i => Board.GetJewel(i % 9, i / 9) != null && Board.GetJewel(i % 9, i / 9).IsLanded);

		// A board with no move and no run (three colours on diagonals), then yellow on the cells
		// given.
		static void Paint(params int[] yellow)
		{
			string[] three = { "blue", "red", "green" };
			for (int i = 0; i < 81; i++)
			{
				Jewel j = Board.GetJewel(i % 9, i / 9);
				j.color = j.tag = three[(i % 9 + i / 9) % 3];
			}
			for (int i = 0; i < yellow.Length; i += 2)
				Board.GetJewel(yellow[i], yellow[i + 1]).color = "yellow";
		}

		// Job 5: objectives window, Play, a swap with no match swaps back, a swap that makes two
		// runs of three clears them, scores, spends a move, and the board falls and refills.
		[Fact]
		public void PlayALevel()
		{
			Play.NewPlayerInLevelOne();
			ScoreManager.instance().OnLevelCompleted(1, 3, 900);
			SceneManager.LoadScene("GameLevel");
			Play.Wait(2);
			Assert.True(Game.LevelObjectivesRect.gameObject.activeSelf);
			Assert.Null(Board.GetJewel(4, 4));

			Play.Click("GameManager.OnObjectivesPlayClicked");
			Play.Wait(3);
			Assert.Equal(GameManager.GameModes.Play, Game.GameMode);
			Assert.False(Game.LevelObjectivesRect.gameObject.activeSelf);
			Assert.True(Full());
			string start = Colours();

			Assert.Equal(0, Move(0, 8, "right"));
			Assert.Equal(start, Colours());
			Assert.Equal(20, moves);

			// Green up into row 5 (greens at 3..5) and red down into column 4 (reds at rows 2..4).
			Assert.True(Move(4, 4, "up") >= 60);
			Assert.Equal(19, moves);
			Assert.True(Full());
			Assert.NotEqual(start, Colours());
			Play.NoErrors();
		}

		// Job 6, the specials: 4 in a row makes silver, whose match clears its row; an L makes
		// gold, whose match blasts around it; 5 in a row makes an orb, whose swap with a jewel
		// clears that colour (the tutorials of levels 2, 3 and 7 lay these boards).
		[Fact]
		public void SpecialJewelsFormAndBlast()
		{
			Play.LoadLevel(2, 1);
			Assert.Equal(70, Move(3, 5, "right"));
			Assert.Equal(1, Board.GetJewel(4, 3).PowerUp);
			Assert.True(Move(4, 3, "left") >= 9 * 10 + 20);

			Play.LoadLevel(3, 2);
			Move(4, 3, "left");
			Assert.Equal(2, Board.GetJewel(3, 3).PowerUp);
			Assert.True(Move(3, 3, "down") >= 9 * 10 + 40);

			Play.LoadLevel(7, 6);
			Move(3, 5, "right");
			Assert.Equal("orb", Board.GetJewel(4, 3).tag);
			int reds = Enumerable.Range(0, 81).Count(i => Board.GetJewel(i % 9, i / 9)?.color == "red");
			Assert.True(Move(4, 3, "right") >= reds * 10);
			Play.NoErrors();
		}

		// Job 6, the swap combos: silver+silver, gold+gold, silver+gold (level 5's tutorial),
		// orb+orb clears the whole board (orb+jewel: SpecialJewelsFormAndBlast).
		[Fact]
		public void SwapCombosBlast()
		{
			Play.LoadLevel(5, 4);
			Assert.True(Move(7, 7, "down") >= 17 * 10);
			Assert.True(Move(4, 3, "up") >= 12 * 10);
			Assert.True(Move(1, 1, "up") >= 45 * 10);
			Assert.True(Full());

			// Two orbs side by side on level 1, made as the game's orb booster makes one.
			Play.LoadLevel(1, 1);
			Board.GetJewel(4, 4).SetPowerUp(3, false, false);
			Board.GetJewel(5, 4).SetPowerUp(3, false, false);
			Play.Wait(1);
			Assert.True(Move(4, 4, "right") >= 70 * 10);
			Assert.True(Full());
			Play.NoErrors();
		}

		// Job 9: level 1's tutorial takes only its own moves, then play resumes; the idle hand
		// shows a move; a board with no move left is reshuffled; level 99's tutorial.
		[Fact]
		public void HelpTutorialHintAndReshuffle()
		{
			Play.NewPlayerInLevelOne();
			Play.PressPlay();
			Assert.Equal(GameManager.GameModes.Hint, Game.GameMode);
			Play.Click("HintManager.OnContinueButtonPressed");
			Play.Wait(2);
			Play.Click("HintManager.OnContinueButtonPressed");
			Play.Wait(2);

			// The tutorial's second move, played first, is refused; its two moves in order pass.
			Assert.Equal(0, Move(6, 3, "left"));
			Assert.True(Move(4, 4, "up") > 0);
			Assert.True(Move(6, 3, "left") > 0);
			Assert.Equal(18, moves);
			Play.Click("HintManager.OnContinueButtonPressed");
			Play.Wait(2);
			Assert.Equal(GameManager.GameModes.Play, Game.GameMode);

			// Idle for 10 s: the hand points at a possible move.
			Assert.False(Game.HintHandObj.activeSelf);
			float idle = 0;
			for (; idle < 12 && !Game.HintHandObj.activeSelf; idle += 0.5f)
				Play.Wait(0.5f);
			Assert.InRange(idle, 8, 11.5f);
			Jewel hinted = Board.GetHint().jewels[0];
			Assert.True(Vector3.Distance(hinted.MyTransform.position, HintHand.current.transform.position) < 1);

			// A board with no move left (three colours on diagonals): a try is refused and the
			// board is reshuffled into one with a move.
			Paint();
			Assert.Equal(0, Board.GetHint().length);
			Assert.Equal(0, Move(0, 0, "right"));
			Assert.True(Board.GetHint().length > 0);
			Assert.True(Full());

			// Level 99's tutorial: its two moves set off the golds beside the skull, which breaks
			// on the second blast; then play.
			Play.LoadLevel(99, 98);
			Assert.Equal(GameManager.GameModes.Hint, Game.GameMode);
			Play.Click("HintManager.OnContinueButtonPressed");
			Play.Wait(2);
			Host.Game.Swipe(6, 5, "up");
			Play.Wait(3);
			Assert.NotNull(Board.GetBlockAtLocation(4, 6));
			Host.Game.Swipe(2, 6, "down");
			Play.Wait(5);
			Assert.Null(Board.GetBlockAtLocation(4, 6));
			Assert.Equal(GameManager.GameModes.Play, Game.GameMode);
			Play.NoErrors();
		}

		// The match rules: a run of 3 is plain; a 4 crossed makes gold on the shared jewel, not
		// silver (an L: SpecialJewelsFormAndBlast); 5 or more make an orb on the run's third jewel.
		[Fact]
		public void MatchRules()
		{
			Play.LoadLevel(1, 1);
			Paint(0, 0, 1, 0, 2, 0);
			Match m = Board.FindBestMatch(string.Empty, string.Empty);
			Assert.Equal(new[] { 3, 0 }, new[] { m.length, m.powerUp });

			Paint(0, 8, 1, 8, 2, 8, 3, 8, 1, 7, 1, 6);
			m = Board.FindBestMatch(string.Empty, string.Empty);
			Assert.Equal(new[] { 6, 2 }, new[] { m.length, m.powerUp });
			Assert.Equal(Board.GetJewel(1, 8).id, m.powerUpId);

			Paint(8, 0, 8, 1, 8, 2, 8, 3, 8, 4, 8, 5, 7, 2, 6, 2);
			m = Board.FindBestMatch(string.Empty, string.Empty);
			Assert.Equal(new[] { 6, 3 }, new[] { m.length, m.powerUp });
			Assert.Equal(Board.GetJewel(8, 2).id, m.powerUpId);
			Play.NoErrors();
		}
	}
}
