/*
 * Runs a scythe-carrying ghost enemy on the level grid. Update counts down NextMove and, when it
 * expires on a landed board, either swings the scythe at the jewel it faces (a coin flip, when
 * that jewel qualifies) or calls MoveAround to glide to a random free cell. A swing turns the
 * jewel into a skull item whose kind depends on the fire level set through EnableFire. OnHit takes
 * three accepted hits: the first breaks off one body piece, the second breaks off another and
 * drops the scythe, and the third explodes the ghost. EnableSythe and DropSythe both clear
 * HasSythe, which stops further swings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackGhost : Ghost
{
    /// <summary>
    /// Base number of seconds between actions; EnableSythe(true) raises it to 12, which only
    /// affects delays computed afterwards.
    /// </summary>
    protected float MoveInterval = 7f;

    public GameObject Explosion;
    public GameObject GhostHitEffect;
    public GameObject ExplosionEffectPrefab;
    public GameObject[] FirstHits;
    public GameObject[] SecondHits;
    public GameObject[] SytheFires;
    public GameObject RightHand;
    public GameObject SytheHand;
    public GameObject Sythe;
    public GameObject[] SytheEffects;
    /// <summary>
    /// Home local positions of the two scythe effects, restored after each swing once the effects
    /// are put back on the scythe hand.
    /// </summary>
    Vector3[] _SytheEffectPositions = new Vector3[] { Vector3.zero, Vector3.zero };
    Animator _anim;
    protected bool isDestroyed;
    protected float LastHitTime;
    protected bool isMoving;
    /// <summary>
    /// When false, Update never chooses a scythe swing.
    /// </summary>
    bool HasSythe = true;
    public int HitPoints = 3;
    protected float NextMove;
    public AudioClip[] HitSounds;
    /// <summary>
    /// Fire level from EnableFire: it selects which scythe fire is shown and which skull item a
    /// swing creates.
    /// </summary>
    int _fireLevel;

    private float moveSpeed = 1f;

    /// <summary>
    /// Both loops over SytheEffects write into the two-slot position array, so SytheEffects must
    /// have exactly two entries. Each effect and its children draw on the Ghost layer at order 40 +
    /// index, and every scythe fire draws at order 12 on the same layer.
    /// </summary>
    void Awake()
    {
        _anim = GetComponent<Animator>();

        for (int i = 0; i < SytheEffects.Length; i ++)
        {
            SytheEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
            SytheEffects[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 40 + i;
            foreach (Transform child in SytheEffects[i].transform)
            {
                child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
                child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 40 + i;
            }
            _SytheEffectPositions[i] = SytheEffects[i].transform.localPosition;
        }
        for (int i = 0; i < SytheFires.Length; i ++)
        {
            SytheFires[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
            SytheFires[i].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 12;
            foreach (Transform child in SytheFires[i].transform)
            {
                child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Ghost";
                child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = 12;
            }
        }

        for (int i = 0; i < _SytheEffectPositions.Length; i ++)
        {
            _SytheEffectPositions[i] = SytheEffects[i].transform.localPosition;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The first action comes 7 to 12.5 seconds after start with the default interval.
        NextMove = MoveInterval + Random.Range(0f, 5.5f);
    }

    /// <summary>
    /// Disabling shows the plain right hand and hides the scythe hand.
    /// </summary>
    public void EnableSythe(bool _enable)
    {
        HasSythe = _enable;
        if (!_enable)
        {
            RightHand.SetActive(true);
            SytheHand.SetActive(false);
        }
        if (HasSythe)
        {
            MoveInterval = 12f;
        }
    }

    /// <summary>
    /// Only the fire at index firelevel - 1 is switched on, and others are never switched off here.
    /// Example: level 2 activates SytheFires[1], while level 0 activates none.
    /// </summary>
    public void EnableFire(int firelevel)
    {
        _fireLevel = firelevel;
        for (int i = 0; i < SytheFires.Length; i ++)
        {
            if(i + 1 == _fireLevel)
            {
                SytheFires[i].SetActive(true);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The timer only counts during play while moves are allowed; an expired timer waits for a
        // landed board.
        if (GameManager.current.GameMode != GameManager.GameModes.Play) { return; }
        if (!GameManager.current.AllowMove) { return; }
        NextMove -= Time.deltaTime;
        if (NextMove <= 0f && GameManager.current.IsLanded)
        {
            bool _hitSythe = false;
            Jewel _jewel = null;
            // For this ghost a positive x scale faces right, so the swing target is the neighbor
            // in the facing direction on the same row.
            if (transform.localScale.x > 0)
            {
                _jewel = GameManager.current.getLevel().GetJewel(column + 1, row);
            }
            else
            {
                _jewel = GameManager.current.getLevel().GetJewel(column - 1, row);
            }
            // A target qualifies only if it exists and is unlocked, not a bomb, not destroyed, not
            // fruit, movable, and has a PowerUp other than 3.
            if (_jewel && !_jewel.IsLocked() && !_jewel.IsBomb && !_jewel.IsDestroyed && !_jewel.IsFruit && _jewel.AllowMove && _jewel.PowerUp != 3)
            {
                _hitSythe = true;
            }
            // Random.Range(0, 2) on ints gives 0 or 1, so a qualifying swing happens half the
            // time; otherwise, or when the scythe is gone, the ghost moves instead.
            if (Random.Range(0, 2) == 1 && _hitSythe && Sythe.activeInHierarchy && HasSythe)
            {
                StartCoroutine(HitSythe(_jewel));
            }
            else
            {
                MoveAround();
            }
            NextMove = MoveInterval + Random.Range(0f, 5.5f);
        }
    }

    /// <summary>
    /// Repeats the target checks, so nothing happens if they fail. Otherwise the timeline is:
    /// animation trigger, 0.3 s, effects at the jewel, 0.1 s, skull item and jewel hidden, 1 s,
    /// effects returned to the hand.
    /// </summary>
    IEnumerator HitSythe(Jewel _target)
    {
        if (!_target.IsLocked() && !_target.IsBomb && !_target.IsDestroyed && !_target.IsFruit && _target.AllowMove && _target.PowerUp != 3)
        {
            // Marking the jewel destroyed right away makes any later swing at the same jewel fail
            // the checks during the waits.
            _target.IsDestroyed = true;
            _anim.SetTrigger("SytheHit");

            yield return new WaitForSeconds(0.3f);

            for (int i = 0; i < SytheEffects.Length; i++)
            {
                // The effects are detached so they stay on the jewel while the ghost's animation
                // moves the hand.
                SytheEffects[i].transform.parent = null;
                SytheEffects[i].transform.position = _target.transform.position;
                SytheEffects[i].SetActive(true);
            }

            yield return new WaitForSeconds(0.1f);
            // Fire levels 0 to 3 map to Skull, FireSkull, InfernoSkull and BlazeSkull; any other
            // value creates no item, but the sound still plays and the jewel is still hidden.
            if (_fireLevel == 0)
            {
                GameManager.current.AddItem("Skull", _target.column, _target.row);
            }
            if (_fireLevel == 1)
            {
                GameManager.current.AddItem("FireSkull", _target.column, _target.row);
            }
            if(_fireLevel == 2)
            {
                GameManager.current.AddItem("InfernoSkull", _target.column, _target.row);
            }
            if(_fireLevel == 3)
            {
                GameManager.current.AddItem("BlazeSkull", _target.column, _target.row);
            }
            SoundManager.current.PlayCreateFireSound(0);
            _target.MyGameObject.SetActive(false);

            yield return new WaitForSeconds(1f);
            for (int i = 0; i < SytheEffects.Length; i++)
            {
                // The effects are put back under the scythe hand at their saved local positions,
                // ready for the next swing.
                SytheEffects[i].transform.parent = SytheHand.transform;
                SytheEffects[i].transform.localPosition = _SytheEffectPositions[i];
            }
        }

        yield return null;
    }

    /// <summary>
    /// Same guards as every hit: ignored while moving, after destruction, for powerup values other
    /// than 1 or 2, and within 0.4 s of the last accepted hit.
    /// </summary>
    public override void OnHit(int powerup)
    {
        if (isMoving) { return; }
        if (isDestroyed) { return; }
        if (powerup != 1 && powerup != 2) { return; }
        if (LastHitTime > Time.time - 0.4f) { return; }
        LastHitTime = Time.time;

        if (HitPoints == 3)
        {
            FirstHits[1].gameObject.SetActive(true);
            // The loop runs once, for index 1 only; the piece becomes a physics body and is pushed
            // up at a point offset one unit right and below, so it also spins. FirstHits,
            // SecondHits and HitSounds need at least two entries.
            for (int i = 1; i < 2; i++)
            {
                GameObject pEffect = Instantiate(GhostHitEffect, SecondHits[i].transform.position, Quaternion.identity);

                pEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
                foreach (Transform child in pEffect.transform)
                {
                    if (child.GetComponent<ParticleSystem>() != null)
                        child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
                }

                SecondHits[i].GetComponent<Rigidbody2D>().isKinematic = false;
                SecondHits[i].transform.parent = this.transform;
                SecondHits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0f, 150f), new Vector2(SecondHits[i].transform.position.x + 1f, SecondHits[i].transform.position.y - 1f));
            }
            SoundManager.current.PlaySound(HitSounds[1]);
            HitPoints = 2;
        }
        else if (HitPoints == 2)
        {
            // The second hit breaks off piece 0 in the same way, adds a second effect at
            // FirstHits[0], and then drops the scythe if it is still shown.
            FirstHits[0].gameObject.SetActive(true);
            GameObject pEffect = Instantiate(GhostHitEffect, FirstHits[0].transform.position, Quaternion.identity);

            pEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            foreach (Transform child in pEffect.transform)
            {
                if (child.GetComponent<ParticleSystem>() != null)
                    child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            }

            for (int i = 0; i < 1; i++)
            {
                pEffect = Instantiate(GhostHitEffect, SecondHits[i].transform.position, Quaternion.identity);

                pEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
                foreach (Transform child in pEffect.transform)
                {
                    if (child.GetComponent<ParticleSystem>() != null)
                        child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
                }

                SecondHits[i].GetComponent<Rigidbody2D>().isKinematic = false;
                SecondHits[i].transform.parent = this.transform;
                SecondHits[i].GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0f, 150f), new Vector2(SecondHits[i].transform.position.x + 1f, SecondHits[i].transform.position.y - 1f));
            }
            SoundManager.current.PlaySound(HitSounds[0]);
            HitPoints = 1;
            if (Sythe.activeInHierarchy)
            {
                StartCoroutine(DropSythe());
            }
        }
        else
        {
            // A third accepted hit explodes the ghost; if no Explosion object is assigned, nothing
            // happens.
            Explode();
        }
    }

    /// <summary>
    /// Only one move coroutine can run at a time; the coroutine clears isMoving when it finishes.
    /// </summary>
    public void MoveAround()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play) { return; }
        if (isDestroyed || isMoving) { return; }
        isMoving = true;
        StartCoroutine(_MoveAround());
    }

    /// <summary>
    /// Moves to a random cell from GetDestination, or stays put when it returns (-1, -1). Each axis
    /// is scaled by its starting distance so both arrive together after about a second, and clamps
    /// stop overshoot so the exact-equality loop ends.
    /// </summary>
    IEnumerator _MoveAround()
    {
        Vector2 destination = GetDestination();
        if (destination.x >= 0)
        {
            // Moving left needs a negative x scale and moving right a positive one for this
            // sprite.
            if (destination.x < column && transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }
            if (destination.x > column && transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

            // The ghost is registered at the new cell before the old one is cleared, while column
            // and row still hold the old cell.
            GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
            GameManager.current.getLevel().SetGhostLocation(null, column, row);
            column = Mathf.FloorToInt(destination.x);
            row = Mathf.FloorToInt(destination.y);

            float xMoveSize = Mathf.Abs(transform.position.x - column);
            float yMoveSize = Mathf.Abs(transform.position.y - row);
            while (transform.position.x != column || transform.position.y != row)
            {
                Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);
                if (transform.position.x < column)
                {
                    newPosition.x += (moveSpeed * Time.deltaTime) * xMoveSize;
                    if (newPosition.x > column) { newPosition.x = column; }
                }
                else if (transform.position.x > column)
                {
                    newPosition.x -= (moveSpeed * Time.deltaTime) * xMoveSize;
                    if (newPosition.x < column) { newPosition.x = column; }
                }
                if (transform.position.y < row)
                {
                    newPosition.y += (moveSpeed * Time.deltaTime) * yMoveSize;
                    if (newPosition.y > row) { newPosition.y = row; }
                }
                else if (transform.position.y > row)
                {
                    newPosition.y -= (moveSpeed * Time.deltaTime) * yMoveSize;
                    if (newPosition.y < row) { newPosition.y = row; }
                }
                transform.position = newPosition;
                yield return null;
            }
        }

        // Unlike the bat, this ghost always clears isMoving at the end, whether or not it moved.
        isMoving = false;
        yield return null;
    }

    protected void Explode()
    {
        if (Explosion)
        {
            // Explosion is detached so it outlives Destroy; the instantiated effect is drawn on
            // GameHeader. Every explosion piece needs a Rigidbody2D for the upward push applied
            // one unit below the ghost.
            Explosion.transform.parent = null;
            Explosion.SetActive(true);

            GameObject lightningEffect = Instantiate(ExplosionEffectPrefab, transform.position, Quaternion.identity);
            lightningEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            foreach (Transform child in lightningEffect.transform)
            {
                if (child.GetComponent<ParticleSystem>() != null)
                    child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            }
            lightningEffect.SetActive(true);

            foreach (Transform child in Explosion.transform)
            {
                child.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0f, 100f), new Vector2(transform.position.x, transform.position.y - 1f));
            }

            SoundManager.current.PlayHitFireSound();
            SoundManager.current.PlayBombExplosionSound();

            isDestroyed = true;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The scythe becomes a spinning physics body pushed upward. Reparenting it to the ghost root
    /// keeps it visible apart from SytheHand, which is hidden next. HasSythe is cleared at once,
    /// and the scythe is hidden 5 seconds later.
    /// </summary>
    IEnumerator DropSythe()
    {
        if (Sythe.activeInHierarchy)
        {
            Sythe.transform.parent = this.transform;
            Sythe.GetComponent<Rigidbody2D>().isKinematic = false;
            Sythe.GetComponent<Rigidbody2D>().AddTorque(-300);
            Sythe.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0f, 100f), new Vector2(transform.position.x, transform.position.y - 1f));
            HasSythe = false;
            SytheHand.SetActive(false);
            yield return new WaitForSeconds(5f);
            Sythe.SetActive(false);
        }
        yield return null;
    }
}
