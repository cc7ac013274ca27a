/// <summary>
/// Level-wide names: the boosters by the index GameBoardHeader, Inventory and ShopManager give them.
/// </summary>
public class Levels
{
    public enum Boosters
    {
        Curse,
        Potion,
        SpellBook
    }
}
