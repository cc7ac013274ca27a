/*
 * A skull block that takes damage only from direct hits with powerup 1 or 2, and only after a hit
 * on any attached Child. Each accepted hit lowers HitLives and shows the matching damage sprite,
 * plus dust and sound. On its last life it fires the break effect and explosion bits, clears its
 * cell unless it has a Parent, and destroys itself.
 */
using UnityEngine;

public class Skull : Crate
{

	Transform myParent;
	Transform thisTransform;
	public bool IsFireSkull = false;
	public GameObject[] FireBits;
	bool isDestroyed = false;
	float LastHitTime = 0;

	void Awake ()
	{
		myParent = transform.parent;
		thisTransform = transform;
	}

	public override void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{
		if (isDestroyed == true) {
			return;
		}

		if (Child) {
			// Stamping the time here also makes the skull ignore its own hits for 0.4 s after a
			// hit on the child.
			LastHitTime = Time.time;
			Child.GetComponent<Crate> ().OnHit (jewel, neighborHit, powerup);
		} else {

			if (powerup != 1 && powerup != 2) {
				return;
			}

			if (neighborHit == true) {
				return;
			}

			// Debounce: hits closer than 0.4 s to the last accepted one are dropped.
			if (LastHitTime > Time.time - 0.4f) {
				return;
			}

			LastHitTime = Time.time;

			if (HitLives > 1) {
				HitLives--;
				// Shows HitSprites[HitLives - 1]; e.g. three lives drop to two and show
				// HitSprites[1].
				spriteRenderer.sprite = HitSprites [HitLives - 1];

				if (AddDust) {
					GameObject dustEffect = PoolManager.current.GetPooledDustEffect ();
					if (dustEffect) {
						dustEffect.transform.position = thisTransform.position;
						dustEffect.SetActive (true);
					}
				}

				if (HitSound) {
					SoundManager.current.PlaySound (HitSound);
				}

			} else {
				if (AddDust) {
					GameObject dustEffect = PoolManager.current.GetPooledDustEffect ();
					if (dustEffect) {
						dustEffect.transform.position = thisTransform.position;
						dustEffect.SetActive (true);
					}
				}

				if (BreakEffect) {
					// Moved to the parent captured in Awake so the effect outlives this object.
					BreakEffect.transform.parent = myParent;
					BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
					BreakEffect.SetActive (true);

					for (int a=0; a< ExplosionBits.Length; a++) {
						ExplosionBits [a].GetComponent<Rigidbody2D>().AddForceAtPosition (new Vector2 (0, 200.0f), new Vector2 (transform.position.x, transform.position.y - 3));
					}
				}
				// Only a skull without a Parent frees its own cell and writes map code 1 there.
				if (Parent == null) {
					GameManager.current.getLevel ().SetBlockLocation (null, column, row);
					GameManager.current.getLevel ().setLevelMapCodeAtLocation (1, column, row);
				}

				if (CrackSound) {
					SoundManager.current.PlaySound (CrackSound);
				}
				if (!isDestroyed) {
					isDestroyed = true;
					Destroy (this.gameObject);
				}
			}
		}
	}
}
