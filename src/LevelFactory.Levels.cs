using System;
using System.Collections.Generic;

public partial class LevelFactory
{
    /// <summary>
    /// The level being played: 0 until one is chosen, -n for bonus level n.
    /// </summary>
    public static int CurrentLevel;

    public const int LevelsPerChapter = 80;

    public const int TotalLevels = 24;

    public const string version = "1.0";

    /// <summary>
    /// The level just unlocked by a clear, whose effect the level map shows; -1 for none.
    /// </summary>
    public static int UnlockELevelffect = -1;

    /// <summary>
    /// A new Level with a new map on every call, since Spawn writes into the map; null for a level
    /// that is not written. Each map is given top row first, one code a cell.
    /// </summary>
    public static Level GetLevel(int level)
    {
        switch (level)
        {
            case 1:
                return Make(1, 20, 500, 800, 1200, new[] {
                    "-7 -3 -3 -7 -7 -3 -4 -3 -3",
                    "-7 -5 -4 -7 -6 -7 -4 -6 -4",
                    "-6 -5 -4 -3 -5 -5 -6 -6 -7",
                    "-3 -3 -7 -4 -5 -4 -3 -5 -3",
                    "-7 -3 -5 -3 -4 -3 -4 -7 -6",
                    "-4 -4 -6 -3 -5 -3 -7 -7 -6",
                    "-6 -4 -5 -4 -5 -7 -7 -6 -4",
                    "-3 -3 -7 -6 -6 -7 -4 -5 -7",
                    "-4 -4 -3 -3 -5 -3 -6 -3 -5" }, hint: true);
            case 2:
                return Make(2, 20, 600, 900, 1300, new[] {
                    "-5 -3 -4 -7 -3 -3 -7 -3 -5",
                    "-6 -4 -4 -3 -4 -6 -7 -3 -6",
                    "-7 -6 -7 -5 -5 -3 -4 -4 -6",
                    "-4 -5 -4 -5 -4 -3 -7 -4 -7",
                    "-6 -4 -6 -3 -5 -7 -3 -6 -5",
                    "-6 -5 -5 -7 -5 -4 -6 -6 -7",
                    "-7 -5 -5 -4 -4 -6 -6 -7 -5",
                    "-7 -3 -3 -7 -3 -3 -5 -4 -3",
                    "-4 -6 -5 -3 -3 -6 -7 -6 -4" }, hint: true);
            case 3:
                return Make(3, 22, 700, 1000, 1500, new[] {
                    "-3 -5 -5 -7 -4 -3 -4 -6 -4",
                    "-7 -4 -3 -6 -6 -4 -5 -7 -5",
                    "-5 -4 -5 -3 -7 -3 -3 -5 -5",
                    "-3 -6 -3 -6 -5 -4 -7 -4 -7",
                    "-6 -3 -6 -6 -5 -4 -3 -5 -5",
                    "-5 -6 -6 -3 -6 -3 -6 -3 -5",
                    "-5 -6 -7 -4 -6 -6 -4 -3 -4",
                    "-3 -4 -4 -6 -3 -3 -5 -4 -3",
                    "-3 -5 -5 -6 -3 -7 -5 -6 -6" }, hint: true);
            case 4:
                return Make(4, 25, 0, 900, 1400, new[] {
                    "-5 -3 -5 -6 -4 -6 -6 -3 -4",
                    "-5 -5 -7 16 -3 -7 -9 -6 -4",
                    "-7 16 -5 -4 -3 -7 -4 -5 -3",
                    "-4 -3 -4 -4 -7 16 -5 -6 -4",
                    "-3 -7 -7 -5 -6 -5 -5 16 -7",
                    "-6 -4 -7 -7 -3 -3 -7 -6 -7",
                    "-3 -4 -4 -3 -4 16 -3 16 -4",
                    "-7 -7 16 -7 -3 -6 -3 -3 -4",
                    "-6 -7 -7 -6 -7 -6 -7 -6 16" }, hint: true);
            case 5:
                return Make(5, 20, 2000, 2800, 3800, new[] {
                    "-6 -3 -4 -5 -4 -4 -3 20 -3",
                    "-4 -7 -3 -5 -6 -7 -6  2 -7",
                    "-7 -4 -5 -3 -5 -3 -6  2 -5",
                    "-7 -6 -6 -3 -5 -6 -3 -3 -7",
                    "-3 -7 -6 -7 -9 -3 -7 -4 -3",
                    "-6 -6 -7 -5 -9 -5 -3 -7 -5",
                    "-6 -9 -3 -4 -4 -3 -6 -6 -4",
                    "-5  2 -3 -6 -6 -5 -7 -7 -4",
                    "-3 -4 -4 -3 -6 -7 -4 -6 -6" }, hint: true);
            case 6:
                return Make(6, 30, 0, 1000, 1600, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1 10  1  1  1 10  1  1",
                    " 1 10  1  1  1  1  1 10  1",
                    " 1  1  1 11  1 11  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1 11  1 11  1  1  1",
                    " 1 10  1  1  1  1  1 10  1",
                    " 1  1 10  1  1  1 10  1  1",
                    " 1  1  1  1  1  1  1  1  1" }, hint: true);
            case 7:
                return Make(7, 22, 1600, 2200, 3000, new[] {
                    "-6 -7 -3 -4 -5 -7 -7 -4 -3",
                    "-7 -4 -6 -6 -7 -7 -4 -7 -5",
                    "-4 -7 -7 -6 -7 -5 -4 -5 -7",
                    "-4 -4 -7 -7 -3 -5 -7 -6 -3",
                    "-5 -5 -6 -5 -7 -4 -7 -3 -4",
                    "-4 -4 -6 -4 -7 -5 -4 -6 -5",
                    "-6 -6 -7 -5 -6 -5 -3 -3 -7",
                    "-5 -4 -4 -7 -7 -6 -6 -4 -3",
                    "-4 -5 -7 -6 -5 -7 -4 -3 -5" }, hint: true);
            case 8:
                return Make(8, 25, 0, 900, 1400, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 20  1  1  1  1  1 20  1",
                    " 1  1  1 21  1 21  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 20  1  1  1  1  1 20  1",
                    " 1  1  1 22  1 22  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    "20  1  1  1 20  1  1  1 20" }, hint: true);
            case 9:
                return Make(9, 25, 0, 900, 1400, new[] {
                    "-7 -4 -3 -6 -3 -6 -6 -5 -7",
                    "-7 -3 -5 -3 -5 -3 -5 -4 -4",
                    "21 -4 -3 20 20 20 -4 -3 21",
                    "-3 -7 -6 -6 -5 -7 -5 -6 -4",
                    "-4 -6 -6 -5 -4 -6 -7 -5 -7",
                    "-5 -7 -3 -3 -6 -7 -4 -7 -7",
                    "-3 22 20 -7 -4 -7 20 22 -6",
                    "-7 -3 -5 -3 -3 -6 -7 -5 -6",
                    "-5 -4 -4 -7 -4 -5 -6 -7 -5" }, hint: true);
            case 10:
                return Make(10, 35, 0, 1200, 1900, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1  1  4  1  1  1  1",
                    " 1 40  1  1 41  1  1 40  1",
                    " 1  1  1  1  1  1  1  1  1",
                    "44  1  1 53 53  1  1  1 45",
                    " 1  1  1 52 53  1  1  1  1",
                    " 1 42  1  1  1  1  1 43  1",
                    " 1  1 46  1  1 53 53  1  1",
                    " 1 47  1  1  1 54 53 48  1" });
            case 11:
                return Make(11, 30, 0, 1100, 1700, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 15  1  1  1  1  1 15  1",
                    " 1  1  1 15  1 15  1  1  1",
                    " 1  1  1  1 72  1  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1 15  1  1  1 15  1  1",
                    " 1  1  1  1 73  1  1  1  1",
                    " 1 15  1  1  1  1  1 15  1",
                    " 1  1  1  1  1  1  1  1  1" }, hint: true);
            case 12:
                return Make(12, 25, 0, 900, 1400, new[] {
                    "  -5   -3   -5   -5   -6   -6   -7   -3   -6",
                    "  -4   -6   -7   -7   -5   -6   -4   -6   -3",
                    "  -6   -5 2017   -6   -3   -5 1017   -5   -4",
                    "  -4 1017 1017 2017 5017 1017 4017 1017   -3",
                    "  -3 5017 3017 2017 4017 2017 5017 5017   -5",
                    "  -3   -6   -7 1017 2017 1017   -5   -4   -3",
                    "  -6   -6   -3   -6   -3   -3   -7   -7   -3",
                    "  -7   -7   -5   -5   -4   -7   -3   -3   -6",
                    "  -5   -3   -4   -6   -4   -5   -3   -3   -7" }, hint: true);
            case 13:
                return Make(13, 30, 0, 1100, 1700, new[] {
                    " 1  1  1  1  1  1  1  1",
                    " 1  1  1  1  1  1  1  1",
                    " 1  1 19  1  1 19  1  1",
                    " 1  1  1  1  1  1  1  1",
                    " 1  1  1 19 19  1  1  1",
                    " 1  1  1  1  1  1  1  1",
                    " 1 30  1  1 49  1 31  1",
                    " 1  1  1  1  1  1  1  1",
                    "32  1  1 50  1 51  1 30" }, spreadLoss: 20);
            case 14:
                return Make(14, 25, 0, 900, 1400, new[] {
                    "-5 -7 -6 -5 -5 -3 -7 -3 -6",
                    "-6 -4 -6 -6 -4 -6 -3  8 -6",
                    "-7 -5 -3 -3 -7 -4 -7 -4 -4",
                    "-4 -3 -7 -7 -3 -5 -5 -3 -4",
                    "-4 -5 -7 -5  8 -7 -5 -3 -5",
                    "-7 -6 -3 -4 -3 -7 -4 -6 -6",
                    "-4 -5 -6 -3 -3 -5 -6 -3 -6",
                    "-4 -7 -7 -3 -7 -3 -4 -5 -7",
                    "-5 -6 -3 -6 -3 -7 -3 -6 -3" }, hint: true, relics: 3);
            case 15:
                return Make(15, 35, 0, 1300, 2000, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 56  1  1  1  1  1 56  1",
                    " 1  1  1  2  1  3  1  1  1",
                    " 1  1  1  1 57  1  1  1  1",
                    " 1  1  1  3  1  2  1  1  1",
                    " 1 58  1  1  1  1  1 58  1",
                    " 1  1  1  1 12  1  1  1  1",
                    " 1  1  1  1 13  1  1  1  1" }, hint: true);
            case 16:
                return Make(16, 30, 0, 1100, 1700, new[] {
                    "  1   1   1  74   1   1   1   1",
                    "  1   1   1   1   1   1   1   1",
                    "  1   5   1   1   1   1   5   1",
                    "  1   1   1   1   1   1   1   1",
                    "  1   1   6   1   1   7   1   1",
                    "  1   1   1   1   1   1   1   1",
                    "116 116   1   1   1   1 116 116",
                    "116 116   1   1   1   1 116 116" }, bombDrop: 20, bombPhase: 12);
            case 17:
                return Make(17, 30, 1000, 1200, 1800, new[] {
                    "  1   1   1   1   1   1   1   1   1",
                    "  1  -8   1   1  28   1   1  -8   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "101 103 105 107 201 203 205 207 301",
                    "  0   0   0   0   0   0   0   0   0",
                    "102 104 106 108 202 204 206 208 302",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1" }, jewelTypes: 6);
            case 18:
                return Make(18, 30, 0, 1100, 1700, new[] {
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1  25   1   1   1  25   1   1",
                    "  1   1   1   1  68   1   1   1   1",
                    "  1 -23   1   1   1   1   1 -23   1",
                    "  1   1   1  26   1  27   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1  25   1   1   1   1   1  25   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1" }, hint: true);
            case 19:
                return Make(19, 28, 1000, 1100, 1600, new[] {
                    " 1  1  0  0  0  0  0  1  1",
                    "-1 -1  1  1  1  1  1 -1 -1",
                    "-1 -1  1  1  1  1  1 -1 -1",
                    " 1  1  1  1 14  1  1  1  1",
                    " 1 -2  1  1  1  1  1 -2  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1 10  1 10  1  1  1",
                    " 1  1  1  1  1  1  1  1  1" },
                    secondRowDrop: true, drops: new[] { 2, 7, 6, 7 }, hRopes: new[] { 2, 3, 3, 3, 4, 3, 5, 3, 6, 3 }, vRopes: new[] { 4, 0, 4, 1, 4, 2 });
            case 20:
                return Make(20, 35, 0, 1300, 2000, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 80  1  1  1  1  1 82  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1 59  1 60  1  1  1",
                    " 1  1  1  1 16  1  1  1  1",
                    " 1  1  1  1 61  1  1  1  1",
                    " 1  1 16  1  1  1 16  1  1",
                    " 1 81  1  1  1  1  1 83  1",
                    " 1  1  1  1  1  1  1  1  1" }, acornDrop: 12);
            case 21:
                return Make(21, 40, 0, 1400, 2200, new[] {
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1  90  91  92   1 190 191 192   1",
                    "  1  93  94  95   1 193 194 195   1",
                    "  1  96  97  98   1 196 197 198   1" }, puzzles: new[] { 0, 0, 0, 2, 1, 0 });
            case 22:
                return Make(22, 40, 0, 1400, 2200, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 70  1  1  1  1  1 71  1",
                    " 1  1 18  1  1  1 18  1  1",
                    "62  1  1 63  1 64  1  1 65",
                    " 1 17  1  1  1  1  1 17  1",
                    " 1  1 66  1  1  1 67  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1 33  1  1 34  1  1 35  1",
                    " 1  1  1  1  1  1  1  1  1" }, spreadLoss: 30);
            case 23:
                return Make(23, 35, 0, 1300, 2000, new[] {
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1  69   1   1   1   1",
                    "  1  75   1   1   1   1   1  75   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1  76   1   1   1  77   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1 114   1   1   1   1   1 114   1",
                    "  1   1   1   1  78   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1" }, hint: true);
            case 24:
                return Make(24, 40, 0, 1400, 2200, new[] {
                    "  1   1   1   1   1   1   1   1   1",
                    "  1  79   1   1   1   1   1 111   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1 290   1   1   1   1   1 290   1",
                    "  1   1   1 390   1 390   1   1   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1 112   1   1   1   1   1 113   1",
                    "  1   1   1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1   1   1" },
                    puzzles: new[] { -1, 0, 0, -1, 0, 0, 5, 2, -90, 12, 1, -180 });
        }

        return null;
    }

    /// <summary>
    /// The names GameManager gives the chapters' backgrounds.
    /// </summary>
    public static string GetChapterName(int chapter)
    {
        switch (chapter)
        {
            case 1: return "Deep Jungle";
            case 2: return "Ancient Gate";
            case 3: return "Lost Temple";
        }

        return "Secret Path";
    }

    /// <summary>
    /// An idol for each level cleared with 3 stars and one for each star of a bonus level.
    /// </summary>
    public static int GetTotalPossibleIdols()
    {
        return TotalLevels + BonusLevelFactory.TotalBonusLevels * 3;
    }

    /// <summary>
    /// puzzles holds type, lock and degree of puzzle groups 1 to 4 in turn (type -1: none); drops
    /// and ropes hold column, row pairs.
    /// </summary>
    internal static Level Make(int number, int moves, int target, int star2, int star3, string[] rows,
        bool hint = false, int jewelTypes = 5, int bombDrop = 0, int bombPhase = 10, int[] puzzles = null,
        int relics = 0, int spreadLoss = 0, int acornDrop = 0, bool secondRowDrop = false, int[] drops = null,
        int[] hRopes = null, int[] vRopes = null, bool bonus = false)
    {
        int columns = rows[0].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
        int size = Math.Max(columns, rows.Length);
        int[,] map = new int[size, size];
        for (int r = 0; r < rows.Length; r++)
        {
            string[] codes = rows[r].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (int c = 0; c < codes.Length; c++)
            {
                map[c, rows.Length - 1 - r] = int.Parse(codes[c]);
            }
        }

        int[] p = { -1, 0, 0, -1, 0, 0, -1, 0, 0, -1, 0, 0 };
        if (puzzles != null)
        {
            puzzles.CopyTo(p, 0);
        }

        return new Level(number, columns, rows.Length, map, hint, jewelTypes, true, moves, 0, target, star2, star3,
            bombDrop, bombPhase, p[0], p[1], p[2], p[3], p[4], p[5], p[6], p[7], p[8], p[9], p[10], p[11],
            relics, spreadLoss, 0, 0, acornDrop, secondRowDrop, Cells(drops), Cells(hRopes), Cells(vRopes), bonus);
    }

    static List<DropLocation> Cells(int[] pairs)
    {
        List<DropLocation> cells = new List<DropLocation>();
        for (int i = 0; pairs != null && i < pairs.Length; i += 2)
        {
            cells.Add(new DropLocation { column = pairs[i], row = pairs[i + 1] });
        }

        return cells;
    }
}
