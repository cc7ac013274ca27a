/*
 * Drives a spider that, after each player move and once pieces have landed, walks one cell to a
 * neighbouring jewel and leaves a web item on the cell it left. It needs two bomb or dynamite hits
 * to destroy. Update decides when to move, _MoveAround waits for a playable board and animates the
 * step, and GetDestination picks the cell at random, weighting cells and avoiding a step straight
 * back. lastLevelMoveCount and NextMove are static and shared by all spiders. A hit sets
 * SpiderSpreadMovesCountDown to 1, and Update stays idle while that value is above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spider : Ghost {
    protected static float NextMove = 0;
    protected float MoveInterval = 15f;
    private Vector2 lastPosition = new Vector2(-1, -1);
    /// <summary>
    /// Shared by all spiders, so once one records the current move count, the others see no new
    /// move until the player moves again.
    /// </summary>
    private static int lastLevelMoveCount;
    private bool lastMoved;

    private int HitPoints = 2;

    private float moveSpeed = 2;
    public GameObject Explosion;
    public GameObject HitEffect;
    public Sprite DamagedBody;
    public GameObject[] Damages;

    private bool isMoving;
    private bool isDestroyed;

    private Animator anim;
    public SpriteRenderer bodySpriteRenderer;

    protected float LastHitTime;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Called before the first frame update.
    /// </summary>
    private void Start()
    {
        // Recording the current count at spawn keeps a new spider from acting on a move made
        // before it appeared.
        lastLevelMoveCount = GameManager.current.LevelMoveStats;

        NextMove = Random.Range(6f, 10f);
    }

    /// <summary>
    /// Puts the spider straight into its damaged state without hit effects or sound, so the next
    /// accepted hit explodes it.
    /// </summary>
    public void MakeOneHitPoint()
    {
        HitPoints = 1;
        for (int i = 0; i < Damages.Length; i++)
        {
            Damages[i].SetActive(true);
        }
        bodySpriteRenderer.sprite = DamagedBody;
    }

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

        // A hit sets this countdown, so spiders stay still while it is above zero.
        if (GameManager.current.SpiderSpreadMovesCountDown > 0)
        {
            return;
        }

        NextMove -= Time.deltaTime;

        NextMove = 0;

        if (NextMove <= 0 && GameManager.current.IsLanded && lastLevelMoveCount != GameManager.current.LevelMoveStats)
        {
            // A spider that moved last time passes on this chance without recording the count,
            // letting another spider take the turn; if none does, it moves on a later frame.
            if (!lastMoved)
            {
                lastLevelMoveCount = GameManager.current.LevelMoveStats;
                MoveAround();
                NextMove = MoveInterval + Random.Range(0f, 5.5f);
                lastMoved = true;
            }
            else
            {
                lastMoved = false;
            }
        }
    }

    /// <summary>
    /// This method is called from Update function.
    /// Spider can make 1 move from its current location and stop. It has 2 HP until player kills it.
    /// </summary>
    public void MoveAround()
    {
        if (GameManager.current.GameMode != GameManager.GameModes.Play || isDestroyed || isMoving)
        {
            return;
        }

        isMoving = true;
        StartCoroutine(_MoveAround());
    }

    /// <summary>
    /// Returns (-1, -1) when no neighbour qualifies, and _MoveAround then skips the step.
    /// </summary>
    private Vector2 GetDestination()
    {
        Vector2 destination = new Vector2(-1, -1);

        List<Jewel> availeableJewels = new List<Jewel>();

        Level level = GameManager.current.getLevel();

        // Each of the four orthogonal neighbours needs a jewel and no rope in between. The rope is
        // looked up at the lower-indexed cell of the pair, so right and up use (column, row) while
        // left and down use the neighbour's cell. The last argument is false for the column pair
        // and true for the row pair.
        if (level.GetJewel(column + 1, row) != null &&
            !GameManager.current.IsRopeExists(column, row, false))
        {
            availeableJewels.Add(level.GetJewel(column + 1, row));
        }

        if (level.GetJewel(column - 1, row) != null &&
            !GameManager.current.IsRopeExists(column - 1, row, false))
        {
            availeableJewels.Add(level.GetJewel(column - 1, row));
        }

        if (level.GetJewel(column, row + 1) != null &&
            !GameManager.current.IsRopeExists(column, row, true))
        {
            availeableJewels.Add(level.GetJewel(column, row + 1));
        }

        if (level.GetJewel(column, row - 1) != null &&
            !GameManager.current.IsRopeExists(column, row - 1, true))
        {
            availeableJewels.Add(level.GetJewel(column, row - 1));
        }

        List<Jewel> bestJewels = new List<Jewel>();

        for (int i = 0; i < availeableJewels.Count; i++)
        {
            if (!availeableJewels[i].IsDestroyed)
            {
                // A locked jewel is allowed only on a cell whose map item is 15.
                if (!availeableJewels[i].IsLocked() || level.getLevelMapItemAtLocation(availeableJewels[i].column, availeableJewels[i].row) == 15)
                {
                    // Excludes the cell the spider just left, so it does not step straight back.
                    if (availeableJewels[i].column != Mathf.FloorToInt(lastPosition.x) ||
                        availeableJewels[i].row != Mathf.FloorToInt(lastPosition.y))
                    {
                        if (level.GetGhostAtLocation(availeableJewels[i].column, availeableJewels[i].row) == null &&
                            level.GetTeleporterAtLocation(availeableJewels[i].column, availeableJewels[i].row) == null)
                        {
                            // Cells with map item 15 are added once and other cells twice, so the
                            // random pick favours other cells; with one of each, the odds are 1 in
                            // 3 against 2 in 3.
                            if (level.getLevelMapItemAtLocation(availeableJewels[i].column, availeableJewels[i].row) == 15)
                            {
                                bestJewels.Add(availeableJewels[i]);
                            }
                            else
                            {
                                for (int j = 0; j < 2; j++)
                                {
                                    bestJewels.Add(availeableJewels[i]);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Fallback when every candidate was filtered out: it drops the last-position and
        // teleporter checks, so a boxed-in spider can step back where it came from.
        if (bestJewels.Count == 0)
        {
            for (int i = 0; i < availeableJewels.Count; i++)
            {
                if (!availeableJewels[i].IsDestroyed) {
                    if (!availeableJewels[i].IsLocked() || level.getLevelMapItemAtLocation(availeableJewels[i].column, availeableJewels[i].row) == 15)
                    {
                        if (level.GetGhostAtLocation(availeableJewels[i].column, availeableJewels[i].row) == null)
                        {
                            bestJewels.Add(availeableJewels[i]);
                        }
                    }
                }
            }
        }

        if (bestJewels.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so every draw is a valid index, and
            // duplicate entries weight the choice.
            Jewel bestJewel = bestJewels[Random.Range(0, bestJewels.Count)];

            destination = new Vector2(bestJewel.column, bestJewel.row);
        }

        return destination;
    }

    private IEnumerator _MoveAround()
    {
        // Waits frame by frame until pieces have landed, then until moves are allowed, then until
        // the game is in play.
        while (!GameManager.current.IsLanded)
        {
            yield return null;
        }

        while (!GameManager.current.AllowMove)
        {
            yield return null;
        }

        while (GameManager.current.GameMode != GameManager.GameModes.Play)
        {
            yield return null;
        }

        anim.SetTrigger("Walk");

        // A length of 1 makes a single step per call.
        int moveLength = 1;

        for (int i = 0; i < moveLength; i++)
        {
            Vector2 destination = GetDestination();

            if (destination.x >= 0)
            {
                // Recorded before moving so the next GetDestination call avoids stepping back.
                lastPosition = new Vector2(column, row);

                // Faces the spider along the step: left -90, right 90, down 0 and up 180 degrees;
                // destinations are orthogonal neighbours, so only one of these applies.
                if (destination.x < column)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
                }

                if (destination.x > column)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
                }

                if (destination.y < row)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }

                if (destination.y > row)
                {
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                }

                // The new cell is claimed and the old one cleared before column and row change,
                // since the clear uses them as the old position.
                GameManager.current.getLevel().SetGhostLocation(this, (int)destination.x, (int)destination.y);
                GameManager.current.getLevel().SetGhostLocation(null, this.column, this.row);
                // A web is left on the cell being vacated unless that cell is locked or holds a
                // teleporter.
                if (!GameManager.current.getLevel().IsCellLocked(column, row) && GameManager.current.getLevel().GetTeleporterAtLocation(column, row) == null)
                {
                    GameManager.current.AddItem("Web", this.column, this.row);
                    SoundManager.current.PlaySound(SoundManager.current.WebCreateSound);
                }

                column = Mathf.FloorToInt(destination.x);
                row = Mathf.FloorToInt(destination.y);

                // Scaling each axis step by its distance makes the slide take about 1 / moveSpeed
                // seconds, half a second with moveSpeed 2, and the clamps below stop it exactly on
                // the target.
                float xMoveSize = Mathf.Abs(transform.position.x - column);
                float yMoveSize = Mathf.Abs(transform.position.y - row);
                
                while (transform.position.x != column || transform.position.y != row)
                {
                    Vector3 newPosition = new Vector3(transform.position.x, transform.position.y, 0.5f);

                    if (transform.position.x < column)
                    {
                        newPosition.x += moveSpeed * Time.deltaTime * xMoveSize;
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
        }

        yield return null;

        // isMoving is cleared one frame after arrival, and the Idle trigger then returns the
        // animation to rest.
        isMoving = false;

        anim.SetTrigger("Idle");

        yield return null;
    }

    /// <summary>
    /// Spider can be killed by 2 hits of bomb or dynamite. First hit damages it
    /// but can not kill it. Second hit kills it and creates explosion.
    /// </summary>
    public override void OnHit(int powerup)
    {
        // The timestamp is updated before the destroyed and power-up checks, so even a rejected
        // hit restarts the 0.4 second window.
        if (LastHitTime > (Time.time - 0.4f))
        {
            return;
        }

        LastHitTime = Time.time;

        if (isDestroyed)
        {
            return;
        }

        if (powerup != 1 && powerup != 2) // must be bomb or dynamite
        {
            return;
        }

        // Any accepted hit pauses every spider through this shared countdown.
        GameManager.current.SpiderSpreadMovesCountDown = 1;

        // At 2 or more hit points, an accepted hit drops the spider to 1 and shows damage; at 1,
        // the next hit stops the walk coroutine and explodes it.
        if (HitPoints >= 2)
        {
            HitPoints = 1;
            for (int i = 0; i < Damages.Length; i++)
            {
                Damages[i].SetActive(true);
            }

            bodySpriteRenderer.sprite = DamagedBody;

            if (HitEffect)
            {
                HitEffect.SetActive(true);
            }

            SoundManager.current.PlayHitFireSound();
        }
        else
        {
            // Stopping coroutines first ends any walk in progress before the object is destroyed.
            this.StopAllCoroutines();
            Explode();
        }
    }

    protected void Explode()
    {
        // Nothing happens unless Explosion is assigned, so isDestroyed is set and the object
        // removed only in that case.
        if (Explosion)
        {
            // Effects are detached before Destroy so they outlive the spider and its children.
            Explosion.transform.parent = null;
            Explosion.SetActive(true);

            if (HitEffect)
            {
                HitEffect.transform.parent = null;
                HitEffect.SetActive(true);
            }

            SoundManager.current.PlayHitFireSound();
            SoundManager.current.PlayBombExplosionSound();

            isDestroyed = true;

            Destroy(gameObject);
        }
    }
}
