/*
 * Holds one level's settings and live counters, and answers board questions for the rest of the
 * game. The constructor copies the level definition, then replaces moves, star scores and bomb
 * phase when LevelOverrideManager is loaded and reports a positive move count for the level. Map
 * holds integer cell codes, while BlockMap, GhostMap and LeaveMap hold the objects placed on
 * cells; jewels are not stored here but fetched through PoolManager.current. Teleporters, torches
 * and torch switches are registered through the Add methods, and InitLevel must run after those
 * calls to pair them. Win and loss checks, hint search and match detection all scan the Columns by
 * Rows area of these grids.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Level
{
    /// <summary>
    /// Level number as given to the constructor; bonus levels keep the positive number here and
    /// only negate it for the override lookup.
    /// </summary>
    public int LevelNumber;
    public bool ShowHint;
    public int Score2Star;
    /// <summary>
    /// Star thresholds the game uses; the constructor may replace them with override values, while
    /// DefaultScore2 and DefaultScore3 keep the values from the level definition.
    /// </summary>
    public int Score3Star;

    /// <summary>
    /// Move budget after any override; DefaultMoves keeps the level definition's value, so the two
    /// differ only when an override was applied.
    /// </summary>
    public int MaxMoves;
    public int TimeLimit;
    /// <summary>
    /// Not set by the constructor, so it starts at 0 until other code assigns it.
    /// </summary>
    public int MovesLeft;
    /// <summary>
    /// Starts equal to TimeLimit and is left for other code to count down.
    /// </summary>
    public int TimeLeft;
    public int TargetScore;
    public int AcornDropInterval;
    public int BombDropInterval;
    /// <summary>
    /// Lock and degree settings for up to four puzzle groups, matched by suffix with PuzzleType to
    /// PuzzleType4; group 1 covers map codes 90 to 99, group 2 covers 190 to 199, group 3 covers
    /// 290 to 299 and group 4 covers 390 to 399.
    /// </summary>
    public int PuzzleLock, PuzzleDegree, PuzzleLock2, PuzzleDegree2, PuzzleLock3, PuzzleDegree3, PuzzleLock4, PuzzleDegree4;
    public int SwitchLock;
    public int BananaCount;
    /// <summary>
    /// Starts at BananaCount; IsLevelCompleted refuses completion while it is above zero.
    /// </summary>
    public int BananaLeft;
    public int TimeBonusInterval;
    /// <summary>
    /// Starts at TimeBonusInterval, so the first bonus countdown is a full interval.
    /// </summary>
    public int TimeBonusLeft;
    public bool IsBonusLevel;
    /// <summary>
    /// Level-definition values kept beside their possibly overridden counterparts MaxMoves,
    /// Score2Star, Score3Star and BombPhase.
    /// </summary>
    public int DefaultMoves;
    public int DefaultScore2;
    public int DefaultScore3;
    public int DefaultBomPhase;
    public int PreScores;
    /// <summary>
    /// Number of cells with codes 30 to 35 that makes IsLevelFailed report a loss; 0 or less turns
    /// that loss check off.
    /// </summary>
    public int SpreadCountLossCondition;
    public bool AllowSecondRowDrop;

    /// <summary>
    /// Defaults that the constructor replaces; every scan below stops at Columns and Rows, not at
    /// the 10 by 10 size of the arrays.
    /// </summary>
    public int Columns = 9;
    public int Rows = 9;
    public int JewelTypes = 6;
    public bool PreSpawnLevel = true;

    /// <summary>
    /// Indexed as [column, row]. The constructor replaces this array with the caller's own array,
    /// so its size comes from the level data.
    /// </summary>
    public int[,] Map = new int[10, 10];
    /// <summary>
    /// Object grids are fixed at 10 by 10, so any Columns or Rows above 10 would index past them.
    /// </summary>
    public Block[,] BlockMap = new Block[10, 10];
    public Ghost[,] GhostMap = new Ghost[10, 10];
    public Leaves[,] LeaveMap = new Leaves[10, 10];

    /// <summary>
    /// Searched linearly by GetTeleporterAtLocation on every map lookup, so a teleporter's code
    /// hides the Map value of its cell.
    /// </summary>
    public List<Teleporter> teleporters = new List<Teleporter>();
    public List<Torch> torches = new List<Torch>();
    public List<TorchSwitch> torchSwitches = new List<TorchSwitch>();

    /// <summary>
    /// Default before construction only; the constructor always assigns BombPhase from its argument
    /// or from an override.
    /// </summary>
    public int BombPhase = 10;
    /// <summary>
    /// A value of -1 means the group is absent; GetTotalObjectives treats any value of 0 or more as
    /// a puzzle goal.
    /// </summary>
    public int PuzzleType = -1, PuzzleType2 = -1, PuzzleType3 = -1, PuzzleType4 = -1;

    /// <summary>
    /// Stays empty unless an override with a positive move count was applied, in which case it
    /// takes the override manager's version string.
    /// </summary>
    public string ConfigVersion = string.Empty;

    /// <summary>
    /// Replaced in the constructor by the caller's lists, so the caller and this level share the
    /// same list objects.
    /// </summary>
    public List<DropLocation> DropLocations = new List<DropLocation>();
    public List<DropLocation> HorizontalRopes = new List<DropLocation>();
    public List<DropLocation> VerticalRopes = new List<DropLocation>();

    /*
	 0 = empty cell
	 1 = normal blue jewel
	 2 = normal green jewel
	 3 = normal orange jewel
	 4 = normal purple jewel
	 5 = normal red jewel
	 6 = normal yellow jewel
	 7 = teleporter 1
	 8 = teleporter a
	 9 = teleporter 2
	 10 = lock 1 2 hits
	 11 = lock 2 2 hits
	 12 = lock 3 2 hits
	 13 = lock 4 2 hits
	 14 = lock 4 1 hits
	 15 = lock 4 0 hits
	 16 = bomb 1
	 17 = bonus x1
	 18 = bonus x2
	 19 = rope segment
	 20 = android fruit
	 21 = android dirt
	 22 = blurr
	 23 = withered leaves
	 24 = teleporter b
	 25 = ghost
	 26 = normal red fruit and green leaves
	 27 = normal armored jewel
	 28 = VERTICAL mole
	 29 = horizontal hole guard
	 30 = vertical hole guard
	 31 = stone guard
	 32 = diagonal hole guard
	 35 = sap on jewel
	 36 = sap teleporters
	 37 = blackblock
	 39 = normal fruit
	 40 = double fruit
	 70 = multiple key squirrel
	 71 = double key squirrel
	 72 = hand on blue jewel
	 73 = cloud
	 74 = raptor
	 75 = egg puzzle
	 76 = thunder cloud
	 77 = ice puzzle
	 78 = stone puzzle
	 80 = normal switch
	 81 = half open switch
	 88 = fruit growth BasicCocoon.prefab
	 90 = puzzle 1
     91 = puzzle 1 revealed 1
     92 = puzzle 1 revealed 2
     93 = puzzle 1 revealed 3

    110 = breakable ice from ice puzzle
    190 = puzzle 2
    191 = puzzle 2 revealed 1
    192 = puzzle 2 revealed 2
    193 = puzzle 2 revealed 3

    210 = breakable ice from secnd ice puzzle
    211 = upper block of stoen puzzle
    212 = lower block of stone puzzle
    290 = puzzle 3
    291 = puzzle 3 revealed 1
    292 = puzzle 3 revealed 2
    293 = puzzle 3 revealed 3

    310 = breakable ice on second puzzle on puzzle 3
    311 = breakable ice on first puzzle on puzzle 3
    390 = puzzle 4
    391 = puzzle 4 revealed 1
    392 = puzzle 4 revealed 2
    393 = puzzle 4 revealed 3

    1(9yz) = switch lock 1. z = Lock Type y = Degree x=10+y
    2(9yz) = switch lock 2
    3(9yz) = switch lock 3

	1000 + torchcode  = torch.  even torch codes is default off the rest is default on

	*/

    public Level(int _levelNumber, int _columns, int _rows, int[,] _map, bool _showHint, int _jewelTypes, bool _preSpawnLevel, int _maxMoves, int _timeLimit, int _targetScore,
        int _Score2Star, int _Score3Star, int _bombDropInterval, int _bombPhase, int _puzzleType, int _puzzleLock, int _puzzleDegree,
        int _puzzleType2, int _puzzleLock2, int _puzzleDegree2, int _puzzleType3, int _puzzleLock3, int _puzzleDegree3,
        int _puzzleType4, int _puzzleLock4, int _puzzleDegree4, int _bananaCount, int _spreadCountLossCondition, int _timeBonusInterval, int _switchLock, int _acornDropInterval,
        bool _allowSecondRowDrop, List<DropLocation> _dropLocations, List<DropLocation> _horizontalRopes, List<DropLocation> _verticalRopes, bool _isBonus)
    {
        // Keeps a reference to the caller's array, so setLevelMapCodeAtLocation later changes that
        // same array.
        Map = _map;
        // The object grids are rebuilt empty for each level; blocks, ghosts and leaves are filled
        // in later through the Set methods.
        BlockMap = new Block[10, 10];
        GhostMap = new Ghost[10, 10];
        LeaveMap = new Leaves[10, 10];
        LevelNumber = _levelNumber;
        Columns = _columns;
        Rows = _rows;
        IsBonusLevel = _isBonus;
        ShowHint = _showHint;

        // Chained assignment stores the level-definition value in both the default field and the
        // live field before any override.
        DefaultScore2 = Score2Star = _Score2Star;
        DefaultScore3 = Score3Star = _Score3Star;
        JewelTypes = _jewelTypes;
        PreSpawnLevel = _preSpawnLevel;

        // MaxMoves and BombPhase start equal to their defaults; the override block below can
        // replace them, and the defaults keep the original values.
        DefaultMoves = MaxMoves = _maxMoves;
        DefaultBomPhase = BombPhase = _bombPhase;

        // Overrides apply only when a LevelOverrideManager instance exists and reports that it has
        // loaded.
        if (LevelOverrideManager.current != null && LevelOverrideManager.current.IsLoaded)
        {
            // Bonus levels are looked up under the negated number, so bonus level 5 uses key -5
            // and does not share overrides with regular level 5.
            int levelNumber = _levelNumber;
            if (_isBonus)
            {
                levelNumber = -levelNumber;
            }

            // A move count of 0 or less from the override means no override; when it is positive,
            // moves, both star scores, bomb phase and ConfigVersion are replaced together.
            if (LevelOverrideManager.current.GetMoves(levelNumber) > 0)
            {
                MaxMoves = LevelOverrideManager.current.GetMoves(levelNumber);
                Score2Star = LevelOverrideManager.current.Get2StarScore(levelNumber);
                Score3Star = LevelOverrideManager.current.Get3StarScore(levelNumber);
                BombPhase = LevelOverrideManager.current.GetBombPhase(levelNumber);

                ConfigVersion = LevelOverrideManager.current.ConfigVersion;
            }

        }

        // Time, target score, drop intervals and puzzle settings always come from the constructor
        // arguments; the override block does not touch them.
        TimeLeft = TimeLimit = _timeLimit;
        TargetScore = _targetScore;
        BombDropInterval = _bombDropInterval;
        PuzzleType = _puzzleType;
        PuzzleLock = _puzzleLock;
        PuzzleDegree = _puzzleDegree;

        PuzzleType2 = _puzzleType2;
        PuzzleLock2 = _puzzleLock2;
        PuzzleDegree2 = _puzzleDegree2;

        PuzzleType3 = _puzzleType3;
        PuzzleLock3 = _puzzleLock3;
        PuzzleDegree3 = _puzzleDegree3;

        PuzzleType4 = _puzzleType4;
        PuzzleLock4 = _puzzleLock4;
        PuzzleDegree4 = _puzzleDegree4;

        // BananaLeft begins equal to the total so it can count down to 0.
        BananaLeft = BananaCount = _bananaCount;
        SpreadCountLossCondition = _spreadCountLossCondition;
        // Interval and remaining time start equal, so the first bonus countdown runs for a full
        // interval.
        TimeBonusInterval = TimeBonusLeft = _timeBonusInterval;
        SwitchLock = _switchLock;
        AcornDropInterval = _acornDropInterval;
        AllowSecondRowDrop = _allowSecondRowDrop;

        // The three lists are stored as given, with no copy and no null check.
        DropLocations = _dropLocations;
        HorizontalRopes = _horizontalRopes;
        VerticalRopes = _verticalRopes;
    }

    /// <summary>
    /// Counts goal types for display; any of the four puzzle groups counts as the puzzle goal.
    /// </summary>
    public int GetTotalObjectives()
    {
        // Each goal kind adds at most one, whatever its size; for example a target score of 5000
        // plus two puzzle groups gives 2.
        int objective = 0;
        if (TargetScore > 0)
        {
            objective++;
        }

        // MapContainsBlocks also asks PoolManager for active acorns and dirt, so the result can
        // change during play as well as with the level data.
        if (MapContainsBlocks())
        {
            objective++;
        }

        if (BananaCount > 0)
        {
            objective++;
        }

        if (PuzzleType >= 0 || PuzzleType2 >= 0 || PuzzleType3 >= 0 || PuzzleType4 >= 0)
        {
            objective++;
        }

        // A switch goal counts only when the map holds at least one odd code from 81 to 89.
        if (GetSwitchCount() > 0)
        {
            objective++;
        }

        return objective;
    }

    /// <summary>
    /// Every goal must be met for completion, and checking stops at the first one that is still
    /// open.
    /// </summary>
    public bool IsLevelCompleted()
    {
        // A target score of 0 or less skips the score check; otherwise the current score comes
        // from GameBoardHeader.current.
        if (TargetScore > 0 && GameBoardHeader.current.GetScore() < TargetScore)
        {
            return false;
        }

        // Any remaining block code, ghost, leaf, lit torch, acorn or dirt keeps the level open.
        if (MapContainsBlocks())
        {
            return false;
        }

        // Each puzzle check returns true when its group has no puzzle blocks, so levels without
        // puzzles pass these four steps.
        if (!IsPuzzleSolved())
        {
            return false;
        }

        if (!IsPuzzle2Solved())
        {
            return false;
        }

        if (!IsPuzzle3Solved())
        {
            return false;
        }

        if (!IsPuzzle4Solved())
        {
            return false;
        }

        // Fruit, acorns and dirt still active in the pool, or bananas still owed, each keep the
        // level from completing.
        if (PoolManager.current.GetActiveFruitCount() > 0 || BananaLeft > 0 || PoolManager.current.GetActiveAcornCount() > 0 || PoolManager.current.GetActiveDirtCount() > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Loss is judged only by counting cells whose code is 30 to 35 inclusive, as seen through
    /// getLevelMapItemAtLocation.
    /// </summary>
    public bool IsLevelFailed()
    {
        int WreackCount = 0;

        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                // Teleporter cells report the teleporter's code here instead of the Map value.
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 30 && getLevelMapItemAtLocation(colIndex, rowIndex) <= 35)
                {
                    WreackCount += 1;
                }
            }
        }

        // Both conditions are needed: for example with SpreadCountLossCondition 4, four cells
        // coded 31 fail the level, while a condition of 0 never fails however many cells match.
        if (WreackCount >= SpreadCountLossCondition && SpreadCountLossCondition > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True unless some cell with code 90 to 99 holds a block that is not yet resolved; cells in
    /// that range without a block are ignored.
    /// </summary>
    public bool IsPuzzleSolved()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 90 && getLevelMapItemAtLocation(colIndex, rowIndex) < 100 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    // The block on these cells is expected to be a Puzzle; a block of any other
                    // type makes this cast throw InvalidCastException.
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    if (!puzzle.IsResolved())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same check as IsPuzzleSolved, for codes 190 to 199.
    /// </summary>
    public bool IsPuzzle2Solved()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 190 && getLevelMapItemAtLocation(colIndex, rowIndex) < 200 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    if (!puzzle.IsResolved())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same check as IsPuzzleSolved, for codes 290 to 299.
    /// </summary>
    public bool IsPuzzle3Solved()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 290 && getLevelMapItemAtLocation(colIndex, rowIndex) < 300 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    if (!puzzle.IsResolved())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same check as IsPuzzleSolved, for codes 390 to 399.
    /// </summary>
    public bool IsPuzzle4Solved()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 390 && getLevelMapItemAtLocation(colIndex, rowIndex) < 400 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    if (!puzzle.IsResolved())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Calls Reveal on every puzzle block standing on a cell coded 90 to 99; cells without a block
    /// are skipped.
    /// </summary>
    public void RevealPuzzles()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 90 && getLevelMapItemAtLocation(colIndex, rowIndex) < 100 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    puzzle.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Reveals the group on codes 190 to 199, the same way as RevealPuzzles.
    /// </summary>
    public void RevealPuzzles2()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 190 && getLevelMapItemAtLocation(colIndex, rowIndex) < 200 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    puzzle.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Reveals the group on codes 290 to 299, the same way as RevealPuzzles.
    /// </summary>
    public void RevealPuzzles3()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 290 && getLevelMapItemAtLocation(colIndex, rowIndex) < 300 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    puzzle.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Reveals the group on codes 390 to 399, the same way as RevealPuzzles.
    /// </summary>
    public void RevealPuzzles4()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (getLevelMapItemAtLocation(colIndex, rowIndex) >= 390 && getLevelMapItemAtLocation(colIndex, rowIndex) < 400 && GetBlockAtLocation(colIndex, rowIndex) != null)
                {
                    Puzzle puzzle = (Puzzle)GetBlockAtLocation(colIndex, rowIndex);

                    puzzle.Reveal();
                }
            }
        }
    }

    /// <summary>
    /// Returns the index of the first row, counting from row 0, whose Map code is not 0; for
    /// example codes 0, 0, 5 in rows 0 to 2 give 2.
    /// </summary>
    public int GetColumnFloorRow(int column)
    {
        // An out-of-range column gives 0, the same as a column whose first cell is not empty.
        if (column < 0 || column >= Columns)
        {
            return 0;
        }

        int cellRow = 0;
        for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
        {
            // Reads Map directly, so teleporter codes are not taken into account here.
            if (Map[column, rowIndex] == 0)
            {
                cellRow = rowIndex + 1;
            }
            else
            {
                return cellRow;
            }
        }

        // A column where every cell is 0 also returns 0, not Rows.
        return 0;
    }

    /// <summary>
    /// True as soon as any cell holds one of a fixed set of five codes; it reads Map directly
    /// without teleporter substitution.
    /// </summary>
    public bool MapContainsEnemies()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (Map[colIndex, rowIndex] == 72 || Map[colIndex, rowIndex] == 73 || Map[colIndex, rowIndex] == 28 || Map[colIndex, rowIndex] == 74 || Map[colIndex, rowIndex] == 69)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true at the first sign of an unfinished obstacle; the checks run over Map codes
    /// first, then the ghost and leaf grids, then torches, then pool counts.
    /// </summary>
    public bool MapContainsBlocks()
    {
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                // Codes 10 to 79 count as obstacles, which also covers 17 and 18 tested again
                // below.
                if (Map[colIndex, rowIndex] > 9 && Map[colIndex, rowIndex] < 80)
                {
                    return true;
                }

                // Codes 111 to 119 count as obstacles; 110 itself does not.
                if (Map[colIndex, rowIndex] > 110 && Map[colIndex, rowIndex] < 120)
                {
                    return true;
                }

                if (Map[colIndex, rowIndex] == 6)
                {
                    return true;
                }

                // Codes above 1000 are torch cells, which count here regardless of whether the
                // torch is lit.
                if (Map[colIndex, rowIndex] == 17 || Map[colIndex, rowIndex] == 18 || Map[colIndex, rowIndex] > 1000)
                {
                    return true;
                }
            }
        }

        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                // Any ghost or leaf object still in the grid counts, whatever its Map code.
                if (GhostMap[colIndex, rowIndex] != null)
                {
                    return true;
                }

                if (LeaveMap[colIndex, rowIndex] != null)
                {
                    return true;
                }
            }
        }

        for (int TorchIndex = 0; TorchIndex < torches.Count; TorchIndex++)
        {
            // A lit torch in the registered list counts even if its cell code has been changed.
            if (torches[TorchIndex].IsOn)
            {
                return true;
            }
        }

        // Acorns and dirt are counted from PoolManager.current, so this method needs that instance
        // to exist.
        if (PoolManager.current.GetActiveAcornCount() > 0)
        {
            return true;
        }

        if (PoolManager.current.GetActiveDirtCount() > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts cells whose code is odd and between 80 and 89; for example cells coded 80, 81 and 81
    /// give 2.
    /// </summary>
    public int GetSwitchCount()
    {
        int count = 0;

        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                if (Map[colIndex, rowIndex] >= 80 && Map[colIndex, rowIndex] < 90 && Map[colIndex, rowIndex] % 2 == 1)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Linear search that returns the first torch with the given code, or null when none matches.
    /// </summary>
    public Torch GetTorchByCode(int code)
    {
        for (int i = 0; i < torches.Count; i++)
        {
            if (torches[i].Code == code)
            {
                return torches[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Larger of the two board dimensions; with equal sizes it returns Rows.
    /// </summary>
    public int getGridLength()
    {
        if (Columns > Rows)
        {
            return Columns;
        }

        return Rows;
    }

    /// <summary>
    /// Collects every jewel with a power-up into a fixed array of 100 and returns one chosen
    /// uniformly, or null when there is none.
    /// </summary>
    public Jewel GetRandomPowerUpJewel()
    {
        Jewel[] jewels = new Jewel[100];
        int count = 0;
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                Jewel jewel = GetJewel(colIndex, rowIndex);
                if (jewel && jewel.PowerUp > 0)
                {
                    jewels[count] = jewel;
                    count++;
                }
            }
        }

        if (count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to count - 1.
            return (jewels[UnityEngine.Random.Range(0, count)]);
        }

        return null;
    }

    /// <summary>
    /// Picks uniformly among plain jewels: no power-up, not a bomb, not fruit, acorn or dirt;
    /// returns null when none qualifies.
    /// </summary>
    public Jewel GetRandomNonePowerUpJewel()
    {
        Jewel[] jewels = new Jewel[100];
        int count = 0;

        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                Jewel jewel = GetJewel(colIndex, rowIndex);
                if (jewel && jewel.PowerUp == 0 && !jewel.IsBomb && jewel.IsFruit == false && jewel.IsAcorn == false && jewel.IsDirt == false)
                {
                    jewels[count] = jewel;
                    count++;
                }
            }
        }

        if (count > 0)
        {
            return (jewels[UnityEngine.Random.Range(0, count)]);
        }

        return null;
    }

    /// <summary>
    /// Returns the tag of a random plain jewel, leaving out power-ups, fruit, acorns, dirt and
    /// anything tagged orb; bombs are not filtered out here.
    /// </summary>
    public string GetRandomJewelColor()
    {
        Jewel[] jewels = new Jewel[100];
        int count = 0;
        for (int colIndex = 0; colIndex < Columns; colIndex++)
        {
            for (int rowIndex = 0; rowIndex < Rows; rowIndex++)
            {
                Jewel jewel = GetJewel(colIndex, rowIndex);
                if (jewel && jewel.PowerUp == 0 && jewel.IsFruit == false && jewel.IsAcorn == false && jewel.tag != "orb" && jewel.IsDirt == false)
                {
                    jewels[count] = jewel;
                    count++;
                }
            }
        }

        if (count > 0)
        {
            return (jewels[UnityEngine.Random.Range(0, count)].tag);
        }

        // With no eligible jewel on the board the answer falls back to "blue".
        return "blue";
    }

    /// <summary>
    /// All jewel lookups in this class go through this call, so out-of-range handling is up to
    /// PoolManager.
    /// </summary>
    public Jewel GetJewel(int column, int row)
    {
        return (PoolManager.current.GetJewelAtCoordination(column, row));
    }

    /// <summary>
    /// A cell is empty only if it holds no jewel, lies on the board, is not coded -2, and has a
    /// code outside the ranges tested below.
    /// </summary>
    public bool IsCellEmpty(int column, int row)
    {
        // The jewel lookup runs before the bounds check, so PoolManager is also asked about
        // off-board coordinates.
        Jewel jewel = GetJewel(column, row);
        if (jewel)
        {
            return (false);
        }

        if (row < 0 || column < 0 || row >= Rows || column >= Columns)
        {
            return (false);
        }

        // Together these two tests reject code 0 and the ranges 20 to 99, 110 to 199, 210 to 299
        // and 310 and above; for example, with no jewel present, code 5 counts as empty, code 0
        // does not, and code 105 does.
        if (Map[column, row] == 0 || Map[column, row] >= 20)
        {
            if (Map[column, row] < 100 || (Map[column, row] >= 110 && Map[column, row] < 200) || (Map[column, row] >= 210 && Map[column, row] < 300) || Map[column, row] >= 310)
            {
                return false;
            }
        }

        if (Map[column, row] == -2)
        {
            return false;
        }

        if (jewel == null)
        {
            return true;
        }

        return (false);
    }

    /// <summary>
    /// Treats off-board columns and negative rows as locked, and also any cell with a ghost, a code
    /// from 10 to 15, or code 19.
    /// </summary>
    public bool IsCellLocked(int column, int row)
    {
        // A row equal to Rows passes this test; the lookups below then see it as off the board,
        // return null and 0, and the cell is reported unlocked.
        if (column < 0 || column > Columns - 1 || row < 0 || row > Rows)
        {
            return true;
        }

        if (GetGhostAtLocation(column, row))
        {
            return (true);
        }

        if (getLevelMapItemAtLocation(column, row) >= 10 && getLevelMapItemAtLocation(column, row) <= 15)
        {
            return (true);
        }

        if (getLevelMapItemAtLocation(column, row) == 19)
        {
            return (true);
        }

        return (false);
    }

    /// <summary>
    /// Off-board coordinates read as 0, the same code as an empty cell, so callers cannot tell the
    /// two apart from the result.
    /// </summary>
    public int getLevelMapItemAtLocation(int column, int row)
    {
        if (column < 0 || row < 0 || column > Columns - 1 || row > Rows - 1)
        {
            return 0;
        }

        // A registered teleporter on the cell takes precedence over whatever code Map stores
        // there.
        Teleporter teleporter = GetTeleporterAtLocation(column, row);
        if (teleporter)
        {

            return teleporter.Code;
        }

        return Map[column, row];
    }

    /// <summary>
    /// Writes straight into Map without a bounds check, so coordinates outside the array throw
    /// IndexOutOfRangeException.
    /// </summary>
    public void setLevelMapCodeAtLocation(int code, int column, int row)
    {
        Map[column, row] = code;
    }

    /// <summary>
    /// No bounds check; passing null clears the cell, which IsPuzzleSolved and RevealPuzzles then
    /// skip.
    /// </summary>
    public void SetBlockLocation(Block block, int column, int row)
    {
        BlockMap[column, row] = block;
    }

    /// <summary>
    /// Off-board coordinates return null instead of throwing.
    /// </summary>
    public Block GetBlockAtLocation(int column, int row)
    {
        if (column < 0 || row < 0 || column > Columns - 1 || row > Rows - 1)
        {
            return (null);
        }

        return (BlockMap[column, row]);
    }

    /// <summary>
    /// No bounds check; a null leaf clears the cell, which MapContainsBlocks then stops counting.
    /// </summary>
    public void SetLeavesLocation(Leaves leaf, int column, int row)
    {
        LeaveMap[column, row] = leaf;
    }

    public Leaves GetLeavesAtLocation(int column, int row)
    {
        if (column < 0 || row < 0 || column > Columns - 1 || row > Rows - 1)
        {
            return (null);
        }

        return (LeaveMap[column, row]);
    }

    /// <summary>
    /// No bounds check; a null ghost clears the cell, which IsCellLocked and MapContainsBlocks then
    /// stop counting.
    /// </summary>
    public void SetGhostLocation(Ghost ghost, int column, int row)
    {
        GhostMap[column, row] = ghost;
    }

    public Ghost GetGhostAtLocation(int column, int row)
    {
        if (column < 0 || row < 0 || column > Columns - 1 || row > Rows - 1)
        {
            return (null);
        }

        return (GhostMap[column, row]);
    }

    /// <summary>
    /// Duplicates are not rejected; GetTeleporterAtLocation returns the first one registered for a
    /// cell.
    /// </summary>
    public void AddTeleporter(Teleporter teleporter)
    {
        teleporters.Add(teleporter);
    }

    /// <summary>
    /// Linear scan over all teleporters; returns the first one at the cell, or null.
    /// </summary>
    public Teleporter GetTeleporterAtLocation(int column, int row)
    {
        for (int i = 0; i < teleporters.Count; i++)
        {
            if (teleporters[i].Column == column && teleporters[i].Row == row)
            {
                return (teleporters[i]);
            }
        }

        return (null);
    }

    /// <summary>
    /// True only when no registered teleporter reports that it can still teleport; with no
    /// teleporters it is true.
    /// </summary>
    public bool TeleportersLanded()
    {
        for (int i = 0; i < teleporters.Count; i++)
        {
            if (teleporters[i].CanTeleport())
            {
                return (false);
            }
        }

        return (true);
    }

    public void AddTorch(Torch torch)
    {
        torches.Add(torch);
    }

    public void AddTorchSwitch(TorchSwitch torchSWitch)
    {
        torchSwitches.Add(torchSWitch);
    }

    /// <summary>
    /// Links pairs after every teleporter, torch and torch switch has been added; entries added
    /// later stay unlinked unless this is called again.
    /// </summary>
    public void InitLevel()
    {
        for (int i = 0; i < teleporters.Count; i++)
        {
            for (int j = 0; j < teleporters.Count; j++)
            {
                // An odd code becomes the target of the teleporter whose code is one higher: with
                // codes 7 and 8, teleporter 8 gets teleporter 7 as its target, while 7 gets no
                // target from this loop.
                if (teleporters[i].Code % 2 == 1 && teleporters[i].Code == teleporters[j].Code - 1)
                {
                    teleporters[j].target = teleporters[i];
                }
            }
        }

        for (int i = 0; i < torchSwitches.Count; i++)
        {
            for (int j = 0; j < torches.Count; j++)
            {
                // A switch with code c targets the torch coded c - 1; if several torches share
                // that code, the last one in the list wins.
                if ((torches[j].Code + 1) == torchSwitches[i].Code)
                {
                    torchSwitches[i].TargetTorch = torches[j];
                }
            }
        }
    }

    /// <summary>
    /// Walks the column from the given row toward higher row indices and reports whether a piece
    /// may move in sideways at the starting cell.
    /// </summary>
    public bool AllowSideMove(int column, int row)
    {
        // Off-board columns and negative rows refuse the move; a row equal to Rows is let through,
        // and the loop below then does not run, so the result is true.
        if (column < 0 || column > Columns - 1 || row < 0 || row > Rows)
        {
            return (false);
        }

        for (int i = row; i < Rows; i++)
        {
            Teleporter teleporter = GetTeleporterAtLocation(column, i);
            // A cell coded 0 or 20 and above, or a locked cell, ends the walk with true unless a
            // teleporter stands there.
            if (getLevelMapItemAtLocation(column, i) >= 20 || IsCellLocked(column, i) || getLevelMapItemAtLocation(column, i) == 0)
            {
                if (teleporter == null)
                {
                    return true;
                }
            }

            bool targetHasPiece = false;

            // A teleporter whose paired target holds a jewel blocks the move as if a jewel were in
            // the column.
            if (teleporter != null && teleporter.target != null && teleporter.target.GetJewel() != null)
            {
                targetHasPiece = true;
            }

            // A jewel in the column above the gap refuses the move, for example a jewel two rows
            // up over an empty cell; reaching the end of the column without a blocker gives true.
            if (GetJewel(column, i) || targetHasPiece)
            {
                return (false);
            }
        }

        return true;
    }

    /// <summary>
    /// Gathers existing jewels around a cell, orthogonal ones first in the order row - 1, row + 1,
    /// column - 1, column + 1, then the diagonals when cross is true; at most 8 fit in the array of
    /// 10.
    /// </summary>
    public Match getNeighbors(int column, int row, bool cross = true)
    {
        Match match = new Match();
        match.length = 0;
        match.jewels = new Jewel[10];
        Jewel jewel = GetJewel(column, row - 1);
        if (jewel)
        {
            match.jewels[match.length] = jewel;
            match.length++;
        }
        jewel = GetJewel(column, row + 1);
        if (jewel)
        {
            match.jewels[match.length] = jewel;
            match.length++;
        }
        jewel = GetJewel(column - 1, row);
        if (jewel)
        {
            match.jewels[match.length] = jewel;
            match.length++;
        }
        jewel = GetJewel(column + 1, row);
        if (jewel)
        {
            match.jewels[match.length] = jewel;
            match.length++;
        }

        if (cross)
        {
            jewel = GetJewel(column - 1, row - 1);
            if (jewel)
            {
                match.jewels[match.length] = jewel;
                match.length++;
            }
            jewel = GetJewel(column + 1, row + 1);
            if (jewel)
            {
                match.jewels[match.length] = jewel;
                match.length++;
            }
            jewel = GetJewel(column - 1, row + 1);
            if (jewel)
            {
                match.jewels[match.length] = jewel;
                match.length++;
            }
            jewel = GetJewel(column + 1, row - 1);
            if (jewel)
            {
                match.jewels[match.length] = jewel;
                match.length++;
            }
        }

        return (match);
    }

    /// <summary>
    /// Returns the in-bounds neighbor coordinates of a cell in random order, 4 candidates or 8 with
    /// cross; for example corner (0, 0) with cross gives the 3 cells (1, 0), (0, 1) and (1, 1).
    /// </summary>
    public Cell[] GetNeighborCells(int column, int row, bool cross)
    {
        Cell[] neighbors = new Cell[10];
        int count = 0;
        Cell pos; // coordinates list

        // same rank
        pos = new Cell();
        pos.Column = column - 1;
        pos.Row = row;
        neighbors[0] = pos;
        count++;
        pos = new Cell();
        pos.Column = column + 1;
        pos.Row = row;
        neighbors[1] = pos;
        count++;
        pos = new Cell();
        pos.Column = column;
        pos.Row = row + 1;
        neighbors[2] = pos;
        count++;
        pos = new Cell();
        pos.Column = column;
        pos.Row = row - 1;
        neighbors[3] = pos;
        count++;
        if (cross)
        {
            pos = new Cell();
            pos.Column = column - 1;
            pos.Row = row - 1;
            neighbors[4] = pos;
            count++;
            pos = new Cell();
            pos.Column = column - 1;
            pos.Row = row + 1;
            neighbors[5] = pos;
            count++;
            pos = new Cell();
            pos.Column = column + 1;
            pos.Row = row + 1;
            neighbors[6] = pos;
            count++;
            pos = new Cell();
            pos.Column = column + 1;
            pos.Row = row - 1;
            neighbors[7] = pos;
            count++;
        }

        // The first pass only counts valid cells, so the second pass can fill an array of exactly
        // that size with no empty slots.
        int valid = 0;
        for (int i = 0; i < count; i++)
        {
            if (neighbors[i].Column >= 0 && neighbors[i].Row >= 0 && neighbors[i].Column < Columns && neighbors[i].Row < Rows)
            {
                valid++;
            }
        }

        Cell[] validCells = new Cell[valid];

        valid = 0;
        for (int i = 0; i < count; i++)
        {
            if (neighbors[i].Column >= 0 && neighbors[i].Row >= 0 && neighbors[i].Column < Columns && neighbors[i].Row < Rows)
            {
                validCells[valid] = neighbors[i];
                valid++;
            }
        }
        validCells = ShuffleNeighbors(validCells);

        return (validCells);
    }


    /// <summary>
    /// A Fisher-Yates shuffle: Random.Range(0, t + 1) lets an element stay in its own slot, so
    /// every order is equally likely.
    /// </summary>
    private static Cell[] ShuffleNeighbors(Cell[] neighbors)
    {
        for (int t = neighbors.Length - 1; t > 0; t--)
        {
            int r = UnityEngine.Random.Range(0, t + 1);
            Cell tmp = neighbors[t];
            neighbors[t] = neighbors[r];
            neighbors[r] = tmp;
        }

        return neighbors;
    }

    /// <summary>
    /// Scans rows from 0 upward and columns left to right and returns the first possible move
    /// found; a result with length 0 means no hint.
    /// </summary>
    public Match GetHint()
    {
        Match match = new Match();
        match.jewels = new Jewel[10];
        match.length = 0;
        for (int r = 0; r < Rows; r++)
        {
            for (int c = 0; c < Columns; c++)
            {
                Jewel jewel = GetJewel(c, r);
                if (jewel)
                {
                    // An orb can be swapped with any matchable, unlocked neighbor, so each of its
                    // four neighbors is tried as a two-jewel move.
                    if (jewel.color == "orb" && jewel.IsMatchable() && !jewel.IsLocked())
                    {
                        match.jewels[match.length] = jewel;
                        match.length++;
                        // check right
                        if (GetJewel(c + 1, r) && !GetJewel(c + 1, r).IsLocked() && GetJewel(c + 1, r).IsMatchable())
                        {
                            match.jewels[match.length] = GetJewel(c + 1, r);
                            match.length++;
                            if (checkPossibleMove(match))
                            {
                                return (match);
                            }
                            else
                            {
                                // Resetting the length to 1 keeps the orb in slot 0 and lets the
                                // next neighbor overwrite slot 1.
                                match.length = 1;
                            }
                        }
                        // check left
                        if (GetJewel(c - 1, r) && !GetJewel(c - 1, r).IsLocked() && GetJewel(c - 1, r).IsMatchable())
                        {
                            match.jewels[match.length] = GetJewel(c - 1, r);
                            match.length++;
                            if (checkPossibleMove(match))
                            {
                                return (match);
                            }
                            else
                            {
                                match.length = 1;
                            }
                        }
                        // check top
                        if (GetJewel(c, r + 1) && !GetJewel(c, r + 1).IsLocked() && GetJewel(c, r + 1).IsMatchable())
                        {
                            match.jewels[match.length] = GetJewel(c, r + 1);
                            match.length++;
                            if (checkPossibleMove(match))
                            {
                                return (match);
                            }
                            else
                            {
                                match.length = 1;
                            }
                        }
                        // check bottom
                        if (GetJewel(c, r - 1) && !GetJewel(c, r - 1).IsLocked() && GetJewel(c, r - 1).IsMatchable())
                        {
                            match.jewels[match.length] = GetJewel(c, r - 1);
                            match.length++;
                            if (checkPossibleMove(match))
                            {
                                return (match);
                            }
                            else
                            {
                                match.length = 1;
                            }
                        }
                    }

                    // Every jewel, including an orb whose neighbor tests failed, is also tested
                    // against the pattern search; this replaces match, so the orb's partial
                    // entries are dropped.
                    match = getdPossibeMoves(jewel);
                    if (match.length > 0)
                    {
                        return (match);
                    }
                }
            }
        }

        return (match);
    }

    /// <summary>
    /// Slot 0 and slot 1 are the pair to swap; any further slots are jewels that must share the
    /// color of slot 0 for the swap to line up three.
    /// </summary>
    private bool checkPossibleMove(Match chain)
    {

        if (chain.length < 2)
        {
            return (false);
        }

        // Every slot up to length must hold a jewel that is not destroyed; a pattern that reaches
        // a cell with no jewel fails here.
        for (int i = 0; i < chain.length; i++)
        {
            if (chain.jewels[i] == null)
            {
                return (false);
            }
            if (chain.jewels[i].IsDestroyed)
            {
                return (false);
            }
        }

        if (chain.jewels[0].IsLocked() || chain.jewels[1].IsLocked())
        {
            return (false);
        }

        // Only the four-slot patterns from getdPossibeMoves reach this test, and both slots 2 and
        // 3 must match the color of slot 0.
        if (chain.length > 2)
        {
            if (chain.jewels[0].color != chain.jewels[2].color
                || chain.jewels[0].color != chain.jewels[3].color)
            {
                return (false);
            }
        }

        // GameManager has the last word on whether swapping the first two jewels is allowed.
        if (!GameManager.current.IsMoveValid(chain.jewels[0], chain.jewels[1], false))
        {
            return (false);
        }

        return (true);
    }

    /// <summary>
    /// Looks for one swap involving this jewel: power-up pairs first, then sixteen fixed shapes,
    /// and returns an empty match if nothing works.
    /// </summary>
    public Match getdPossibeMoves(Jewel jewel)
    {
        Match match = new Match();
        match.jewels = new Jewel[10];
        match.length = 0;
        // Locked, destroyed, no longer on the board, or not matchable: the jewel cannot start a
        // move.
        if (jewel.IsLocked() || jewel.IsDestroyed || !GetJewel(jewel.column, jewel.row) || !jewel.IsMatchable())
        {
            return (match);
        }

        // A PowerUp 2 jewel first looks for an orthogonal PowerUp 2 neighbor, then a PowerUp 1
        // neighbor; PowerUp 1 below checks in the opposite order.
        if (jewel.PowerUp == 2 && !jewel.IsLocked())
        {
            Match crossNeighbor = getNeighbors(jewel.column, jewel.row, false);
            for (int i = 0; i < crossNeighbor.length; i++)
            {
                if (crossNeighbor.jewels[i].PowerUp == 2 && !crossNeighbor.jewels[i].IsLocked())
                {
                    match.jewels[0] = jewel;
                    match.jewels[1] = crossNeighbor.jewels[i];
                    match.length = 2;
                    if (checkPossibleMove(match))
                    {
                        return (match);
                    }
                }
            }

            for (int i = 0; i < crossNeighbor.length; i++)
            {
                if (crossNeighbor.jewels[i].PowerUp == 1 && !crossNeighbor.jewels[i].IsLocked())
                {
                    match.jewels[0] = jewel;
                    match.jewels[1] = crossNeighbor.jewels[i];
                    match.length = 2;
                    if (checkPossibleMove(match))
                    {
                        return (match);
                    }
                }
            }
        }

        if (jewel.PowerUp == 1 && !jewel.IsLocked())
        {
            Match crossNeighbor = getNeighbors(jewel.column, jewel.row, false);
            for (int i = 0; i < crossNeighbor.length; i++)
            {
                if (crossNeighbor.jewels[i].PowerUp == 1 && !crossNeighbor.jewels[i].IsLocked())
                {
                    match.jewels[0] = jewel;
                    match.jewels[1] = crossNeighbor.jewels[i];
                    match.length = 2;
                    if (checkPossibleMove(match))
                    {
                        return (match);
                    }
                }
            }

            for (int i = 0; i < crossNeighbor.length; i++)
            {
                if (crossNeighbor.jewels[i].PowerUp == 2 && !crossNeighbor.jewels[i].IsLocked())
                {
                    match.jewels[0] = jewel;
                    match.jewels[1] = crossNeighbor.jewels[i];
                    match.length = 2;
                    if (checkPossibleMove(match))
                    {
                        return (match);
                    }
                }
            }
        }

        // H start =>
        match.length = 4;
        // With length already set to 4, each shape puts the jewel in slot 0 and its neighbor in
        // slot 1, and slots 2 and 3 are the two cells that would form a line of three once the
        // jewel takes slot 1's place; for example a red jewel at (2, 4) with blue at (3, 4) and
        // red at (4, 4) and (5, 4) matches the first shape.
        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column + 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column + 2, jewel.row);
        match.jewels[3] = GetJewel(jewel.column + 3, jewel.row);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        // The partner sits to the right and the two checked cells sit in the partner's column,
        // below, on both sides, or above it.
        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column + 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column + 1, jewel.row - 1);
        match.jewels[3] = GetJewel(jewel.column + 1, jewel.row - 2);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column + 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column + 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column + 1, jewel.row - 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column + 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column + 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column + 1, jewel.row + 2);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        // Mirror of the first four shapes, with the partner on the left.
        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column - 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column - 2, jewel.row);
        match.jewels[3] = GetJewel(jewel.column - 3, jewel.row);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column - 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row - 1);
        match.jewels[3] = GetJewel(jewel.column - 1, jewel.row - 2);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column - 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column - 1, jewel.row - 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column - 1, jewel.row);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column - 1, jewel.row + 2);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        // V start
        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        // Vertical shapes: the partner sits at row - 1, then at row + 1, and the two checked cells
        // form the line through the partner's cell in its column or row.
        match.jewels[1] = GetJewel(jewel.column, jewel.row - 1);
        match.jewels[2] = GetJewel(jewel.column, jewel.row - 2);
        match.jewels[3] = GetJewel(jewel.column, jewel.row - 3);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row - 1);
        match.jewels[2] = GetJewel(jewel.column + 1, jewel.row - 1);
        match.jewels[3] = GetJewel(jewel.column + 2, jewel.row - 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row - 1);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row - 1);
        match.jewels[3] = GetJewel(jewel.column + 1, jewel.row - 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row - 1);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row - 1);
        match.jewels[3] = GetJewel(jewel.column - 2, jewel.row - 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row + 1);
        match.jewels[2] = GetJewel(jewel.column, jewel.row + 2);
        match.jewels[3] = GetJewel(jewel.column, jewel.row + 3);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row + 1);
        match.jewels[2] = GetJewel(jewel.column + 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column + 2, jewel.row + 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row + 1);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column + 1, jewel.row + 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        match.jewels[0] = GetJewel(jewel.column, jewel.row);
        match.jewels[1] = GetJewel(jewel.column, jewel.row + 1);
        match.jewels[2] = GetJewel(jewel.column - 1, jewel.row + 1);
        match.jewels[3] = GetJewel(jewel.column - 2, jewel.row + 1);
        if (checkPossibleMove(match))
        {
            return (match);
        }

        // Length 0 tells GetHint that this jewel has no move; the jewels left in the array are
        // ignored.
        match.length = 0;

        return (match);
    }

    /// <summary>
    /// Collects every straight run of three or more same-colored jewels, horizontal runs first and
    /// then vertical ones, so a jewel can appear in two runs when lines cross.
    /// </summary>
    private MatchList FindAllMatches()
    {
        MatchList result = new MatchList();
        result.matches = new Match[100];
        result.length = 0;
        // Rows are scanned from the highest index down, and each row from the last column to the
        // first.
        for (int r = Rows - 1; r >= 0; r--)
        {
            string colorToMatch = string.Empty;
            Match currentMatch = new Match();
            currentMatch.jewels = new Jewel[20];
            currentMatch.length = 0;
            for (int c = Columns - 1; c >= 0; c--)
            {
                bool matchable = false;
                Jewel jewel = PoolManager.current.GetJewelAtCoordination(c, r);
                // Orbs, destroyed jewels, fruit, acorns, dirt and empty cells break a run instead
                // of joining it.
                if (jewel != null && jewel.color != "orb" && !jewel.IsDestroyed && !jewel.IsFruit && !jewel.IsAcorn && !jewel.IsDirt)
                {
                    matchable = true;
                }

                if (matchable)
                {
                    // An empty color means a new run is starting with this jewel.
                    if (colorToMatch == string.Empty)
                    {
                        colorToMatch = jewel.color;
                    }

                    if (jewel.color == colorToMatch)
                    {
                        currentMatch.jewels[currentMatch.length] = jewel;
                        currentMatch.length++;
                    }
                    else
                    {
                        // A color change closes the current run, keeping it only at length 3 or
                        // more, and starts a new run with this jewel; for example colors R R R B B
                        // give one red match of 3, and the blue pair is dropped.
                        if (currentMatch.length >= 3)
                        {
                            result.matches[result.length] = currentMatch;
                            result.length++;
                        }

                        currentMatch = new Match();
                        currentMatch.jewels = new Jewel[20];
                        currentMatch.length = 0;
                        colorToMatch = jewel.color;
                        currentMatch.jewels[currentMatch.length] = jewel;
                        currentMatch.length++;
                    }
                }
                else
                {
                    // A breaking cell closes the run and clears the color so the next matchable
                    // jewel starts fresh.
                    if (currentMatch.length >= 3)
                    {
                        result.matches[result.length] = currentMatch;
                        result.length++;
                    }

                    colorToMatch = string.Empty;
                    currentMatch = new Match();
                    currentMatch.jewels = new Jewel[20];
                    currentMatch.length = 0;
                }
            }

            // A run that reaches the end of the row is kept here, since no breaking cell followed
            // it.
            if (currentMatch.length >= 3)
            {
                result.matches[result.length] = currentMatch;
                result.length++;
            }
        }

        // Vertical pass: each column from row 0 upward, with the same run rules as the rows.
        for (int c = 0; c < Columns; c++)
        {
            string colorToMatch = string.Empty;
            Match currentMatch = new Match();
            currentMatch.jewels = new Jewel[20];
            currentMatch.length = 0;
            for (int r = 0; r < Rows; r++)
            {
                bool matchable = false;
                Jewel jewel = PoolManager.current.GetJewelAtCoordination(c, r);

                if (jewel != null && jewel.color != "orb" && !jewel.IsDestroyed && !jewel.IsFruit && !jewel.IsAcorn && !jewel.IsDirt)
                {
                    matchable = true;
                }

                if (matchable)
                {
                    if (colorToMatch == string.Empty)
                    {
                        colorToMatch = jewel.color;
                    }

                    if (jewel.color == colorToMatch)
                    {
                        currentMatch.jewels[currentMatch.length] = jewel;
                        currentMatch.length++;
                    }
                    else
                    {
                        if (currentMatch.length >= 3)
                        {
                            result.matches[result.length] = currentMatch;
                            result.length++;
                        }

                        currentMatch = new Match();
                        currentMatch.jewels = new Jewel[20];
                        currentMatch.length = 0;
                        colorToMatch = jewel.color;
                        currentMatch.jewels[currentMatch.length] = jewel;
                        currentMatch.length++;
                    }
                }
                else
                {
                    if (currentMatch.length >= 3)
                    {
                        result.matches[result.length] = currentMatch;
                        result.length++;
                    }

                    colorToMatch = string.Empty;
                    currentMatch = new Match();
                    currentMatch.jewels = new Jewel[20];
                    currentMatch.length = 0;
                }
            }

            if (currentMatch.length >= 3)
            {
                result.matches[result.length] = currentMatch;
                result.length++;
            }
        }

        return (result);
    }

    /// <summary>
    /// Picks the longest run and decides its power-up: a run of five or more gets power-up 3,
    /// shorter runs can merge with crossing runs into power-up 2, and an unmerged run of four gets
    /// power-up 1.
    /// </summary>
    public Match FindBestMatch(string startId, string targetId)
    {
        MatchList matchList = FindAllMatches();
        Match bestMatch = new Match();
        bestMatch.length = 0;
        // No runs at all gives an empty result with length 0.
        if (matchList.length == 0)
        {
            return (bestMatch);
        }

        for (int i = 0; i < matchList.length; i++)
        {
            // Bubble sort by length, longest first; runs of equal length keep their scan order
            // because only strictly shorter runs are swapped back.
            for (int j = 0; j < matchList.length - 1; j++)
            {
                if (matchList.matches[j].length < matchList.matches[j + 1].length)
                {
                    Match tempMatch = matchList.matches[j];
                    matchList.matches[j] = matchList.matches[j + 1];
                    matchList.matches[j + 1] = tempMatch;
                }
            }
        }

        bestMatch = matchList.matches[0];
        bestMatch.powerUpId = string.Empty;
        bestMatch.powerUp = 0;

        // Only runs shorter than five try to absorb crossing runs.
        if (bestMatch.length < 5)
        {
            for (int i = 1; i < matchList.length; i++)
            {
                // The inner loop always breaks after its first pass, so each other run is tried
                // once with AddCrossMatch.
                for (int j = 0; j < matchList.matches[i].length; j++)
                {
                    bestMatch = AddCrossMatch(bestMatch, matchList.matches[i]);
                    break;
                }
            }

            // Length exactly 4 with no cross merge earns power-up 1; a horizontal 3 crossing a
            // vertical 3 instead becomes length 5 with power-up 2 and skips this step.
            if (bestMatch.length == 4 && bestMatch.powerUp == 0)
            {
                if (startId != string.Empty)
                {
                    for (int j = 0; j < bestMatch.length; j++)
                    {
                        // The power-up goes to whichever of the two swapped jewels lies in the
                        // run; if neither does, powerUpId stays empty while powerUp is still set
                        // to 1.
                        if (bestMatch.jewels[j].id == startId || bestMatch.jewels[j].id == targetId)
                        {
                            bestMatch.powerUpId = bestMatch.jewels[j].id;
                            break;
                        }
                    }
                }
                else
                {
                    // With no swap ids, for example in a cascade, Random.Range(1, 3) picks slot 1
                    // or 2, one of the two inner jewels of the four.
                    bestMatch.powerUpId = bestMatch.jewels[UnityEngine.Random.Range(1, 3)].id;
                }

                bestMatch.powerUp = 1;
            }

        }
        else
        {
            // For a run of five or more, slot 2 is the third jewel in scan order, the middle of a
            // run of five.
            bestMatch.powerUp = 3;
            bestMatch.powerUpId = bestMatch.jewels[2].id; // lightning			
        }

        return (bestMatch);
    }

    /// <summary>
    /// When the runs share a jewel, that shared jewel receives power-up 2 and the other jewels of
    /// the crossing run are appended to bestMatch.
    /// </summary>
    private Match AddCrossMatch(Match bestMatch, Match crossMatch)
    {
        string crossName = GetCrossMatchId(bestMatch, crossMatch);
        if (crossName != string.Empty)
        {
            bestMatch.powerUp = 2; // bomb		
            bestMatch.powerUpId = crossName;

            // The shared jewel is skipped so it is not listed twice; several crossings can stack,
            // and the last one decides powerUpId.
            for (int i = 0; i < crossMatch.length; i++)
            {
                if (crossMatch.jewels[i].id != crossName)
                {
                    bestMatch.jewels[bestMatch.length] = crossMatch.jewels[i];
                    bestMatch.length++;
                }
            }
        }

        return (bestMatch);
    }

    /// <summary>
    /// Returns the id of the first jewel of match1 that also appears in match2, comparing by id
    /// string, or string.Empty when the runs share no jewel.
    /// </summary>
    private string GetCrossMatchId(Match match1, Match match2)
    {
        for (int a = 0; a < match1.length; a++)
        {
            for (int b = 0; b < match2.length; b++)
            {
                if (match1.jewels[a].id == match2.jewels[b].id)
                {
                    return (match1.jewels[a].id);
                }
            }
        }

        return (string.Empty);
    }
}
