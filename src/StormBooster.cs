/*
 * Deactivates its GameObject killTime seconds after each enable.
 */
using UnityEngine;

public class StormBooster : MonoBehaviour {
    public float killTime = 4f;
    private void OnEnable() {
        Invoke("Kill", killTime);
    }

    void Kill() {
        gameObject.SetActive(false);
    }
}
