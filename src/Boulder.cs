/*
 * Clears the 2×2 block of level cells a boulder covers: the given cell and its neighbours at
 * column + 1, row + 1 and both, each marked with map code 1. If Replacement is set, it fills all
 * four cells with that item, then destroys itself. Crate.OnHit calls BoulderDestroy when a crate
 * with this component breaks. Crate uses BigChainSprite for chains added to such crates.
 */
using UnityEngine;

public class Boulder : MonoBehaviour {

    public Sprite BigChainSprite;

    public string Replacement = string.Empty;

    public void BoulderDestroy(int column, int row)
    {
        GameManager.current.getLevel().SetBlockLocation(null, column, row); //hack
        GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row); //hack

        GameManager.current.getLevel().SetBlockLocation(null, column + 1, row); //hack
        GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column + 1, row); //hack

        GameManager.current.getLevel().SetBlockLocation(null, column, row + 1); //hack
        GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row + 1); //hack

        GameManager.current.getLevel().SetBlockLocation(null, column + 1, row + 1); //hack
        GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column + 1, row + 1); //hack

        if (Replacement != string.Empty)
        {
            GameManager.current.AddItem(Replacement, column, row);
            GameManager.current.AddItem(Replacement, column + 1, row);
            GameManager.current.AddItem(Replacement, column, row + 1);
            GameManager.current.AddItem(Replacement, column + 1, row + 1);
        }

        Destroy(gameObject);
    }
}
