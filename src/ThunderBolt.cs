/*
 * Puts every particle renderer on the "GameHeader" sorting layer at order 50, so the particles
 * draw above lower orders on that layer.
 */
using UnityEngine;

public class ThunderBolt : MonoBehaviour {
	public GameObject[] Particles;

	// Use this for initialization
	void Awake () {
		for (int i = 0; i < Particles.Length; i++) {
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
			Particles[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 50;
		}
	}
}
