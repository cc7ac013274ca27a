/*
 * Moves the object from where it is enabled to destination over 60 frames, holds it there for two
 * seconds, then deactivates it; each enable restarts this.
 */
using UnityEngine;
using System.Collections;

public class FireBooster : MonoBehaviour {
    public Vector3 destination;
    private Vector3 _position = new Vector3();

    void OnEnable() {
        StopAllCoroutines();
        StartCoroutine(Move());
    }

    IEnumerator Move() {
        Transform myTransform = transform;
        Vector3 _start = myTransform.position;
        
        // The last of the 60 steps lands exactly on destination.
        for (int i = 1; i <= 60; i++) {
            // Each frame advances one sixtieth of the way, so the speed depends on frame rate.
            myTransform.position = Vector3.Lerp(_start, destination, (i / 60f));
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
        yield return null;
    }
}
