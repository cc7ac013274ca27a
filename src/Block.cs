/// <summary>
/// An obstacle held in Level.BlockMap; GameManager.OnHit passes it the hits on its cell.
/// </summary>
public interface Block
{
	void OnHit (Jewel jewel, bool neighborHit, int powerup);
}
