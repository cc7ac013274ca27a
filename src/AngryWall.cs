/*
 * A Crate subclass for a wall that loses one life per hit, heals one life back every HealTime
 * seconds after being hit, and loops a sprite animation chosen by its remaining lives. Hits go to
 * any Child chain first, and the wall itself takes damage only when there is no chain. The animate
 * coroutine started in Awake reads HitLives at each step, so changes from OnHit, Heal or SetLives
 * appear on its next frame.
 */
using UnityEngine;
using System.Collections;

public class AngryWall : Crate {

	Transform myParent;
	Transform thisTransform;

	public int MaxLives = 2;
	public int HealTime = 6;
	public Sprite[] Stage1;
	public Sprite[] Stage2;
	public Sprite[] Stage3;

    bool isDestroyed = false;
    /// <summary>
    /// Set both by accepted hits and by hits forwarded to a Child. So the first hit on the bare
    /// wall within 0.2 seconds of the chain's last hit is dropped.
    /// </summary>
    float LastHitTime = 0;

    public GameObject[] HealEffect;
    /// <summary>
    /// Seconds until the next heal. At zero or below no heal is pending, so a wall that was never
    /// hit never heals.
    /// </summary>
    float HealCounter;

    void Awake()
	{
		myParent = transform.parent;
		thisTransform = transform;

        StartCoroutine(animate());
	}

    void Update()
    {
        // Example with MaxLives 3, HealTime 6 and HitLives 1: after 6 seconds of landed Play time,
        // lives become 2 and the timer restarts. After 6 more seconds lives become 3, the timer
        // stays spent, and healing ends.
        if (HealCounter > 0 && HitLives < MaxLives && GameManager.current.IsLanded && GameManager.current.GameMode == GameManager.GameModes.Play)
        {
            HealCounter -= Time.deltaTime;
            if (HealCounter <= 0)
            {
                Heal();
                if (HitLives < MaxLives)
                {
                    HealCounter = HealTime;
                }
            }
        }
    }

    /// <summary>
    /// There is no HitSprites lookup here, because animate picks the sprite from the stage arrays.
    /// </summary>
    public override void SetLives(int lives)
    {
        HitLives = lives;
    }

    void Heal()
    {
        HealEffect[0].SetActive(true);

        HitLives++;
        SoundManager.current.PlaySound(SoundManager.current.WallHealSound);
    }

	public override void OnHit (Jewel jewel, bool neighborHit, int powerup)
	{
        // Unlike the base OnHit, no colour or neighbour-hit filter applies, so every hit reaches
        // the chain or the wall.
        if (isDestroyed) return;

        if(Child)
        {
            LastHitTime = Time.time;
            Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
            return;
        }
        else
        {
            if (LastHitTime > Time.time - 0.2f) return;
            LastHitTime = Time.time;
        }

        if (HitLives > 1)
        {
            // Each surviving hit restarts the full heal delay.
            HealCounter = HealTime;

            HitLives--;

            if (AddDust)
            {
                GameObject dust = PoolManager.current.GetPooledDustEffect();
                if (dust)
                {
                    dust.transform.position = thisTransform.position;
                    dust.SetActive(true);
                }
            }

            if (HitSound)
            {
                SoundManager.current.PlayOnAudioSource(HitSound);
            }
        }
        else
        {
            if (AddDust)
            {
                GameObject dust = PoolManager.current.GetPooledDustEffect();
                if (dust)
                {
                    dust.transform.position = thisTransform.position;
                    dust.SetActive(true);
                }
            }

            if (BreakEffect)
            {
                BreakEffect.transform.parent = myParent;
                BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                BreakEffect.SetActive(true);

                // Every bit gets the same force, applied 3 units below the wall's centre, so bits
                // away from that point also spin.
                for (int i = 0; i < ExplosionBits.Length; ++i)
                {
                    ExplosionBits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(ExplosionForce,
                        new Vector2(transform.position.x, transform.position.y - 3));
                    ExplosionBits[i].GetComponent<Rigidbody2D>().AddTorque(ExplosionTorque);
                }
            }

            if (Parent == null)
            {
                GameManager.current.getLevel().SetBlockLocation(null, column, row); //hack
                GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row); //hack
            }

            if (CrackSound)
            {
                SoundManager.current.PlayOnAudioSource(CrackSound);
            }

            if (!isDestroyed)
            {
                isDestroyed = true;
                Destroy(gameObject);
            }
        }
	}

    IEnumerator animate()
    {
        int _index = 0;
        int _direction = +1;
        while (true)
        {
            // Two-life walls show Stage1 at full health and Stage2 after one hit. Both are indexed
            // by one counter that bounces between 0 and Stage1.Length - 1, so Stage2 needs at
            // least as many frames as Stage1. With 4 frames the order is 0,1,2,3,2,1,0.
            if (MaxLives == 2)
            {
                if (HitLives == 2)
                {
                    spriteRenderer.sprite = Stage1[_index];
                }
                if (HitLives == 1)
                {
                    spriteRenderer.sprite = Stage2[_index];
                }

                _index = _index + _direction;

                if (_index == Stage1.Length - 1 && _direction == +1)
                {
                    _direction = -1;
                }
                else if (_index == 0 && _direction == -1)
                {
                    _direction = +1;
                }

                if (HitLives == 1)
                {
                    yield return new WaitForSeconds(0.04f);
                }
                if (HitLives == 2)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                if (HitLives == 3)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }

            if (MaxLives == 3)
            {
                // Three-life walls step the index before showing a frame, and bound it by the
                // length of the current stage, so a drop to a shorter stage clamps the index back
                // in range. With 4 frames, starting from index 0, the order is 1,2,3,3,2,1,0,1,
                // because the overshoot to 4 is clamped to 3.
                _index = _index + _direction;

                int _maxLength = Stage1.Length;
                if (HitLives == 2)
                {
                    _maxLength = Stage2.Length;
                }
                if (HitLives == 1)
                {
                    _maxLength = Stage3.Length;
                }

                if (_index >= _maxLength)
                {
                    _index = _maxLength - 1;
                    _direction = -1;
                }

                if (_index >= _maxLength && _direction == +1)
                {
                    _index = _maxLength - 1;
                    _direction = -1;
                }
                else if (_index == 0 && _direction == -1)
                {
                    _direction = +1;
                }

                if (HitLives == 3)
                {
                    spriteRenderer.sprite = Stage1[_index];
                }
                if (HitLives == 2)
                {
                    spriteRenderer.sprite = Stage2[_index];
                }
                if (HitLives == 1)
                {
                    spriteRenderer.sprite = Stage3[_index];
                }

                if (HitLives == 1)
                {
                    yield return new WaitForSeconds(0.04f);
                }
                if (HitLives == 2)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                if (HitLives == 3)
                {
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
    }
}
