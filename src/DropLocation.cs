/// <summary>
/// A board cell given by the level data: a drop location or a rope's cell.
/// </summary>
public class DropLocation
{
	public int column;
	public int row;
}
