/// <summary>
/// Holds one column and row pair; both start at zero.
/// </summary>
public class Cell
{
	public int Column;
	public int Row;
}
