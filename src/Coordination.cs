/// <summary>
/// Holds a column and row pair in lowercase fields, both starting at zero.
/// </summary>
public class Coordination
{
	public int column;
	public int row;
}
