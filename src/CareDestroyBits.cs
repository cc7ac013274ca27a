/*
 * Scatters a broken object's pieces. Start pushes every direct child upward with ExplosionPower,
 * applied 1 unit below the object's position, and skips the push at 0 or less. After 0.2 seconds
 * it turns off each child's PolygonCollider2D, so every child needs both a Rigidbody2D and a
 * PolygonCollider2D.
 */
using UnityEngine;
using System.Collections;

public class CareDestroyBits : MonoBehaviour {

    public int ExplosionPower = 100;

    void Start()
    {
        if (ExplosionPower > 0)
        {
            foreach (Transform piece in transform)
            {
                piece.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0, ExplosionPower),
                    new Vector2(transform.position.x, transform.position.y - 1));
            }
        }

        StartCoroutine(DisablePhysics());
    }

    IEnumerator DisablePhysics()
    {
        yield return new WaitForSeconds(0.2f);

        foreach (Transform piece in transform)
        {
            piece.GetComponent<PolygonCollider2D>().enabled = false;
        }

        yield return null;
    }
}
