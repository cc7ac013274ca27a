/// <summary>
/// Map codes of jewel kinds, as GameManager.Spawn reads them.
/// </summary>
public static class JEWEL_TYPES
{
	public const int BOMB = 5;
}
