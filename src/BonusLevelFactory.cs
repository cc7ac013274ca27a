/// <summary>
/// The bonus levels, played as LevelFactory.CurrentLevel -n and opened by idols.
/// </summary>
public class BonusLevelFactory
{
    /// <summary>
    /// Matches the cases below: bonus numbers 1 to 3 each build a level, and any other number gives
    /// null.
    /// </summary>
    public const int TotalBonusLevels = 3;

    /// <summary>
    /// A new bonus Level on every call; null for one that is not written.
    /// </summary>
    public static Level GetBonusLevel(int bonusLevel)
    {
        switch (bonusLevel)
        {
            case 1:
                // An 8 by 8 map, each cell right-aligned in a three-character field; all three
                // bonus levels pass jewelTypes 4 and bonus true.
                return LevelFactory.Make(1, 20, 1500, 2500, 3500, new[] {
                    " 1  1  1  1  1  1  1  1",
                    " 1  4  1  1  1  1 14  1",
                    " 1  1  2  1  1  3  1  1",
                    " 1  1  1 20 20  1  1  1",
                    " 1  1  1 20 20  1  1  1",
                    " 1  1 13  1  1 12  1  1",
                    " 1 14  1  1  1  1  4  1",
                    " 1  1  1  1  1  1  1  1" }, jewelTypes: 4, bonus: true);
            case 2:
                // A 9 by 9 map; only this level passes relics, set to 4.
                return LevelFactory.Make(2, 25, 0, 1200, 1800, new[] {
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  9  1  1  1  1  1  8  1",
                    " 1 17 17  1  1  1 17 17  1",
                    " 1 18  1  1  1  1  1 18  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1 17 17 17  1  1  1",
                    " 1  1  1 18  1 18  1  1  1",
                    " 1  1  1  1  1  1  1  1  1",
                    " 1  1  1  1  1  1  1  1  1" }, jewelTypes: 4, relics: 4, bonus: true);
            case 3:
                // A 7 by 7 map whose cells take four characters, since some codes here have three
                // digits; only this level sets bombDrop and bombPhase.
                return LevelFactory.Make(3, 25, 1500, 2000, 2800, new[] {
                    "  1   1   1   1   1   1   1",
                    "  1   5   1   1   1   5   1",
                    "101   1   1 103   1   1 105",
                    "  0   0   0   0   0   0   0",
                    "102   1   1 104   1   1 106",
                    "  1   1   1   1   1   1   1",
                    "  1   1   1   1   1   1   1" }, jewelTypes: 4, bombDrop: 25, bombPhase: 10, bonus: true);
        }

        // Reached for 0, for negatives and for any number above TotalBonusLevels, since the switch
        // has no case for them.
        return null;
    }
}
