/// <summary>
/// Pairs an array of matches with a separate length count.
/// </summary>
public class MatchList
{
	public Match[] matches;
	public int length;
}
