/*
 * A breakable board block with a number of hit lives, per-life sprites, and an optional Child
 * chain or chain lock that takes hits before the block itself. OnHit filters by colour and
 * neighbour rules and forwards to the Child while one exists; otherwise it takes a life or breaks.
 * A broken top-level block frees its level cell, then either hands off to Boulder or arms fire or
 * web spread. The chain object made by AddChain or AddChainLock has Parent set to this block, so
 * its own break skips the grid clear.
 */
using UnityEngine;

public class Crate : MonoBehaviour, Block
{
	public SpriteRenderer spriteRenderer;
	
	Transform myTransform;

	public AudioClip HitSound;
	public AudioClip CrackSound;

	public GameObject[] ExplosionBits;
	public float ExplosionTorque = 200;
    public Vector2 ExplosionForce = new Vector2(5, 150);

	public Sprite[] HitSprites;

	public GameObject Parent;
	public GameObject Child;

	public GameObject BreakEffect;

	public GameObject ChainLockPrefab;
	public GameObject ChainPrefab;

	public bool ColorSensitive;

    public bool AddDust;

	public bool AllowNeighborHit = false;

    public int column = 0;
    public int row = 0;

	public int HitLives = 1;

    Boulder boulder;

    bool IsFire = false;
    bool IsWeb = false;

	void Awake()
	{
		myTransform = transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
        boulder = GetComponent<Boulder>();

        if (GetComponent<Fire>())
        {
            IsFire = true;
        }

        // The web check reads the tag only once, in Awake, so a later tag change does not affect
        // spreading.
        if(tag == "web")
        {
            IsWeb = true;
        }
	}

	public void AddChain()
	{
        GameObject newChain = Instantiate(ChainPrefab, transform.position, Quaternion.identity);
        newChain.transform.parent = transform;
        Child = newChain;

        newChain.tag = tag;

        // The new chain inherits the tag and hit rules, so the checks it runs on forwarded hits
        // match this block's.
        Crate chainScript = newChain.GetComponent<Crate>();
        chainScript.Parent = gameObject;
        chainScript.AllowNeighborHit = AllowNeighborHit;
        chainScript.ColorSensitive = ColorSensitive;

        if (boulder != null)
        {
            newChain.GetComponent<SpriteRenderer>().sprite = boulder.BigChainSprite;
        }
	}

	public void AddChainLock()
	{
        GameObject newChainLock = Instantiate(ChainLockPrefab, transform.position, Quaternion.identity);
        newChainLock.transform.parent = transform;
        Child = newChainLock;

        newChainLock.tag = tag;

        Crate chainScript = newChainLock.GetComponent<Crate>();
        chainScript.Parent = gameObject;
        chainScript.AllowNeighborHit = AllowNeighborHit;
        chainScript.ColorSensitive = ColorSensitive;

        // The chain-lock prefab must already reference its lock as Child. That lock gets the same
        // tag and rules, so a hit passes from block to chain to lock.
        Crate lockScript = chainScript.Child.GetComponent<Crate>();
        lockScript.AllowNeighborHit = AllowNeighborHit;
        lockScript.ColorSensitive = ColorSensitive;
        lockScript.tag = tag;

        if (boulder != null)
        {
            newChainLock.GetComponent<SpriteRenderer>().sprite = boulder.BigChainSprite;
        }
	}

	public virtual void SetLives(int lives)
	{
		HitLives = lives;
		// Lives start at 1. HitSprites[lives - 1] is shown, so HitSprites needs at least that many
		// entries.
		spriteRenderer.sprite = HitSprites[HitLives - 1];
	}

    public void SetLocation(int _column, int _row)
    {
        column = _column;
        row = _row;
    }

	public virtual void OnHit(Jewel jewel, bool neighborHit, int powerup)
	{
        if (ColorSensitive && jewel.tag != tag)
        {
            return;
        }

        if (neighborHit && !AllowNeighborHit)
        {
            return;
        }

        // A destroyed child compares equal to null in Unity, so once the chain or lock breaks,
        // later hits fall through to this block.
        if(Child)
        {
            Child.GetComponent<Crate>().OnHit(jewel, neighborHit, powerup);
        }
        else
        {
            // With HitLives 3, the first hit leaves 2 and shows HitSprites[1], the second leaves 1
            // and shows HitSprites[0], and the third breaks the block.
            if(HitLives > 1)
            {
                HitLives -= 1;
                spriteRenderer.sprite = HitSprites[HitLives - 1];

                if (AddDust)
                {
                    GameObject dustEffect = PoolManager.current.GetPooledDustEffect();
                    if (dustEffect)
                    {
                        dustEffect.transform.position = myTransform.position;
                        dustEffect.SetActive(true);
                    }
                }

                if (HitSound)
                {
                    SoundManager.current.PlaySound(HitSound);
                }
            }
            else
            {
                if (AddDust)
                {
                    GameObject dustEffect = PoolManager.current.GetPooledDustEffect();
                    if (dustEffect)
                    {
                        dustEffect.transform.position = myTransform.position;
                        dustEffect.SetActive(true);
                    }
                }

                if (BreakEffect)
                {
                    // Detached to the scene root so that the effect, if it is a child of this
                    // block, survives the Destroy below.
                    BreakEffect.transform.parent = null;
                    BreakEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    BreakEffect.SetActive(true);
                }

                if (Parent == null)
                {
                    GameManager.current.getLevel().SetBlockLocation(null, column, row); //hack
                    GameManager.current.getLevel().setLevelMapCodeAtLocation(1, column, row); //hack
                }

                if (CrackSound)
                {
                    SoundManager.current.PlaySound(CrackSound);
                }

                // A boulder clears its own four cells and destroys itself, so the fire and web
                // countdowns are skipped for it.
                if(boulder != null)
                {
                    boulder.BoulderDestroy(column, row);
                }
                else
                {
                    if (IsFire)
                    {
                        GameManager.current.FireSpreadMovesCountDown = 1;
                    }

                    if (IsWeb)
                    {
                        GameManager.current.SpiderSpreadMovesCountDown = 1;
                    }

                    Destroy(gameObject);
                }
            }
        }
	}
}
