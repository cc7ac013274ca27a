/*
 * A bomb on a jewel. Once CountDown is called, it shows a counter and counts down player moves,
 * and it fails the mission if the counter reaches zero while its jewel still stands and the game
 * is in Play mode. OnEnable picks the starting delay and takes a snapshot of the level move count.
 * The Explode coroutine then compares LevelMoveStats against that snapshot to detect moves. The
 * Jewel component's IsDestroyed flag silences the warning loop and prevents the explosion.
 */
using UnityEngine;
using System.Collections;

public class Bomb : MonoBehaviour {

    public SpriteRenderer spriteRenderer;
    public Sprite[] BombSprites;
    public GameObject[] FuesParts;

    public GameObject Sparkle;

    public GameObject ExplosionEffectPrefab;

    int explosionDelay;

    Jewel jewelRef;

    public GameObject Counter;
    public Sprite[] Digits;
    public SpriteRenderer SingleDigit;
    public SpriteRenderer[] DoubleDigits;

    int lastLevelMoveCount;

    void Awake()
    {
        jewelRef = GetComponent<Jewel>();
    }

    void OnEnable()
    {
        // With a BombPhase of 0 this gives 1 to 5, so Explode starts its counter at 7 to 11.
        explosionDelay = GameManager.current.getLevel().BombPhase + Random.Range(1, 6); //1-5
        lastLevelMoveCount = GameManager.current.LevelMoveStats;
    }

    public void CountDown()
    {
        for (int i = 0; i < FuesParts.Length; ++i)
        {
            FuesParts[i].SetActive(true);
        }

        Sparkle.SetActive(true);

        Counter.SetActive(true);

        StartCoroutine(Explode());
    }

    public void OnHit()
    {
        GameObject shatter = PoolManager.current.GetPooledJewelShatter(transform.tag);
        if (shatter)
        {
            shatter.transform.position = transform.position;
            shatter.SetActive(true);
        }

        for (int i = 0; i < FuesParts.Length; ++i)
        {
            FuesParts[i].SetActive(false);
        }

        SoundManager.current.PlayHitFireSound();
    }

    /// <summary>
    /// Maps the six colour names to BombSprites 0 to 5. Any other string leaves the sprite
    /// unchanged.
    /// </summary>
    public void SetColor(string color)
    {
        switch (color)
        {
            case "blue":
                spriteRenderer.sprite = BombSprites[0];
                break;
            case "red":
                spriteRenderer.sprite = BombSprites[1];
                break;
            case "green":
                spriteRenderer.sprite = BombSprites[2];
                break;
            case "pink":
                spriteRenderer.sprite = BombSprites[3];
                break;
            case "yellow":
                spriteRenderer.sprite = BombSprites[4];
                break;
            case "white":
                spriteRenderer.sprite = BombSprites[5];
                break;
        }
    }

    /// <summary>
    /// Clamps the number to 0..99 and shows either one digit sprite or two. Digits must hold the
    /// sprites for 0 to 9 in order. For 14, the left sprite is Digits[1] and the right is
    /// Digits[4].
    /// </summary>
    void SetDigit(int number)
    {
        if(number < 0)
        {
            number = 0;
        }
        if(number > 99)
        {
            number = 99;
        }

        if (number < 10)
        {
            DoubleDigits[0].gameObject.SetActive(false);
            DoubleDigits[1].gameObject.SetActive(false);

            SingleDigit.gameObject.SetActive(true);
            SingleDigit.sprite = Digits[number];
        }
        else
        {
            DoubleDigits[0].gameObject.SetActive(true);
            DoubleDigits[1].gameObject.SetActive(true);

            SingleDigit.gameObject.SetActive(false);
            DoubleDigits[0].sprite = Digits[Mathf.FloorToInt(number / 10)];
            DoubleDigits[1].sprite = Digits[Mathf.FloorToInt(number % 10)];
        }
    }

    IEnumerator Explode()
    {
        int movesLeft = explosionDelay + 6;
        while (movesLeft > 0)
        {
            SetDigit(movesLeft);

            while (GameManager.current.GameMode != GameManager.GameModes.Play)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // The code checks for equality and then takes a fresh snapshot, so several moves
            // between checks count as one step of the counter.
            while (lastLevelMoveCount == GameManager.current.LevelMoveStats)
            {
                yield return new WaitForSeconds(0.1f);
            }

            lastLevelMoveCount = GameManager.current.LevelMoveStats;

            // After each move the counter holds for up to 5 seconds, ending early if the jewel is
            // destroyed. Once fewer than 3 moves remain, the warning sound is requested every 0.1
            // seconds.
            float timeStart = Time.time;
            while(Time.time - timeStart < 5 && !jewelRef.IsDestroyed)
            {
                if(movesLeft < 3 && GameManager.current.GameMode == GameManager.GameModes.Play && !jewelRef.IsDestroyed)
                {
                    SoundManager.current.PlayBombWarningSound(true);
                }
                yield return new WaitForSeconds(0.1f);
            }

            // The decrement also waits until the game allows a move again.
            while (!GameManager.current.AllowMove)
            {
                yield return new WaitForSeconds(0.1f);
            }

            --movesLeft;
        }

        // If the jewel is destroyed, or the mode is not Play, when the counter reaches zero, there
        // is no explosion and the coroutine just ends.
        if (!jewelRef.IsDestroyed && GameManager.current.GameMode == GameManager.GameModes.Play)
        {
            //disable counter
            SoundManager.current.PlayBombWarningSound(false);
            for (int i = 0; i < FuesParts.Length; ++i)
            {
                FuesParts[i].SetActive(false);
            }
            Counter.SetActive(false);
            Sparkle.SetActive(false);

            SoundManager.current.PlayBombExplosionSound();

            // The jewel is marked destroyed and the mode set to MissionFailed before the 1.5
            // second pause, so play stops while the effect runs and before OnMissionFailed is
            // called.
            jewelRef.IsDestroyed = true;

            GameManager.current.GameMode = GameManager.GameModes.MissionFailed;

            GameObject ExplosionEffect;
            ExplosionEffect = Instantiate(ExplosionEffectPrefab, transform.position, Quaternion.identity);
            // The effect root and each direct child need a ParticleSystem with a Renderer, and all
            // of them are moved to the GameHeader sorting layer.
            ExplosionEffect.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            foreach(Transform particle in ExplosionEffect.transform)
            {
                particle.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "GameHeader";
            }
            ExplosionEffect.SetActive(true);

            GetComponent<Renderer>().enabled = false;

            yield return new WaitForSeconds(1.5f);

            GameManager.current.OnMissionFailed(true, "bomb");
            gameObject.SetActive(false);
        }

        yield return null;
    }

}
