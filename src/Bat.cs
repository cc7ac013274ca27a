/*
 * Runs a bat enemy that sits on a level grid cell, hops to a random free cell on a timer and
 * carries a colored bomb. Update counts NextMove down and calls MoveAround, whose coroutine glides
 * the bat to the cell picked by Ghost.GetDestination. When the bat arrives holding a bomb, it may
 * swap the jewel beneath it for a pooled bomb of that color and then start a second move, which
 * ends with a flight off to the right to fetch a new bomb color. OnHit takes three accepted hits
 * (head damage, wing damage, then Explode). The isMoving flag is shared by these paths and blocks
 * both new moves and hits while it is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bat : Ghost
{
    /// <summary>
    /// Base number of seconds between moves; Start and Update add a random extra to it each time
    /// they rearm NextMove.
    /// </summary>
    protected float MoveInterval = 14f;

    public GameObject Explosion;
    public GameObject HitEffect;
    public GameObject DestroyEffect;
    public GameObject DestroyEffect2;
    public SpriteRenderer HeadSpriteRenderer;
    public Sprite DamagedHead;
    public SpriteRenderer[] LeftWingSpriteRenderers;
    public SpriteRenderer[] RightWingSpriteRenderers;
    public Sprite[] DamagedWings;
    protected bool isDestroyed;
    /// <summary>
    /// Time.time of the last accepted hit, used by OnHit to ignore hits that arrive within 0.4
    /// seconds of each other.
    /// </summary>
    protected float LastHitTime;
    protected bool isMoving;
    /// <summary>
    /// Remaining damage stages: 3 is intact, 2 has a damaged head, 1 has damaged wings, and the
    /// next accepted hit explodes the bat.
    /// </summary>
    public int HitPoints = 3;
    protected float NextMove;
    public AudioClip[] HitSounds;

    /// <summary>
    /// Glide rate factor: at 1, every grid move takes about one second whatever its length, and the
    /// off-screen trip runs at 4 units per second.
    /// </summary>
    private float moveSpeed = 1f;

    /// <summary>
    /// Whether this object is active tells _MoveAround that the bat is carrying a bomb, and its tag
    /// holds the bomb's jewel color.
    /// </summary>
    public GameObject BatBomb;
    public SpriteRenderer BatBombSpriteRenderer;
    public Sprite[] BombSprites;

    Animator anim;
    /// <summary>
    /// Puts the hit effect and its children on the GameHeader sorting layer and the destroy effects
    /// on the Shop layer, with the children of DestroyEffect2 on GameHeader. Each of these children
    /// must have a ParticleSystem.
    /// </summary>
    void Awake()
    {
        anim = GetComponent<Animator>();
        //Hit Effect
        HitEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
        foreach (Transform child in HitEffect.transform)
        {
            child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
        }
        //Destroy Effect
        DestroyEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";
        DestroyEffect2.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Shop";
        foreach (Transform child in DestroyEffect2.transform)
        {
            child.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
        }
    }

    // Use this for initialization
    void Start()
    {
        // The first move waits 14 plus 2 to 4.5 seconds, so it comes 16 to 18.5 seconds after
        // start; later moves are rearmed in Update.
        NextMove = MoveInterval + Random.Range(2f, 4.5f);
    }

    // Update is called once per frame
    void Update()
    {
        // The timer only runs during play while moves are allowed, so pauses do not shorten the
        // wait.
        if (GameManager.current.GameMode != GameManager.GameModes.Play) { return; }
        if (!GameManager.current.AllowMove) { return; }
        NextMove -= Time.deltaTime;
        // Once the timer reaches zero it stays expired until the board is landed, so the move
        // fires on the first landed frame. The rearm gives 14 to 19.5 seconds.
        if (NextMove <= 0f && GameManager.current.IsLanded)
        {
            MoveAround();
            NextMove = MoveInterval + Random.Range(0f, 5.5f);
        }
    }

    /// <summary>
    /// Hits are ignored while the bat moves, after it is destroyed, for powerup values other than 1
    /// or 2, and during the cooldown.
    /// </summary>
    public override void OnHit(int powerup)
    {
        if (isMoving) { return; }
        if (isDestroyed) { return; }
        if (powerup != 1 && powerup != 2) { return; }
        // Example: an accepted hit at 10.0 s followed by one at 10.3 s is dropped, because 10.0 >
        // 10.3 - 0.4 = 9.9.
        if (LastHitTime > Time.time - 0.4f) { return; }
        LastHitTime = Time.time;

        if (HitPoints == 3)
        {
            HeadSpriteRenderer.sprite = DamagedHead;
            HitEffect.SetActive(true);
            SoundManager.current.PlaySound(HitSounds[0]);
            HitPoints = 2;
            StartCoroutine(ShowHitEffect());
        }
        else if (HitPoints == 2)
        {
            // RightWingSpriteRenderers and DamagedWings must be at least as long as
            // LeftWingSpriteRenderers, because both are indexed by its length; each wing slot gets
            // the same damaged sprite on both sides.
            for (int i = 0; i < LeftWingSpriteRenderers.Length; i++)
            {
                LeftWingSpriteRenderers[i].sprite = DamagedWings[i];
                RightWingSpriteRenderers[i].sprite = DamagedWings[i];
            }

            HitEffect.SetActive(true);
            SoundManager.current.PlaySound(HitSounds[0]);
            HitPoints = 1;
            StartCoroutine(ShowHitEffect());
        }
        else
        {
            Explode();
        }
    }

    /// <summary>
    /// Freezes the animation and bobs the bat up 0.25 units over five frames and back down over
    /// five, so its net position is unchanged.
    /// </summary>
    IEnumerator ShowHitEffect()
    {
        anim.speed = 0;
        for (int i = 0; i < 5; i ++)
        {
            transform.position += new Vector3(0, 0.05f, 0);
            yield return null;
        }
        for (int i = 0; i < 5; i++)
        {
            transform.position -= new Vector3(0, 0.05f, 0);
            yield return null;
        }
        anim.speed = 1;
        yield return null;
    }

    /// <summary>
    /// The isMoving guard keeps only one move coroutine running at a time; the coroutine clears the
    /// flag when it finishes.
    /// </summary>
    public void MoveAround()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play) { return; }
        if (isDestroyed || isMoving) { return; }
        isMoving = true;
        StartCoroutine(_MoveAround());
    }

    /// <summary>
    /// Runs one move. The bat glides to a random cell, then either tries to drop its bomb or, if it
    /// holds none, flies off screen to the right and back with a new bomb color.
    /// </summary>
    IEnumerator _MoveAround()
    {
        bool bombPlaced = false;

        Level level = GameManager.current.getLevel();
        Vector2 destination = GetDestination();
        // GetDestination returns (-1, -1) when no cell qualifies; in that case the bat stays put
        // and only isMoving is reset.
        if (destination.x >= 0)
        {
            // For this sprite a positive x scale faces left, so moving left needs a positive scale
            // and moving right a negative one.
            if (destination.x < column && transform.localScale.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }
            if (destination.x > column && transform.localScale.x > 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

            // The bat is registered at the new cell before the old one is cleared, using column
            // and row while they still hold the old cell, so both calls must come before they are
            // updated.
            GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
            GameManager.current.getLevel().SetGhostLocation(null, column, row);
            column = Mathf.FloorToInt(destination.x);
            row = Mathf.FloorToInt(destination.y);

            // Each axis step is scaled by its starting distance, so both axes arrive together
            // after about 1/moveSpeed seconds. Example: 3 columns and 1 row away, x moves 3 units
            // per second and y moves 1 unit per second, and both take about a second.
            float xMoveSize = Mathf.Abs(transform.position.x - column);
            float yMoveSize = Mathf.Abs(transform.position.y - row);
            // The loop ends on exact equality; the clamps below set each coordinate to the target
            // instead of overshooting it, which guarantees it ends. The z value is forced to 0.5
            // on every step.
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

            // A carried bomb can only replace a jewel directly below the bat's new cell; with no
            // jewel there, the bomb stays carried.
            if(BatBomb.activeSelf)
            {
                Jewel jewelBelow = GameManager.current.getLevel().GetJewel(column, row - 1);
                if (jewelBelow)
                {
                    bool placeBomb = true;

                    // The target cell is (column, row - 1). Placement is refused if a jewel of the
                    // bomb's color sits directly above it, below it, or to its left or right.
                    if (level.GetJewel(column, row) && level.GetJewel(column, row).tag == BatBomb.tag) { placeBomb = false; }
                    if (level.GetJewel(column, row - 2) && level.GetJewel(column, row - 2).tag == BatBomb.tag) { placeBomb = false; }
                    if (level.GetJewel(column - 1, row - 1) && level.GetJewel(column - 1, row - 1).tag == BatBomb.tag) { placeBomb = false; }
                    if (level.GetJewel(column + 1, row - 1) && level.GetJewel(column + 1, row - 1).tag == BatBomb.tag) { placeBomb = false; }
                    // If the jewel being replaced already has the bomb's color, the neighbor
                    // checks above are overridden.
                    if(jewelBelow.tag == BatBomb.tag) { placeBomb = true; }
                    // Orbs, locked, fruit, destroyed, immovable jewels and existing bombs are
                    // never replaced, whatever the color checks said.
                    if (jewelBelow.tag == "orb" || jewelBelow.IsLocked() || jewelBelow.IsFruit || jewelBelow.IsDestroyed || !jewelBelow.AllowMove || jewelBelow.IsBomb)
                    {
                        placeBomb = false;
                    }

                    if (placeBomb)
                    {
                        // The pooled bomb takes the target cell, is colored and counted down, and
                        // is shown at the replaced jewel's position, which is then hidden.
                        Jewel bomb = PoolManager.current.GetPooledBomb();
                        bomb.tag = bomb.color = BatBomb.tag;
                        level.setLevelMapCodeAtLocation(1, column, row - 1);
                        bomb.BombPref.SetColor(BatBomb.tag);
                        bomb.MyGameObject.SetActive(true);
                        bomb.BombPref.CountDown();
                        bomb.column = column;
                        bomb.row = row - 1;
                        bomb.MyTransform.position = new Vector2(jewelBelow.column, jewelBelow.row);
                        bomb.MyGameObject.SetActive(true);
                        bomb.IsLanded = true;
                        jewelBelow.gameObject.SetActive(false);

                        BatBomb.SetActive(false);

                        // Starts a follow-up move while isMoving stays true; in that run BatBomb
                        // is inactive, so the bat ends by flying off to fetch a new color, and
                        // that run clears isMoving.
                        StartCoroutine(_MoveAround());
                        bombPlaced = true;
                    }
                }
            }
            else
            {
                // With no bomb held, the bat remembers its x, faces right and flies off to the
                // right.
                float defaultPos = transform.position.x;

                if (transform.localScale.x > 0)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }

                // It leaves at moveSpeed × 2 × 2, which is 4 units per second, until x reaches 11;
                // the y value is not changed on this trip.
                while (transform.position.x < 11f)
                {
                    transform.position += new Vector3(moveSpeed * 2 * Time.deltaTime * 2, 0, 0);
                    yield return null;
                }

                BatBomb.SetActive(true);
                // A random jewel color becomes the new bomb's tag; colors not listed in the switch
                // leave the current sprite in place. BombSprites needs at least six entries.
                BatBomb.tag = level.GetRandomJewelColor();

                switch (BatBomb.tag)
                {
                    case "blue": BatBombSpriteRenderer.sprite = BombSprites[0]; break;                    
                    case "red": BatBombSpriteRenderer.sprite = BombSprites[1]; break;                    
                    case "green": BatBombSpriteRenderer.sprite = BombSprites[2]; break;                    
                    case "pink": BatBombSpriteRenderer.sprite = BombSprites[3]; break;                    
                    case "yellow": BatBombSpriteRenderer.sprite = BombSprites[4]; break;                    
                    case "white": BatBombSpriteRenderer.sprite = BombSprites[5]; break;
                }

                if (transform.localScale.x < 0)
                {
                    transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                }

                // The bat returns left at the same rate and then snaps exactly to its saved x,
                // since the last frame may overshoot.
                while (transform.position.x > defaultPos)
                {
                    transform.position -= new Vector3(moveSpeed * 2 * Time.deltaTime * 2, 0, 0);
                    yield return null;
                }
                transform.position = new Vector3(defaultPos, transform.position.y, transform.position.z);
            }
        }
        // When a bomb was placed, the chained move owns isMoving and clears it, so it is left set
        // here.
        if (!bombPlaced)
        {
            isMoving = false;
        }
        yield return null;
    }

    /// <summary>
    /// Nothing happens when no Explosion object is assigned, so the bat then survives at its last
    /// damage stage.
    /// </summary>
    protected void Explode()
    {
        if (Explosion)
        {
            // The effects are detached from the bat so they keep playing after Destroy removes the
            // bat's object.
            DestroyEffect.transform.parent = null;
            DestroyEffect.SetActive(true);
            DestroyEffect2.transform.parent = null;
            DestroyEffect2.SetActive(true);
            Explosion.transform.parent = null;
            Explosion.SetActive(true);

            foreach (Transform child in Explosion.transform)
            {
                // Each explosion piece must have a Rigidbody2D; it gets an upward push applied one
                // unit below the bat's center.
                child.GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(0f, 100f), new Vector2(transform.position.x, transform.position.y - 1f));
            }

            SoundManager.current.PlayHitFireSound();
            SoundManager.current.PlayBombExplosionSound();

            isDestroyed = true;
            Destroy(gameObject);
        }
    }
}
