/*
 * Links pairs of teleporters on the board. A teleporter with IsDown false watches its target,
 * which reports a jewel only when IsDown is true. While its own cell is empty and the game allows
 * moves, it takes that target's landed jewel. CanTeleport runs the same test without side effects,
 * for Play, Hint and LevelCleared only. TeleportJewel moves the jewel onto this teleporter's cell
 * and lets it fall.
 */
using UnityEngine;
using System.Collections;

public class Teleporter : MonoBehaviour
{
	public GameObject[] particles;
	public Teleporter target;

	public bool IsDown = true;
	public int Code = 0;

	public int Column = 0;
	public int Row = 0;

	void Awake ()
	{
		for (int a=0; a< particles.Length; a++) {
			particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingLayerName = "GameBoard";
			particles [a].GetComponent<ParticleSystem> ().GetComponent<Renderer> ().sortingOrder = 1;
		}
	}


	void Update ()
	{
		// Update excludes a list of modes, while CanTeleport allows only three. A mode outside
		// both lists, such as Hint, can still move jewels here.
		if (IsDown == false
			&& GameManager.current.GameMode != GameManager.GameModes.GameOver
			&& GameManager.current.AllowMove == true
			&& GameManager.current.GameMode != GameManager.GameModes.Paused
			&& GameManager.current.GameMode != GameManager.GameModes.MissionFailed
			&& GameManager.current.GameMode != GameManager.GameModes.Spawn
			&& GameManager.current.GameMode != GameManager.GameModes.BuyOutOfMoves
			&& target
			&& GameManager.current.getLevel().IsCellEmpty(Column, Row) == true) {	

			Jewel jewel = target.GetJewel ();
			if (jewel && jewel.IsLanded == true && jewel.AllowMove == true) {
				// The jewel is marked unmoving and unlanded before TeleportJewel runs. That
				// coroutine runs up to its first yield inside this call, so it sets AllowMove back
				// to true at once.
				jewel.AllowMove = false;

				GameManager.current.OnJewelMove();

				jewel.IsLanded = false;
				StartCoroutine (TeleportJewel (jewel));
			}
		}
	}

	public bool CanTeleport()
	{

		if (GameManager.current.GameMode != GameManager.GameModes.Play
			&& GameManager.current.GameMode != GameManager.GameModes.Hint
			&& GameManager.current.GameMode != GameManager.GameModes.LevelCleared) {
			return false;
		}

		if (IsDown == false
			&& target
			&& GameManager.current.getLevel ().IsCellEmpty (Column, Row) == true) {	
			
			Jewel jewel = target.GetJewel ();
			if (jewel && jewel.IsLanded == true && jewel.AllowMove == true) { 
				return true;
			}
		}

		return false;
	}

	public Jewel GetJewel ()
	{
		if (IsDown == true) {
			// Only a down teleporter hands out a jewel; an up teleporter always returns null.
			return GameManager.current.getLevel().GetJewel(Column, Row);
		}
		
		return null;
	}

	IEnumerator TeleportJewel (Jewel jewel)
	{
		jewel.StopBounce ();
		// Placed half a cell above this teleporter with a downward velocity, so it falls onto the
		// cell as a normal drop.
		jewel.MyTransform.position = new Vector3 (Column, Row + 0.5f, 0);

		jewel.column = Column;
		jewel.row = Row;

		jewel.AllowMove = true;
		jewel.IsLanded = false;
		jewel.velocity = new Vector3 (0, -4, 0);

		yield return null;
	}

}
