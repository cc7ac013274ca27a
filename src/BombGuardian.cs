/*
 * A multi-hit ghost that hops between grid cells when the level's move counter changes, carrying a
 * coloured bomb that it may drop onto the jewel it lands on. Update checks play mode, move
 * permission, landing and the counter, then MoveAround starts the _MoveAround coroutine. isMoving
 * blocks both new moves and hits until that coroutine ends. Accepted hits step HitPoints down from
 * 3 and swap damage sprites, and the hit after reaching 1 calls Explode. Right after dropping a
 * bomb the ghost starts another move, and a move made without a bomb flies it off to the right to
 * fetch a new colour.
 */
using UnityEngine;
using System.Collections;

public class BombGuardian : Ghost
{
    public int HitPoints = 3;
    public GameObject Explosion;
    public GameObject HitEffect;
    public GameObject DestroyEffect2;
    float moveSpeed = 1;
    protected bool isDestroyed;
    protected float LastHitTime;
    protected bool isMoving;
    protected float MoveInterval = 10f;
    protected float NextMove;
    public AudioClip[] HitSounds;
    public GameObject BatBomb;
    public SpriteRenderer BatBombSpriteRenderer;
    public Sprite[] BombSprites;
    Animator anim;
    public SpriteRenderer bodySpriteRenderer;
    public Sprite[] DamageBodies;
    /// <summary>
    /// Static, so one count is shared by every BombGuardian; an instance whose Update runs after
    /// another has recorded the new value sees no change for that counter value.
    /// </summary>
    private static int lastLevelMoveCount = 0;
    /// <summary>
    /// Toggled on each frame the move condition holds: a frame with lastMoved already true only
    /// clears it, so the move happens on the following frame while the counter still differs.
    /// </summary>
    bool lastMoved;
    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        NextMove = MoveInterval + Random.Range(2f, 4.5f);
        // Starting from the current counter means a guardian only moves after the counter changes
        // following its creation; this also resets the shared value for all guardians.
        lastLevelMoveCount = GameManager.current.LevelMoveStats;
    }

    void Update()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play)
            return;

        if (!GameManager.current.AllowMove)
            return;


        NextMove -= Time.deltaTime;
        NextMove = 0;
        // Moves only once pieces have landed and the level's move counter differs from the
        // recorded one; recording the counter before MoveAround stops the same value from
        // triggering again.
        if (NextMove <= 0 && GameManager.current.IsLanded && lastLevelMoveCount != GameManager.current.LevelMoveStats)
        {
            if (!lastMoved)
            {
                lastLevelMoveCount = GameManager.current.LevelMoveStats;
                MoveAround();
                NextMove = MoveInterval + Random.Range(0f, 5.5f);
                lastMoved = true;
            }
            else lastMoved = false;
        }
    }

    public override void OnHit(int powerup)
    {
        // Hits are ignored during a move, after destruction, for powerup codes other than 1 and 2,
        // and within 0.4 seconds of the last accepted hit, so a burst of calls counts as one hit.
        if (isMoving)
            return;

        if (isDestroyed)
            return;

        if (powerup != 1 && powerup != 2)
            return;

        if (LastHitTime > Time.time - .4f)
            return;
        LastHitTime = Time.time;

        // Each accepted hit steps 3 to 2 to 1 and shows the matching damage sprite; any other
        // value, including 1, explodes, so three accepted hits destroy a full-health guardian.
        if (HitPoints == 3)
        {
            bodySpriteRenderer.sprite = DamageBodies[1];
            HitEffect.SetActive(true);
            SoundManager.current.PlaySound(HitSounds[0]);
            HitPoints = 2;
            StartCoroutine(ShowHitEffect());
        }
        else if (HitPoints == 2)
        {
            bodySpriteRenderer.sprite = DamageBodies[2];
            HitEffect.SetActive(true);
            SoundManager.current.PlaySound(HitSounds[0]);
            HitPoints = 1;
            StartCoroutine(ShowHitEffect());
        }
        else
            Explode();
    }

    /// <summary>
    /// Freezes the animator, bobs the body up 0.25 units over five frames and back down over five,
    /// a net change of zero, then resumes animation.
    /// </summary>
    IEnumerator ShowHitEffect()
    {
        anim.speed = 0;
        for (int i = 0; i < 5; i++)
        {
            transform.position += new Vector3(0, .05f, 0);
            yield return null;
        }

        for (int i = 0; i < 5; i++)
        {
            transform.position -= new Vector3(0, .05f, 0);
            yield return null;
        }

        anim.speed = 1;
        yield return null;

    }

    public void MoveAround()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play || isDestroyed || isMoving)
            return;

        // Set here and cleared at the end of _MoveAround, so hits and new moves are ignored for
        // the whole trip.
        isMoving = true;
        StartCoroutine(_MoveAround());
    }

    IEnumerator _MoveAround()
    {
        bool bombPlaced = false;
        Level level = GameManager.current.getLevel();

        Vector2 destination = GetDestination();

        // A negative x from GetDestination means no move; the coroutine then only clears isMoving.
        if (destination.x >= 0)
        {
            // Claims the new cell before releasing the old one; column and row are updated
            // afterwards because the clearing call still needs them as the old cell.
            GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
            GameManager.current.getLevel().SetGhostLocation(null, column, row);
            column = Mathf.FloorToInt(destination.x);
            row = Mathf.FloorToInt(destination.y);

            // Scaling each axis step by that axis's total distance makes both axes arrive
            // together: with moveSpeed 1, a 3-cell x move and a 1-cell y move each take about one
            // second.
            float xMoveSize = Mathf.Abs(transform.position.x - column);
            float yMoveSize = Mathf.Abs(transform.position.y - row);

            // Loops until both coordinates equal the target exactly; the clamps below make that
            // reachable by snapping on the frame a step would overshoot.
            while (transform.position.x != column || transform.position.y != row)
            {
                // Z is forced to 0.5 on every step.
                Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, .5f);

                if (transform.position.x < column)
                {
                    newPosition.x += moveSpeed * Time.deltaTime * xMoveSize;
                    if (newPosition.x > column)
                        newPosition.x = column;
                }
                else if (transform.position.x > column)
                {
                    newPosition.x -= moveSpeed * Time.deltaTime * xMoveSize;
                    if (newPosition.x < column)
                        newPosition.x = column;
                }

                if (transform.position.y < row)
                {
                    newPosition.y += moveSpeed * Time.deltaTime * yMoveSize;
                    if (newPosition.y > row)
                        newPosition.y = row;
                }
                else if (transform.position.y > row)
                {
                    newPosition.y -= moveSpeed * Time.deltaTime * yMoveSize;
                    if (newPosition.y < row)
                        newPosition.y = row;
                }
                transform.position = newPosition;
                yield return null;
            }

            //Place bomb?
            if (BatBomb.activeSelf)
            {
                Jewel jewel = GameManager.current.getLevel().GetJewel(column, row);
                if (jewel)
                {
                    bool allowToPlaceBomb = true;

                    // A drop is refused when any orthogonal neighbour already holds a jewel of the
                    // bomb's colour.
                    if (level.GetJewel(column, row + 1) && level.GetJewel(column, row + 1).tag == BatBomb.tag)
                        allowToPlaceBomb = false;

                    if (level.GetJewel(column, row - 1) && level.GetJewel(column, row - 1).tag == BatBomb.tag)
                        allowToPlaceBomb = false;

                    if (level.GetJewel(column - 1, row) && level.GetJewel(column - 1, row).tag == BatBomb.tag)
                        allowToPlaceBomb = false;

                    if (level.GetJewel(column + 1, row) && level.GetJewel(column + 1, row).tag == BatBomb.tag)
                        allowToPlaceBomb = false;


                    // A jewel under the ghost that is itself the bomb's colour overrides the
                    // neighbour check, but the exclusions below still apply.
                    if (jewel.tag == BatBomb.tag)
                        allowToPlaceBomb = true;

                    if (jewel.tag == "orb" || jewel.IsFruit || jewel.IsDestroyed || jewel.AllowMove == false || jewel.IsBomb)
                        allowToPlaceBomb = false;

                    // Integer Random.Range excludes its upper bound, giving 0 to 3, so an
                    // otherwise allowed drop happens one time in four.
                    if (Random.Range(0, 4) != 1)
                        allowToPlaceBomb = false;

                    if (allowToPlaceBomb)
                    {
                        Jewel newBomb = PoolManager.current.GetPooledBomb();
                        newBomb.tag = newBomb.color = BatBomb.tag;
                        // Marks the grid cell as a bomb so the level map matches the pooled bomb
                        // placed there.
                        level.setLevelMapCodeAtLocation(JEWEL_TYPES.BOMB, column, row);

                        newBomb.BombPref.SetColor(BatBomb.tag);
                        newBomb.MyGameObject.SetActive(true);
                        newBomb.BombPref.CountDown();
                        newBomb.column = column;
                        newBomb.row = row;
                        newBomb.MyTransform.position = new Vector2(jewel.column, jewel.row);
                        newBomb.MyGameObject.SetActive(true);
                        newBomb.IsLanded = true;

                        // The replaced jewel is only deactivated, and hiding the carried bomb
                        // sends the next move down the refill branch.
                        jewel.gameObject.SetActive(false);
                        BatBomb.SetActive(false);

                        // Starts another move at once; bombPlaced keeps isMoving set here, so the
                        // nested coroutine, which clears it, owns the flag.
                        StartCoroutine(_MoveAround());
                        bombPlaced = true;
                    }
                }
            }
            else
            {
                // With no bomb carried, the ghost flies right at 4 units per second with moveSpeed
                // 1 until x reaches 11, takes a random level colour, and flies back.
                float defaultPos = transform.position.x;
                while (transform.position.x < 11f)
                {
                    transform.position += new Vector3(moveSpeed * 2f * Time.deltaTime * 2f, 0f, 0f);
                    yield return null;
                }

                BatBomb.SetActive(true);
                BatBomb.tag = level.GetRandomJewelColor();
                // Tags outside these six keep the previous sprite.
                switch (BatBomb.tag)
                {
                    case "blue":
                        BatBombSpriteRenderer.sprite = BombSprites[0];
                        break;
                    case "red":
                        BatBombSpriteRenderer.sprite = BombSprites[1];
                        break;
                    case "green":
                        BatBombSpriteRenderer.sprite = BombSprites[2];
                        break;
                    case "pink":
                        BatBombSpriteRenderer.sprite = BombSprites[3];
                        break;
                    case "yellow":
                        BatBombSpriteRenderer.sprite = BombSprites[4];
                        break;
                    case "white":
                        BatBombSpriteRenderer.sprite = BombSprites[5];
                        break;
                }

                while (transform.position.x > defaultPos)
                {
                    transform.position -= new Vector3(moveSpeed * 2f * Time.deltaTime * 2f, 0f, 0f);
                    yield return null;
                }
                // Snaps to the start x because the last step usually lands a little past it.
                transform.position = new Vector3(defaultPos, transform.position.y, transform.position.z);
            }
        }

        if (!bombPlaced)
            isMoving = false;
        yield return null;
    }

    /// <summary>
    /// Does nothing when Explosion is unassigned, leaving the guardian in place.
    /// </summary>
    protected void Explode()
    {
        if (Explosion)
        {
            // Both effects are unparented first so they outlive Destroy on this object.
            DestroyEffect2.transform.parent = null;
            DestroyEffect2.SetActive(true);

            Explosion.transform.parent = null;
            Explosion.SetActive(true);
            // Each child of Explosion needs a Rigidbody2D; the upward force is applied at a point
            // one unit below the guardian, so pieces away from that point also spin.
            foreach (Transform g in Explosion.transform)
                g.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0, 100), new Vector2(transform.position.x, transform.position.y - 1));

            SoundManager.current.PlayHitFireSound();
            SoundManager.current.PlayBombExplosionSound();
            // isDestroyed is set before Destroy, which only takes effect at the end of the frame,
            // so further OnHit calls this frame return early.
            isDestroyed = true;
            Destroy(this.gameObject);
        }
    }
}
