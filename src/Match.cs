/// <summary>
/// A run of jewels: the first length entries of jewels. Callers size the array themselves.
/// </summary>
public class Match
{
	public Jewel[] jewels;
	public int length;
	public int powerUp;
	public string powerUpId;
}
