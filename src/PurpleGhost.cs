/*
 * Drives a board ghost that acts once per player move after pieces have landed. It either throws a
 * fireball that turns a neighbouring jewel into a fire item, or it slides to a new cell. It takes
 * three bomb or dynamite hits to destroy. Update picks the action and shares the static
 * lastLevelMoveCount with every PurpleGhost, so once one instance acts and records a move, the
 * others see no change until the next move. isMoving and isThrowingFlame gate MoveAround and
 * OnHit; ThrowFlame sets both flags and StopFlame clears both.
 */
using UnityEngine;
using System.Collections;

public class PurpleGhost : Ghost {
    public GameObject[] Fireballs;
    private float rotationSpeed;
    public GameObject SmokeEffect;
    private bool isThrowingFlame;
    protected float NextMove;
    public int HitPoints = 3;

    protected float MoveInterval = 7;
    /// <summary>
    /// Static, so it is shared by all instances; it is compared with LevelMoveStats to detect a
    /// player move made since the last recorded action.
    /// </summary>
    private static int lastLevelMoveCount = 0;
    protected bool isDestroyed;
    protected float LastHitTime;

    public bool IsInferno;
    public bool IsBlaze;

    public Sprite[] InfernoFire, BlazeFire;

    public SpriteRenderer BodySpriteRenderer;
    public SpriteRenderer HeadSpriteRenderer;
    public SpriteRenderer CircleSpriteRenderer;

    public Sprite[] BodySprites, HeadSprites, CircleSprites;
    public GameObject[] Mouths;
    public Animator _anim;

    protected bool isMoving;
    public GameObject GhostHitEffect;
    public AudioClip[] HitSounds;

    public GameObject Explosion;
    public GameObject GhostEffect;

    private bool lastMoved;

    private float moveSpeed = 1;

    private void Awake(){
    }

    /// <summary>
    /// Called before the first frame update.
    /// </summary>
    private void Start()
    {
        NextMove = MoveInterval + Random.Range(0f, 5.5f);

        // Inferno and Blaze each replace the first three fireball sprites, so the chosen array
        // needs at least three entries; when both flags are set, Blaze runs second and its sprites
        // win, while ThrowFlame favours Inferno for the item it adds.
        if (IsInferno)
        {
            for (int i = 0; i < 3; i++)
            {
                Fireballs[i].GetComponent<SpriteRenderer>().sprite = InfernoFire[i];
            }
        }

        if (IsBlaze)
        {
            for (int i = 0; i < 3; i++)
            {
                Fireballs[i].GetComponent<SpriteRenderer>().sprite = BlazeFire[i];
            }
        }
    }

    /// <summary>
    /// After a player move, ghost either throws a flame or moves around.
    /// </summary>
    private void Update()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play)
        {
            return;
        }

        if (!GameManager.current.AllowMove)
        {
            return;
        }

        NextMove -= Time.deltaTime;

        NextMove = 0;

        // Acts only when pieces have landed, no slide or throw is running, and the shared move
        // count differs from the last recorded one.
        if (NextMove <= 0 && GameManager.current.IsLanded && !isMoving && lastLevelMoveCount != GameManager.current.LevelMoveStats)
        {
            // An instance that acted on the previous move passes on this chance without recording
            // the count, so another instance can take the turn; if none does, this one acts on a
            // later frame.
            if (!lastMoved)
            {
                lastLevelMoveCount = GameManager.current.LevelMoveStats;
                lastMoved = true;

                // Integer Random.Range excludes the upper bound, so 0 to 3 are drawn and one
                // action in four is a flame throw.
                if (Random.Range(0, 4) == 1)
                {
                    // Set before the coroutine starts so MoveAround and OnHit already treat the
                    // throw as movement.
                    isMoving = true;
                    StartCoroutine(ThrowFlame());
                }
                else
                {
                    MoveAround();
                }

                NextMove = MoveInterval + Random.Range(0f, 5.5f);
            }
            else
            {
                lastMoved = false;
            }
        }

        // rotationSpeed is degrees per frame; it stays 0 except during a throw, when it grows more
        // negative and spins the fireballs faster.
        Fireballs[0].transform.Rotate(new Vector3(0, 0, rotationSpeed));
        Fireballs[1].transform.Rotate(new Vector3(0, 0, rotationSpeed));
    }

    /// <summary>
    /// This method is called from Update function.
    /// PurpleGhost can make 1 move from its current location and stop. It has 3 HP until player kills it.
    /// </summary>
    public void MoveAround()
    {
        // Refuses to start a second slide or to move a destroyed ghost.
        if (GameManager.current.GameMode != GameManager.GameModes.Play || isDestroyed || isMoving)
        {
            return;
        }

        isMoving = true;
        StartCoroutine(_MoveAround());
    }

    private IEnumerator _MoveAround()
    {
        Vector2 destination = GetDestination();

        // When x is negative the slide is skipped, but the animation speed is still reset and
        // isMoving cleared below.
        if (destination.x >= 0f)
        {
            // The new cell is claimed first, then the old one is cleared while column and row
            // still hold the old position; reassigning them first would clear the cell just
            // claimed.
            GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
            GameManager.current.getLevel().SetGhostLocation(null, this.column, this.row);

            column = Mathf.FloorToInt(destination.x);
            row = Mathf.FloorToInt(destination.y);

            // Each axis step is scaled by its full distance, so both axes arrive together after
            // about 1 / moveSpeed seconds; with moveSpeed 1, a slide from x 3 to 4 advances
            // deltaTime cells per frame and takes about one second.
            float xMoveSize = Mathf.Abs(transform.position.x - column);
            float yMoveSize = Mathf.Abs(transform.position.y - row);

            _anim.speed = 4;

            while (transform.position.x != column || transform.position.y != row)
            {
                Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);

                if (transform.position.x < column)
                {
                    newPosition.x += moveSpeed * Time.deltaTime*xMoveSize;

                    // Clamping to the target prevents overshoot, so the exact inequality in the
                    // loop condition eventually becomes false.
                    if (newPosition.x > column)
                    {
                        newPosition.x = column;
                    }
                }
                else if (transform.position.x > column)
                {
                    newPosition.x -= moveSpeed * Time.deltaTime * xMoveSize;
                    if (newPosition.x < column)
                    {
                        newPosition.x = column;
                    }
                }

                if (transform.position.y < row)
                {
                    newPosition.y += moveSpeed * Time.deltaTime * yMoveSize;
                    if (newPosition.y > row)
                    {
                        newPosition.y = row;
                    }
                }
                else if (transform.position.y > row)
                {
                    newPosition.y -= moveSpeed * Time.deltaTime * yMoveSize;
                    if (newPosition.y < row)
                    {
                        newPosition.y = row;
                    }
                }

                transform.position = newPosition;

                yield return null;
            }
        }

        // Restores normal animation speed after the faster playback used while sliding.
        _anim.speed = 1;

        isMoving = false;

        yield return null;
    }

    /// <summary>
    /// PurpleGhost can be killed by 3 hits of bomb or dynamite. First two hits
    /// damage it but can not kill it. Third hit kills it and creates explosion.
    /// </summary>
    public override void OnHit(int powerup)
    {
        // Hits are ignored during a slide but accepted during a flame throw, which the hit
        // cancels.
        if (isMoving && !isThrowingFlame)
        {
            return;
        }

        if (isDestroyed)
        {
            return;
        }

        if (powerup != 1 && powerup != 2) // must be bomb or dynamite
        {
            return;
        }

        // Drops repeat hits within 0.4 seconds: a hit accepted at Time.time 10.0 blocks further
        // hits until after 10.4.
        if (LastHitTime > (Time.time - 0.4f))
        {
            return;
        }

        LastHitTime = Time.time;

        if (isThrowingFlame)
        {
            // Stopping all coroutines ends ThrowFlame mid-flight; StopFlame then hides and
            // re-parents the fireballs and clears both movement flags.
            this.StopAllCoroutines();
            SmokeEffect.SetActive(true);
            StopFlame();
        }

        _anim.speed = 1;

        // From the default of 3, the first accepted hit shows the second mouth and sprite set, the
        // second hit shows the third set, and the third hit explodes; any other starting HitPoints
        // value explodes on its first accepted hit.
        if (HitPoints == 3)
        {
            GhostHitEffect.SetActive(true);

            SoundManager.current.PlaySound(HitSounds[1]); // play ghost getting hit sound

            Mouths[0].SetActive(false);
            Mouths[1].SetActive(true);
            Mouths[2].SetActive(false);
            BodySpriteRenderer.sprite = BodySprites[1];
            HeadSpriteRenderer.sprite = HeadSprites[1];
            CircleSpriteRenderer.sprite = CircleSprites[1];

            HitPoints = 2;
        }
        else if (HitPoints == 2)
        {
            GhostHitEffect.SetActive(true);
            SoundManager.current.PlaySound(HitSounds[1]); // play ghost getting hit sound

            Mouths[0].SetActive(false);
            Mouths[1].SetActive(false);
            Mouths[2].SetActive(true);
            BodySpriteRenderer.sprite = BodySprites[2];
            HeadSpriteRenderer.sprite = HeadSprites[2];
            CircleSpriteRenderer.sprite = CircleSprites[2];

            HitPoints = 1;
        }
        else
        {
            Explode();
        }
    }

    protected void Explode()
    {
        // Guards against exploding twice.
        if (!isDestroyed)
        {
            SoundManager.current.PlayHitFireSound();
            SoundManager.current.PlayBombExplosionSound();

            isDestroyed = true;

            // Explosion and GhostEffect are detached before Destroy so they keep playing after the
            // ghost and its children are removed.
            Explosion.transform.parent = null;
            Explosion.SetActive(true);
            GhostEffect.transform.parent = null;
            GhostEffect.SetActive(true);

            Destroy(gameObject);
        }
    }

    private void StopFlame()
    {
        Fireballs[0].SetActive(false);
        Fireballs[1].SetActive(false);
        Fireballs[2].SetActive(false);

        // Fireballs[2] is unparented while it flies, so it is put back under Fireballs[3] with its
        // local position and scale reset; Fireballs therefore needs at least four entries.
        Fireballs[2].transform.parent = Fireballs[3].transform;
        Fireballs[2].transform.localPosition = new Vector3(0, 0, 0);
        Fireballs[2].transform.localScale = new Vector3(1, 1, 1);

        rotationSpeed = 0;

        isMoving = false;
        isThrowingFlame = false;
    }

    /// <summary>
    /// Grows two fireballs over 81 frames, from scale 0.1 to 1.72. It then shows the second for 41
    /// more frames while the spin goes from -1 to about -13.2 degrees per frame, and finally
    /// launches the third at the destination jewel.
    /// </summary>
    private IEnumerator ThrowFlame()
    {
        isThrowingFlame = true;

        Fireballs[0].transform.localScale = new Vector3(0.1f, 0.1f, 1);
        Fireballs[1].transform.localScale = new Vector3(0.1f, 0.1f, 1);

        Fireballs[0].gameObject.SetActive(true);

        rotationSpeed = -1f;

        for (int i = 0; i <= 80; i++)
        {
            Fireballs[0].transform.localScale += new Vector3(0.02f, 0.02f, 0);
            Fireballs[1].transform.localScale += new Vector3(0.02f, 0.02f, 0);
            rotationSpeed -= 0.1f;
            yield return null;
        }

        Fireballs[1].gameObject.SetActive(true);
        Fireballs[0].gameObject.SetActive(false);
        for (int i = 0; i <= 40; i++)
        {
            rotationSpeed -= 0.1f;
            yield return null;
        }

        SmokeEffect.SetActive(true);

        Vector2 destination = GetDestination();

        Jewel jewel = PoolManager.current.GetJewelAtLocation(Mathf.FloorToInt(destination.x), Mathf.FloorToInt(destination.y));

        // The jewel is burned only when it exists, is not a bomb, is not power-up 3, is not
        // destroyed or locked, and may move; otherwise the throw ends with just the smoke.
        if (jewel &&
            !jewel.IsBomb &&
            jewel.PowerUp != 3 &&
            !jewel.IsDestroyed &&
            !jewel.IsLocked() &&
            jewel.AllowMove)
        {
            // Turns the offset into a rotation. One cell right gives atan2(1, 0), about -90
            // degrees; minus 270 is about -360, and plus 360 is about 0. One cell up gives 0 - 270
            // + 360 = 90.
            float degree = -Mathf.Atan2(destination.x - column, destination.y - row) * 180 / 3.14f;
            degree -= 270;

            if (degree < 0)
            {
                degree += 360;
            }

            Fireballs[2].SetActive(true);
            Fireballs[2].transform.parent = null;
            Fireballs[2].transform.localRotation = Quaternion.Euler(0, 0, degree);
            Fireballs[2].transform.position = transform.position;
            Fireballs[2].transform.localScale = new Vector3(2, 2, 1);

            for (int i = 0; i < 15; i++)
            {
                // Vector3.Lerp clamps t to 0..1, so over 15 frames the fireball reaches the target
                // at frame 10 (i / 10 = 1) and holds there for the remaining frames.
                Fireballs[2].transform.position = Vector3.Lerp(transform.position, new Vector3(destination.x, destination.y, transform.position.z), i / 10f);
                yield return null;
            }

            Fireballs[2].transform.position = destination;

            // Inferno takes precedence over Blaze; a ghost with neither flag leaves a plain Fire
            // item.
            if (IsInferno)
            {
                GameManager.current.AddItem("Inferno", Mathf.FloorToInt(destination.x), Mathf.FloorToInt(destination.y));
            }
            else if (IsBlaze)
            {
                GameManager.current.AddItem("Blaze", Mathf.FloorToInt(destination.x), Mathf.FloorToInt(destination.y));
            }
            else
            {
                GameManager.current.AddItem("Fire", Mathf.FloorToInt(destination.x), Mathf.FloorToInt(destination.y));
            }

            SoundManager.current.PlayCreateFireSound(0);

            // The jewel is hidden, not destroyed, after the fire item is placed on its cell.
            jewel.gameObject.SetActive(false);
        }

        StopFlame();

        yield return null;
    }
}
