/*
 * Pre-creates and recycles the board's GameObjects so that play can show and hide objects instead
 * of creating them: colored jewels, dirt, fruit, acorns, bombs, time bonuses, visual effects and
 * boosters. Awake publishes the instance as the static current and fills the jewel, bonus, effect
 * and booster pools, while the dirt, fruit, acorn and bomb lists start empty and grow on demand.
 * Each Get method scans its pool for an inactive object and returns it still inactive. Growable
 * pools instantiate and append a new object when none is free, and fixed pools return null
 * instead. The same pools act as the board's spatial index: cell, position and color lookups and
 * the landed checks scan the active members directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {
    /// <summary>
    /// Static handle other scripts use to reach the pools; it is assigned in Awake, so it is unset
    /// before this component has awoken.
    /// </summary>
    public static PoolManager current;
    public GameObject GameBoard;
    /// <summary>
    /// Colored jewel prefabs; GetPooledJewel picks one by a color's position in Colors, so entry i
    /// serves Colors[i].
    /// </summary>
    public GameObject[] JewelPrefabs;
    public GameObject DirtPrefab;
    public GameObject FruitPrefab;
    public GameObject AcornPrefab;
    public GameObject BombPrefab;
    /// <summary>
    /// Color names in prefab order. GetRandomColor and GetRandomJewel draw only from the first six,
    /// so the last entry is reached only when requested by name.
    /// </summary>
    string[] Colors = {"blue", "red", "green", "pink", "yellow", "white", "orb"};
    /// <summary>
    /// Special pieces live in growable lists that start empty and are filled only through their
    /// GetPooled methods.
    /// </summary>
    List<Jewel> dirts = new List<Jewel>();
    List<Jewel> fruits = new List<Jewel>();
    List<Jewel> acorns = new List<Jewel>();
    List<Jewel> bombs = new List<Jewel>();
    /// <summary>
    /// Fixed-size jewel store; only entries below jewelIndex are filled, and every scan stops at
    /// jewelIndex.
    /// </summary>
    Jewel[] jewels = new Jewel[500];
    /// <summary>
    /// Number of filled slots in jewels, which is also the slot the next new jewel is written to.
    /// </summary>
    private int jewelIndex;

    public GameObject TimeBonusPrefab;
    List <GameObject> timeBonuses = new List<GameObject>();

    public GameObject SilverEffect;

    public GameObject GoldGlowPrefab;

    public GameObject GoldExplosionPrefab;
    List<GameObject> silverEffects = new List<GameObject>();
    List<GameObject> goldGlowEffects = new List<GameObject>();
    List<GameObject> goldExplosionEffects = new List<GameObject>();
    public GameObject[] SilverExplosionsPrefabs;
    /// <summary>
    /// Silver explosions per color index (first dimension), up to 300 copies each (second); each
    /// row fills contiguously from 0, so the first null slot marks the end of that color's pool.
    /// </summary>
    GameObject[,] silverExplosions = new GameObject[6,300];

    public GameObject TouchEffectPrefab;
    List<GameObject> touchEffects = new List<GameObject>();

    public GameObject JewelScorePrefab;
    List<JewelScore> jewelScores = new List<JewelScore>();

    public GameObject StarSpawnEffectPrefab;
    List<GameObject> starSpawnEffects = new List<GameObject>();

    public GameObject DustPrefab;
    List<GameObject> dustEffects = new List<GameObject>();

    public GameObject[] ShatterEffectPrefabs;
    List<GameObject> shatterEffects = new List<GameObject>();

    public GameObject ThunderboltPrefab;
    List<GameObject> thunderbolts = new List<GameObject>();

    public GameObject PotionEffectPrefab;
    List<GameObject> potionEffects = new List<GameObject>();

    public GameObject FireBoosterPrefab;
    List<GameObject> fireBoosters = new List<GameObject>();

    public GameObject VineBoosterPrefab;
    List<GameObject> vineBoosters = new List<GameObject>();

    public GameObject PreStormBoosterPrefab;
    List<GameObject> preStormBoosters = new List<GameObject>();

    public GameObject StormBoosterPrefab;
    List<GameObject> stormBoosters = new List<GameObject>();

    public GameObject WhirlpoolBoosterPrefab;
    List<GameObject> whirlpoolBoosters = new List<GameObject>();

    /// <summary>
    /// Keeps a repeated Awake on this component from building the pools a second time.
    /// </summary>
    private bool IsInit;

    private void Awake()
    {
        if(!IsInit)
        {
            IsInit = true;

            current = this;
            CreatePool();
        }
    }

    /// <summary>
    /// Instantiates and deactivates every prefilled pool, so all of its objects start free. Counts:
    /// 40 copies of each jewel prefab (240 slots with six prefabs), 20 time bonuses, 40 of each
    /// shatter prefab, 40 silver, 12 gold glow, 12 gold explosion, 20 of each silver explosion
    /// prefab, 4 touch, 100 scores, 100 star spawns, 10 dust, 4 thunderbolts, 4 potions and 4 of
    /// each booster.
    /// </summary>
    void CreatePool()
    {
        for(int i = 0; i < 40; i++)
        {
            for(int j = 0; j < JewelPrefabs.Length; ++j)
            {
                GameObject jewelObject = Instantiate(JewelPrefabs[j]);
                Jewel jewel = jewelObject.GetComponent<Jewel>();
                // A jewel's color comes from its prefab's tag; all color lookups compare against
                // this string.
                jewel.color = JewelPrefabs[j].tag;
                jewelObject.SetActive(false);
                // Filled in order, so jewels holds groups of one copy of each prefab, repeated 40
                // times.
                jewels[jewelIndex] = jewel;
                ++jewelIndex;
            }
        }

        for(int i = 0; i < 20; i++)
        {
            GameObject timeBonusObj = Instantiate(TimeBonusPrefab);
            timeBonusObj.SetActive(false);
            timeBonuses.Add(timeBonusObj);
        }

        for(int i = 0; i < 40; ++i)
        {
            for(int j = 0; j < ShatterEffectPrefabs.Length; ++j)
            {
                GameObject shatterObject = Instantiate(ShatterEffectPrefabs[j]);
                shatterObject.SetActive(false);
                shatterEffects.Add(shatterObject);
            }
      
        }

        for(int i = 0; i < 40; ++i)
        {
            GameObject silverObject = Instantiate(SilverEffect);
            silverObject.SetActive(false);
            silverEffects.Add(silverObject);
        }

        for(int i = 0; i < 12; ++i)
        {
            GameObject goldGlowObject = Instantiate(GoldGlowPrefab);
            goldGlowObject.SetActive(false);
            goldGlowEffects.Add(goldGlowObject);
        }

        for(int i = 0; i < 12; ++i)
        {
            GameObject goldExplosionObject = Instantiate(GoldExplosionPrefab);
            goldExplosionObject.SetActive(false);
            goldExplosionEffects.Add(goldExplosionObject);
        }

        for(int i = 0; i < 20; ++i)
        {
            for(int j = 0; j < SilverExplosionsPrefabs.Length; ++j)
            {
                // Null prefab entries are skipped, leaving that color's row empty so
                // GetPooledSilverExplosion treats it as having no copies.
                if(SilverExplosionsPrefabs[j] != null)
                {
                    GameObject silverExplosionObject = Instantiate(SilverExplosionsPrefabs[j]);
                    silverExplosionObject.SetActive(false);
                    // Row j matches the prefab index and column i is the copy number, so every
                    // non-null prefab gets slots 0 to 19 filled.
                    silverExplosions[j, i] = silverExplosionObject;
                }
            }
        }

        for(int i = 0; i < 4; ++i)
        {
            GameObject touchObject = Instantiate(TouchEffectPrefab);
            touchObject.SetActive(false);
            touchEffects.Add(touchObject);
        }

        for(int i = 0; i < 100; ++i)
        {
            GameObject scoreObject = Instantiate(JewelScorePrefab);
            JewelScore score = scoreObject.GetComponent<JewelScore>();
            // Score objects are deactivated through the component's MyGameObject reference, the
            // same reference GetPooledScore checks.
            score.MyGameObject.SetActive(false);
            jewelScores.Add(score);
        }

        for(int i = 0; i < 100; ++i)
        {
            GameObject starObject = Instantiate(StarSpawnEffectPrefab);
            starObject.SetActive(false);
            starSpawnEffects.Add(starObject);
        }

        for(int i = 0; i < 10; ++i)
        {
            GameObject dustObject = Instantiate(DustPrefab);
            dustObject.SetActive(false);
            dustEffects.Add(dustObject);
        }

        for(int i = 0; i < 4; ++i)
        {
            GameObject thunderboltObject = Instantiate(ThunderboltPrefab);
            thunderboltObject.SetActive(false);
            thunderbolts.Add(thunderboltObject);
        }

        for(int i = 0; i < 4; ++i)
        {
            GameObject potionObject = Instantiate(PotionEffectPrefab);
            potionObject.SetActive(false);
            potionEffects.Add(potionObject);
        }

        // One loop fills all five booster pools with four copies each; these pools never grow, so
        // their getters return null once all four are active.
        for(int i = 0; i < 4; ++i)
        {
            GameObject fireObject = Instantiate(FireBoosterPrefab);
            fireObject.SetActive(false);
            fireBoosters.Add(fireObject);

            GameObject vineObject = Instantiate(VineBoosterPrefab);
            vineObject.SetActive(false);
            vineBoosters.Add(vineObject);

            GameObject preStormObject = Instantiate(PreStormBoosterPrefab);
            preStormObject.SetActive(false);
            preStormBoosters.Add(preStormObject);

            GameObject stormObject = Instantiate(StormBoosterPrefab);
            stormObject.SetActive(false);
            stormBoosters.Add(stormObject);

            GameObject whirlpoolObject = Instantiate(WhirlpoolBoosterPrefab);
            whirlpoolObject.SetActive(false);
            whirlpoolBoosters.Add(whirlpoolObject);
        }
    }

    /// <summary>
    /// Picks a random color from the first jewelTypes entries of Colors (capped at six) that do not
    /// appear in ignore. Example: jewelTypes 4 with ignore {"red"} collects blue, green and pink,
    /// and Random.Range(0, 3) picks one of those three, because the int overload excludes its upper
    /// bound.
    /// </summary>
    public string GetRandomColor(string[] ignore, int jewelTypes)
    {
        // The cap keeps the loop inside the six-slot colors buffer and off the last Colors entry.
        if(jewelTypes > 6)
        {
            jewelTypes = 6;
        }

        string[] colors = new string[6];
        int colorIndex = 0;

        //Loop through how many jewel types the level is suppose to use
        for(int i = 0; i < jewelTypes; i++)
        {
            bool ignoreColor = false;

            //Check each jewel type to see if it's suppose to be ignored
            for(int j = 0; j < ignore.Length; j++)
            {
                // Matching is by exact string equality against every ignore entry.
                if(Colors[i] == ignore[j])
                {
                    ignoreColor = true;
                }
            }

            if(!ignoreColor)
            {
                // Kept colors are packed from slot 0, so colorIndex always equals the number of
                // valid entries.
                colors[colorIndex] = Colors[i];
                ++colorIndex;
            }
        }
        //Return a random color from the colors we have available that aren't being ignored
        return colors[UnityEngine.Random.Range(0, colorIndex)];
    }

    /// <summary>
    /// Returns false while any active pooled jewel in the same column with a greater row has not
    /// landed. Only the colored jewel pool is checked; dirt, fruit, acorns and bombs are not.
    /// </summary>
    public bool IsCellLanded(int column, int row)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(jewels[i].MyGameObject.activeInHierarchy && jewels[i].column == column && jewels[i].row > row && !jewels[i].IsJewelLanded())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same test as IsCellLanded applied to the whole column, whatever the row.
    /// </summary>
    public bool IsColumnLanded(int column)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(jewels[i].MyGameObject.activeInHierarchy && !jewels[i].IsJewelLanded() && jewels[i].column == column)
            {
                return false;
            }
        }

        return true;
    }
        
    /// <summary>
    /// True only when nothing is still settling: every active colored jewel, fruit, dirt, acorn and
    /// bomb reports landed, no qualifying bottom-row cell is empty, and the level's teleporters
    /// have landed. The first failing check returns false at once.
    /// </summary>
    public bool AllJewelsLanded()
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            // MyGameObject is tested with Unity's object truth check first, so destroyed objects
            // are skipped instead of read.
            if(jewels[i].MyGameObject && jewels[i].MyGameObject.activeInHierarchy)
            {
                if(!jewels[i].IsJewelLanded())
                {
                    return false;
                }
            }
        }

        for(int i = 0; i < fruits.Count; i++)
        {
            if(fruits[i].MyGameObject && fruits[i].MyGameObject.activeInHierarchy)
            {
                if(!fruits[i].IsJewelLanded())
                {
                    return false;
                }
            }
        }

        for(int i = 0; i < dirts.Count; i++)
        {
            if(dirts[i].MyGameObject && dirts[i].MyGameObject.activeInHierarchy)
            {
                if(!dirts[i].IsJewelLanded())
                {
                    return false;
                }
            }
        }

        for(int i = 0; i < acorns.Count; i++)
        {
            if(acorns[i].MyGameObject && acorns[i].MyGameObject.activeInHierarchy)
            {
                if(!acorns[i].IsJewelLanded())
                {
                    return false;
                }
            }
        }

        for(int i = 0; i < bombs.Count; i++)
        {
            if(bombs[i].MyGameObject && bombs[i].MyGameObject.activeInHierarchy)
            {
                if(!bombs[i].IsJewelLanded())
                {
                    return false;
                }
            }
        }

        // Bottom-row check: an empty cell in row Rows - 1 blocks the result only when its level
        // map value is below 100; cells with 100 or more may stay empty.
        for(int j = 0; j < GameManager.current.getLevel().Columns; j++)
        {
            if(GameManager.current.getLevel().IsCellEmpty(j, GameManager.current.getLevel().Rows -1))
            {
                if(GameManager.current.getLevel().getLevelMapItemAtLocation(j, GameManager.current.getLevel().Rows-1)<100)
                {
                    return false;
                }
            }
        }

        // Teleporter state comes from the level itself, not from any pool here.
        if(!GameManager.current.getLevel().TeleportersLanded())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Finds the active piece in a grid cell by its column and row fields. Search order is colored
    /// jewels, bombs, fruit, acorns, dirt; the first match wins, and null means no active pooled
    /// piece holds that cell.
    /// </summary>
    public Jewel GetJewelAtCoordination(int column, int row)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(jewels[i].IsActive && jewels[i].column == column && jewels[i].row == row)
            {
                return jewels[i];
            }
        }

        for(int i = 0; i < bombs.Count; i++)
        {
            if(bombs[i].IsActive && bombs[i].column == column && bombs[i].row == row)
            {
                return bombs[i];
            }
        }

        for(int i = 0; i < fruits.Count; i++)
        {
            if(fruits[i].IsActive && fruits[i].column == column && fruits[i].row == row)
            {
                return fruits[i];
            }
        }

        for(int i = 0; i < acorns.Count; i++)
        {
            if(acorns[i].IsActive && acorns[i].column == column && acorns[i].row == row)
            {
                return acorns[i];
            }
        }

        for(int i = 0; i < dirts.Count; i++)
        {
            if(dirts[i].IsActive && dirts[i].column == column && dirts[i].row == row)
            {
                return dirts[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Like GetJewelAtCoordination but compares transform positions with the integers exactly, so a
    /// piece between cells, for example mid-fall, is not found. Colored jewels are filtered by
    /// activeInHierarchy and the other lists by IsActive.
    /// </summary>
    public Jewel GetJewelAtLocation(int x, int y)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(jewels[i].MyGameObject.activeInHierarchy)
            {
                if(jewels[i].MyTransform.position.x == x)
                {
                    if(jewels[i].MyTransform.position.y == y)
                    {
                        return jewels[i];
                    }
                }
            }
        }

        for(int i = 0; i < bombs.Count; i++)
        {
            if(bombs[i].IsActive)
            {
                if(bombs[i].MyTransform.position.x == x)
                {
                    if(bombs[i].MyTransform.position.y == y)
                    {
                        return bombs[i];
                    }
                }
            }
        }

        for(int i = 0; i < fruits.Count; i++)
        {
            if(fruits[i].IsActive)
            {
                if(fruits[i].MyTransform.position.x == x)
                {
                    if(fruits[i].MyTransform.position.y == y)
                    {
                        return fruits[i];
                    }
                }
            }
        }

        for(int i = 0; i < acorns.Count; i++)
        {
            if(acorns[i].IsActive)
            {
                if(acorns[i].MyTransform.position.x == x)
                {
                    if(acorns[i].MyTransform.position.y == y)
                    {
                        return acorns[i];
                    }
                }
            }
        }

        for(int i = 0; i < dirts.Count; i++)
        {
            if(dirts[i].IsActive)
            {
                if(dirts[i].MyTransform.position.x == x)
                {
                    if(dirts[i].MyTransform.position.y == y)
                    {
                        return dirts[i];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Rounds a world position to the nearest cell by adding 0.5 and flooring: x 2.4 gives
    /// floor(2.9) = 2, x 2.6 gives floor(3.1) = 3, and x -0.4 gives floor(0.1) = 0.
    /// </summary>
    public Jewel GetJewelAtPosition(Vector3 touchPosition)
    {
        return GetJewelAtCoordination(Mathf.FloorToInt(touchPosition.x + 0.5f), Mathf.FloorToInt(touchPosition.y + 0.5f));
    }

    /// <summary>
    /// Returns the lowest-index active colored jewel with this color, so pool order decides which
    /// one is chosen; null when none is active. Other piece lists are not searched.
    /// </summary>
    public Jewel GetRandomJewelByColor(string _tag)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(jewels[i].MyGameObject.activeInHierarchy && jewels[i].color == _tag)
            {
                return jewels[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds an eight-slot array of pieces around (x, y) through GetJewelAtLocation: 0 left, 1
    /// right, 2 y-1, 3 y+1, 4 (x-1, y-1), 5 (x-1, y+1), 6 (x+1, y-1), 7 (x+1, y+1). Slots with no
    /// piece stay null, so callers must check each entry.
    /// </summary>
    public Jewel[] GetNeighborJewels(int x, int y)
    {
        Jewel[] jewelArray = new Jewel[8];

        Jewel temp = GetJewelAtLocation(x - 1, y);
        if(temp != null)
        {
            jewelArray[0] = temp;    
        }

        temp = GetJewelAtLocation(x + 1, y);
        if(temp != null)
        {
            jewelArray[1] = temp;
        }

        temp = GetJewelAtLocation(x, y - 1);
        if(temp != null)
        {
            jewelArray[2] = temp;
        }

        temp = GetJewelAtLocation(x, y + 1);
        if(temp != null)
        {
            jewelArray[3] = temp;
        }

        temp = GetJewelAtLocation(x - 1, y - 1);
        if(temp != null)
        {
            jewelArray[4] = temp;
        }

        temp = GetJewelAtLocation(x - 1, y + 1);
        if(temp != null)
        {
            jewelArray[5] = temp;
        }

        temp = GetJewelAtLocation(x + 1, y - 1);
        if(temp != null)
        {
            jewelArray[6] = temp;
        }

        temp = GetJewelAtLocation(x + 1, y + 1);
        if(temp != null)
        {
            jewelArray[7] = temp;
        }

        return jewelArray;
    }

    /// <summary>
    /// Returns the first inactive colored jewel with this color. When none is free, it instantiates
    /// one from the prefab at the color's index in Colors and appends it. The returned jewel is not
    /// activated here.
    /// </summary>
    public Jewel GetPooledJewel(string _color)
    {
        for(int i = 0; i < jewelIndex; i++)
        {
            if(!jewels[i].MyGameObject.activeInHierarchy && jewels[i].color == _color)
            {
                return jewels[i];
            }
        }

        // A color missing from Colors leaves colorIndex at 0, so the first prefab is used.
        int colorIndex = 0;
        for(int i = 0; i < Colors.Length; i++)
        {
            if(_color == Colors[i])
            {
                colorIndex = i;
            }
        }

        GameObject jewelObject = Instantiate(JewelPrefabs[colorIndex]);
        Jewel jewel = jewelObject.GetComponent<Jewel>();
        // Writing at jewelIndex and advancing it makes the new jewel visible to every scan bounded
        // by jewelIndex.
        jewels[jewelIndex] = jewel;
        jewelIndex++;
        return jewel;
    }

    /// <summary>
    /// Random.Range(0, 6) on ints yields 0 to 5, so the seventh color is never picked here.
    /// </summary>
    public Jewel GetRandomJewel()
    {
        return GetPooledJewel(Colors[UnityEngine.Random.Range(0, 6)]);
    }

    /// <summary>
    /// Returns a free time bonus, and grows the pool with a new inactive instance when all are in
    /// use.
    /// </summary>
    public GameObject GetTimeBonus()
    {
        for(int i = 0; i < timeBonuses.Count; i++)
        {
            if(!timeBonuses[i].activeInHierarchy)
            {
                return timeBonuses[i];
            }
        }

        GameObject timeBonusObject = Instantiate(TimeBonusPrefab);
        timeBonusObject.SetActive(false);
        timeBonuses.Add(timeBonusObject);
        return timeBonusObject;
    }

    /// <summary>
    /// Fixed pool of four; returns null when all are active.
    /// </summary>
    public GameObject GetPooledTouchEffect()
    {
        for(int i = 0; i < touchEffects.Count; i++)
        {
            if(!touchEffects[i].activeInHierarchy)
            {
                return touchEffects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Checks activeSelf, which ignores parents, unlike the activeInHierarchy checks elsewhere: an
    /// object hidden only by an inactive parent counts as in use here. When none is free, the new
    /// instance is appended and returned as instantiated.
    /// </summary>
    public GameObject GetPooledSilverEffect()
    {
        for(int i = 0; i < silverEffects.Count; i++)
        {
            if(silverEffects[i].activeSelf == false)
            {
                return silverEffects[i];
            }
        }

        GameObject silverObject = Instantiate(SilverEffect);
        silverEffects.Add(silverObject);
        return silverObject;
    }

    public GameObject GetPooledGoldGlowEffect()
    {
        for(int i = 0; i < goldGlowEffects.Count; i++)
        {
            if(goldGlowEffects[i].activeSelf == false)
            {
                // A reused glow has its scale reset to 1.2 by 1.2 before return; a freshly
                // instantiated one keeps its prefab scale.
                goldGlowEffects[i].transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                return goldGlowEffects[i];
            }
        }

        GameObject goldGlowObject = Instantiate(GoldGlowPrefab);
        goldGlowEffects.Add(goldGlowObject);
        return goldGlowObject;
    }

    public GameObject GetPooledGoldExplosionEffect()
    {
        for(int i = 0; i < goldExplosionEffects.Count; i++)
        {
            if(!goldExplosionEffects[i].activeInHierarchy)
            {
                return goldExplosionEffects[i];
            }
        }

        GameObject goldExplosionObject = Instantiate(GoldExplosionPrefab);
        goldExplosionEffects.Add(goldExplosionObject);
        return goldExplosionObject;
    }

    /// <summary>
    /// Maps the color to its Colors index and scans that row for an inactive copy. The first null
    /// slot ends the scan and receives a new inactive instance. Example: with 20 prefilled "red"
    /// copies (row 1) all active, the new one goes to slot [1, 20].
    /// </summary>
    public GameObject GetPooledSilverExplosion(string _color)
    {
        // A color missing from Colors falls back to row 0.
        int colorIndex = 0;
        for(int i = 0; i < Colors.Length; i++)
        {
            if(_color == Colors[i])
            {
                colorIndex = i;
            }
        }

        int nextIndex = 0;
        for(int i = 0; i < silverExplosions.GetLength(1); i++)
        {
            if(silverExplosions[colorIndex, i])
            {
                if(!silverExplosions[colorIndex, i].activeInHierarchy)
                {
                    return silverExplosions[colorIndex, i];
                }
            }
            else
            {
                nextIndex = i;
                break;
            }
        }

        GameObject silverExplosionObject = Instantiate(SilverExplosionsPrefabs[colorIndex]);
        silverExplosionObject.SetActive(false);
        silverExplosions[colorIndex,nextIndex] = silverExplosionObject;
        return silverExplosionObject;
    }

    /// <summary>
    /// Returns the first hidden score object from the fixed pool of 100, or null when all are
    /// showing.
    /// </summary>
    public JewelScore GetPooledScore(int score)
    {
        for(int i = 0; i < jewelScores.Count; i++)
        {
            if(!jewelScores[i].MyGameObject.activeSelf)
            {
                return jewelScores[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Fixed pool of 100; returns null when exhausted.
    /// </summary>
    public GameObject GetPooledSpawnStarEffect()
    {
        for(int i = 0; i < starSpawnEffects.Count; i++)
        {
            if(!starSpawnEffects[i].activeInHierarchy)
            {
                return starSpawnEffects[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Fixed pool of ten; returns null when all are active.
    /// </summary>
    public GameObject GetPooledDustEffect()
    {
        for(int i = 0; i < dustEffects.Count; i++)
        {
            if(!dustEffects[i].activeInHierarchy)
            {
                return dustEffects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The fruit pool grows on demand: returns any inactive fruit, otherwise instantiates one and
    /// appends it.
    /// </summary>
    public Jewel GetPooledFruit(string name)
    {
        for(int i = 0; i < fruits.Count; i++)
        {
            if(!fruits[i].MyGameObject.activeInHierarchy)
            {
                return fruits[i];
            }
        }

        GameObject fruitObject = Instantiate(FruitPrefab);
        Jewel fruit = fruitObject.GetComponent<Jewel>();
        fruits.Add(fruit);
        return fruit;
    }

    /// <summary>
    /// Counts fruit currently active; spent fruit stays in the list inactive, so the list size is
    /// not the live count.
    /// </summary>
    public int GetActiveFruitCount()
    {
        int totalActive = 0;
        for(int i = 0; i < fruits.Count; i++)
        {
            if(fruits[i].MyGameObject.activeInHierarchy)
            {
                ++totalActive;
            }
        }

        return totalActive;
    }

    /// <summary>
    /// Same count for acorns, whose list also keeps inactive entries.
    /// </summary>
    public int GetActiveAcornCount()
    {
        int totalActive = 0;
        for(int i = 0; i < acorns.Count; i++)
        {
            if(acorns[i].MyGameObject.activeInHierarchy)
            {
                ++totalActive;
            }
        }

        return totalActive;
    }

    /// <summary>
    /// Grows on demand; a new bomb is deactivated before return, so callers activate it the same
    /// way as a reused one.
    /// </summary>
    public Jewel GetPooledBomb()
    {
        for(int i = 0; i < bombs.Count; i++)
        {
            if(!bombs[i].MyGameObject.activeInHierarchy)
            {
                return bombs[i];
            }
        }

        GameObject bombObject = Instantiate(BombPrefab);
        bombObject.SetActive(false);
        Jewel bomb = bombObject.GetComponent<Jewel>();
        bombs.Add(bomb);
        return bomb;
    }

    /// <summary>
    /// Shatter effects are matched by their GameObject tag against the color string. Returns null
    /// when every copy for that color is active or no prefab carries that tag.
    /// </summary>
    public GameObject GetPooledJewelShatter(string color)
    {
        for(int i = 0; i < shatterEffects.Count; i++)
        {
            if(shatterEffects[i].tag == color && !shatterEffects[i].activeInHierarchy)
            {
                return shatterEffects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Grows on demand; new thunderbolts start inactive like reused ones.
    /// </summary>
    public GameObject GetPooledThunderbolt()
    {
        for (int i = 0; i < thunderbolts.Count; i++)
        {
            if (!thunderbolts[i].gameObject.activeInHierarchy)
            {
                return thunderbolts[i];
            }
        }

        GameObject thunderBoltObject = Instantiate(ThunderboltPrefab);
        thunderBoltObject.SetActive(false);
        thunderbolts.Add(thunderBoltObject);
        return thunderBoltObject;
    }

    /// <summary>
    /// Grows on demand; new potion effects start inactive.
    /// </summary>
    public GameObject GetPooledPotionEffect()
    {
        for (int i = 0; i < potionEffects.Count; i++)
        {
            if (!potionEffects[i].gameObject.activeInHierarchy)
            {
                return potionEffects[i];
            }
        }

        GameObject potionObject = Instantiate(PotionEffectPrefab);
        potionObject.SetActive(false);
        potionEffects.Add(potionObject);
        return potionObject;
    }

    /// <summary>
    /// Acorns grow on demand and start inactive; this check uses the component's gameObject instead
    /// of MyGameObject.
    /// </summary>
    public Jewel GetPooledAcorn()
    {
        for (int i = 0; i < acorns.Count; i++)
        {
            if (!acorns[i].gameObject.activeInHierarchy)
            {
                return acorns[i];
            }
        }

        GameObject acornObject = Instantiate(AcornPrefab);
        acornObject.SetActive(false);
        Jewel acorn = acornObject.GetComponent<Jewel>();
        acorns.Add(acorn);
        return acorn;
    }

    /// <summary>
    /// Fixed pool of four; returns null when exhausted, and the other booster getters follow the
    /// same rule.
    /// </summary>
    public GameObject GetFireBooster()
    {
        for (int i = 0; i < fireBoosters.Count; i++)
        {
            if (!fireBoosters[i].activeInHierarchy)
            {
                return fireBoosters[i];
            }
        }

        return null;
    }

    public GameObject GetVineBooster()
    {
        for (int i = 0; i < vineBoosters.Count; i++)
        {
            if (!vineBoosters[i].activeInHierarchy)
            {
                return vineBoosters[i];
            }
        }

        return null;
    }

    public GameObject GetPreStormBooster()
    {
        for (int i = 0; i < preStormBoosters.Count; i++)
        {
            if (!preStormBoosters[i].activeInHierarchy)
            {
                return preStormBoosters[i];
            }
        }

        return null;
    }

    public GameObject GetStormBooster()
    {
        for (int i = 0; i < stormBoosters.Count; i++)
        {
            if (!stormBoosters[i].activeInHierarchy)
            {
                return stormBoosters[i];
            }
        }

        return null;
    }

    public GameObject GetWhirlpoolBooster()
    {
        for (int i = 0; i < whirlpoolBoosters.Count; i++)
        {
            if (!whirlpoolBoosters[i].activeInHierarchy)
            {
                return whirlpoolBoosters[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The dirt pool starts empty because CreatePool prefills none; this getter grows it one
    /// instance at a time.
    /// </summary>
    public Jewel GetPooledDirt()
    {
        for(int i = 0; i < dirts.Count; i++)
        {
            if(!dirts[i].MyGameObject.activeInHierarchy)
            {
                return dirts[i];
            }
        }

        GameObject dirtObject = Instantiate(DirtPrefab);
        Jewel dirt = dirtObject.GetComponent<Jewel>();
        dirts.Add(dirt);
        return dirt;
    }

    /// <summary>
    /// Counts active dirt the same way GetActiveFruitCount counts fruit.
    /// </summary>
    public int GetActiveDirtCount()
    {
        int totalActive = 0;
        for(int i = 0; i < dirts.Count; i++)
        {
            if(dirts[i].MyGameObject.activeInHierarchy)
            {
                ++totalActive;
            }
        }

        return totalActive;
    }

    /// <summary>
    /// Calls RefreshSprite on every active dirt piece and leaves inactive pooled ones untouched.
    /// </summary>
    public void RefreshDirts()
    {
        for(int i = 0; i < dirts.Count; i++)
        {
            if(dirts[i].MyGameObject.activeInHierarchy)
            {
                dirts[i].RefreshSprite();
            }
        }
    }
}
