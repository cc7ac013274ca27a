/*
 * Base for grid enemies: it stores the cell (column, row), offers a no-op OnHit for subclasses to
 * override, and picks random destination cells for their moves.
 */
using UnityEngine;

public class Ghost : MonoBehaviour
{
    public virtual void OnHit(int powerup)
    {

    }

    public int column;
    public int row;

    public void SetLocation(int _column, int _row)
    {
        column = _column;
        row = _row;
    }

    /// <summary>
    /// Scans columns 1 to Columns-2 and rows 0 to Rows-2 for unlocked cells that hold a jewel and
    /// no ghost, and whose column and row both differ from the current ones. It returns one at
    /// random, or (-1, -1) if none qualifies. At most 100 cells may qualify, because of the buffer
    /// size.
    /// </summary>
    public Vector2 GetDestination()
    {
        Jewel[] _availableCells = new Jewel[100];
        int _availableCount = 0;

        for (int i = 1; i < GameManager.current.getLevel().Columns - 1; i++)
        {
            for (int k = 0; k < GameManager.current.getLevel().Rows - 1; k++)
            {
                Jewel _j = GameManager.current.getLevel().GetJewel(i, k);
                if (_j && !GameManager.current.getLevel().IsCellLocked(i, k) && column != i && row != k && !GameManager.current.getLevel().GetGhostAtLocation(i, k))
                {
                    _availableCells[_availableCount] = _j;
                    _availableCount++;
                }
            }
        }

        if (_availableCount > 0)
        {
            Jewel _j = _availableCells[Random.Range(0, _availableCount)];
            return new Vector2(_j.column, _j.row);
        }
        return new Vector2(-1, -1);
    }
}
