/*
 * Holds the player's best score and stars for each main level, bonus-level results and booster
 * counts in memory, loading them from PlayerPrefs the first time instance() is called and writing
 * them back as JMUtil-encoded strings. Game events such as OnLevelCompleted, OnBonusLevelComplete,
 * OnMissionFailed and OnBoosterUse update the arrays, write the affected keys and pass results on
 * to SocialManager and Leaderboards. Query methods work out unlock state and idol and star totals
 * from the same arrays. GetProgressData and RestoreProgress move main-level progress out and back
 * in as a delimited string, which is merged into the stored data rather than replacing it.
 */
using UnityEngine;

public class ScoreManager
{

    /// <summary>
    /// Created and loaded by instance(); the public constructor alone leaves the arrays unloaded,
    /// all zero.
    /// </summary>
    static ScoreManager current;

    /// <summary>
    /// Indexed by level number; the load, reset, save and restore loops cover 1 to 400 and leave
    /// slot 0 out.
    /// </summary>
    int[] levelStars = new int[401];
    int[] levelScores = new int[401];

    /// <summary>
    /// boosterRefs holds the JMUtil-encoded form of each count, and the getters and mutators reload
    /// boosters[] from it before use, so a change made only to boosters[] is lost on the next read.
    /// </summary>
    int[] boosters = new int[10];
    string[] boosterRefs = new string[10];

    int[] bonusLevelStars = new int[100];
    int[] bonusLevelScores = new int[100];


    public ScoreManager()
    {

    }


    public static ScoreManager instance()
    {
        if (current == null)
        {
            current = new ScoreManager();
            current.init();
        }

        return current;
    }

    void init()
    {

        for (int i = 1; i < levelScores.Length; i++)
        {
            // SaveData and OnLevelCompleted write these same key names, so changing the names on
            // one side loses saved progress.
            levelScores[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("level" + i + "-score", string.Empty),0);
            levelStars[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("level" + i + "-stars", string.Empty),0);
        }

        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("booster" + i, string.Empty), 4);
            // Keeps the encoded copy in step with the loaded count, since GetBoosterCount reads
            // only boosterRefs.
            boosterRefs[i] = JMUtil.EncryptInt(boosters[i]);
        }

        for (int i = 1; i < bonusLevelStars.Length; i++) 
        {
            bonusLevelScores[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("bonuslevel" + i + "-score", string.Empty), 0);
            bonusLevelStars[i] = JMUtil.DecryptInt(PlayerPrefs.GetString("bonuslevel" + i + "-stars", string.Empty), 0);
        }
     
    }

    /// <summary>
    /// Chapters are zero-based here. GetLastUnlockedLevel is the highest starred level plus one, so
    /// chapter c opens once level c × LevelsPerChapter has any stars.
    /// </summary>
    public bool IsChapterUnlocked(int chapter)
    {
        if (chapter == 0)
            return true;

        if (GetLastUnlockedLevel() > chapter * LevelFactory.LevelsPerChapter)
            return true;

        return false;
    }

    public int GetChapterIdols(int chapter)
    {
        // Zero-based chapter c covers levels c×N+1 through c×N+N, where N is LevelsPerChapter;
        // only levels with exactly 3 stars count.
        int startLevel = chapter * LevelFactory.LevelsPerChapter;

        startLevel += 1;

        int total = 0;
        for (int i = startLevel; i < startLevel + LevelFactory.LevelsPerChapter; i++)
        {
            if (levelStars[i] == 3)
                total++;
        }

        return total;
    }

    /// <summary>
    /// Every bonus star counts as one idol, so bonus results of 2 and 3 stars add 5.
    /// </summary>
    public int GetBonusLevelCollectedIdols()
    {

        int total = 0;

        for (int i = 0; i < bonusLevelStars.Length; i++)
        {
            total += bonusLevelStars[i];
        }
        return total;
    }

    /// <summary>
    /// Main levels add one idol for each 3-star level; bonus levels add their full star totals.
    /// </summary>
    public int GetIdols()
    {
        int totalIdols = 0;
        for (int i = 0; i < levelStars.Length; i++)
        {
            if (levelStars[i] == 3)
                totalIdols++;
        }

        totalIdols += GetBonusLevelCollectedIdols();
        return totalIdols;
    }

    /// <summary>
    /// Zeroes all progress and booster counts, then SaveData writes the zeros over every stored
    /// key.
    /// </summary>
    public void ResetAll()
    {
       
        for (int i = 1; i < levelScores.Length; i++)
        {
            levelScores[i] = 0;
            levelStars[i] = 0;
        }

        for (int i = 1; i < bonusLevelScores.Length; i++)
        {
            bonusLevelScores[i] = 0;
            bonusLevelStars[i] = 0;
        }


        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i] = 0;
            boosterRefs[i] = JMUtil.EncryptInt(boosters[i]);
        }


        SaveData();
    }

    /// <summary>
    /// Emits "level,stars,score-" for each starred main level, with every number JMUtil-encoded;
    /// bonus levels and boosters are not included. The trailing "-" leaves an empty last piece,
    /// which RestoreProgress skips.
    /// </summary>
    public string GetProgressData()
    {
        string data = string.Empty;

        for (int i = 1; i < levelStars.Length; i++)
        {
            if (levelStars[i] > 0)
            {
                data += JMUtil.EncryptInt(i) + "," + JMUtil.EncryptInt(levelStars[i]) + "," + JMUtil.EncryptInt(levelScores[i]) + "-";
            }
        }

        return data;
    }

    public void RestoreProgress(string progressData)
    {
        string[] data = progressData.Split("-"[0]);

        for (int i = 0; i < data.Length; i++)
        {

            string[] pair = data[i].Split(","[0]);

            // Drops malformed pieces, including the empty one after the final "-".
            if (pair.Length != 3)
                continue;

            int level = JMUtil.DecryptInt(pair[0],0);
            int stars = JMUtil.DecryptInt(pair[1],0);
            int score = JMUtil.DecryptInt(pair[2],0);

            if (level <= 0 || level > LevelFactory.TotalLevels)
                continue;

            if (stars <= 0 || stars > 3)
                continue;

            if (score <= 0)
                continue;

            // The incoming record wins if it has more stars, or equal stars and a higher score.
            // For example, a local 2 stars/5000 is replaced by 2/6000 but kept against 1/9000.
            // Stars and score are both taken from the winning record.
            bool store = false;

            if (GetLevelStars(level) < stars)
                store = true;
            else if (GetLevelStars(level) == stars && GetBestScore(level) < score)
                store = true;

            if (store)
            {
                levelStars[level] = stars;
                levelScores[level] = score;
            }

        }

        SaveData();
    }

    public void OnLevelCompleted(int level, int stars, int score)
    {

        int prescore = GameManager.current.getLevel().PreScores;

        // A negative CurrentLevel marks a bonus level; level is then the bonus index, and its
        // result is stored separately.
        if(LevelFactory.CurrentLevel < 0)
        {
            OnBonusLevelComplete(level, stars, score, prescore);
            return;
        }


        // Best score and best stars are each kept as a maximum, so the stored score may come from
        // a different run than the stored stars.
        if (levelScores[level] < score)
            levelScores[level] = score;

        // Worked out before levelStars is raised, so it is true only on the first 3-star finish of
        // this level.
        bool newIdol = stars == 3 && levelStars[level] < 3;
        if (levelStars[level] < stars)
            levelStars[level] = stars;


        // Checked after this run's stars are stored, so the new idol counts: a first 3-star finish
        // that brings the total to 10, 20, 30 and so on sets the flag.
        if (newIdol && (GetIdols() % 10) == 0)
        {
            PlayerPrefs.SetString("Show-New-Bonus", "yes");
            Debug.Log("show new");
        }

        // Only this level's keys are written here, not the full SaveData pass.
        PlayerPrefs.SetString("level" + level + "-score", JMUtil.EncryptInt(levelScores[level]));
        PlayerPrefs.SetString("level" + level + "-stars", JMUtil.EncryptInt(levelStars[level]));
        PlayerPrefs.Save();

        // SocialManager receives this run's stars and score, not the stored bests.
        SocialManager.current.SaveLevelProgress(level,  stars, score ,prescore, GameManager.current.getLevel().MovesLeft, GameManager.current.getLevel().TimeLeft, true, string.Empty);


        if (Leaderboards.current != null)
            Leaderboards.current.SubmitLeaderBoardScore();

        

    }



    public void OnBonusLevelComplete(int level, int stars, int score, int prescore)
    {
      
        if (bonusLevelScores[level] < score)
            bonusLevelScores[level] = score;

        if (bonusLevelStars[level] < stars)
            bonusLevelStars[level] = stars;


        // The level is negated so that SocialManager can tell bonus results apart from main
        // levels.
        SocialManager.current.SaveLevelProgress(-level, stars, score, prescore, GameManager.current.getLevel().MovesLeft, GameManager.current.getLevel().TimeLeft, true, string.Empty);

        PlayerPrefs.SetString("bonuslevel" + level + "-score", JMUtil.EncryptInt(bonusLevelScores[level]));
        PlayerPrefs.SetString("bonuslevel" + level + "-stars", JMUtil.EncryptInt(bonusLevelStars[level]));
        PlayerPrefs.Save();

        if (Leaderboards.current != null)
            Leaderboards.current.SubmitLeaderBoardScore();
    }

    public void OnMissionFailed(int level, int stars, int score, int movesLeft , int timeLeft , string reason)
    {
        // Uses the same sign rule as OnBonusLevelComplete; prescore is passed as 0 and the
        // completed flag as false.
        if (LevelFactory.CurrentLevel < 0)
            level = -level;

        SocialManager.current.SaveLevelProgress(level, stars, score, 0, movesLeft, timeLeft, false, reason);
    }

    /// <summary>
    /// Writes every level, bonus and booster key, then flushes once.
    /// </summary>
    public void SaveData()
    {
        for (int i = 1; i < levelStars.Length; i++)
        {
            PlayerPrefs.SetString("level" + i + "-score", JMUtil.EncryptInt(levelScores[i]));
            PlayerPrefs.SetString("level" + i + "-stars", JMUtil.EncryptInt(levelStars[i]));
        }

        for (int i = 1; i < bonusLevelStars.Length; i++)
        {
            PlayerPrefs.SetString("bonuslevel" + i + "-score", JMUtil.EncryptInt(bonusLevelScores[i]));
            PlayerPrefs.SetString("bonuslevel" + i + "-stars", JMUtil.EncryptInt(bonusLevelStars[i]));
        }

        SaveBoosters();

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes without flushing; callers follow it with PlayerPrefs.Save.
    /// </summary>
    void SaveBoosters()
    {
        for (int i = 0; i < boosters.Length; i++)
        {
            PlayerPrefs.SetString("booster" + i, JMUtil.EncryptInt(boosters[i]));
        }
    }



    /// <summary>
    /// Changes memory only; the count reaches PlayerPrefs on the next SaveBoosters or SaveData
    /// call.
    /// </summary>
    public void SetBoosterCount(int boosterNumber, int count)
    {
        boosters[boosterNumber] = count;
        boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);
    }

    /// <summary>
    /// Only the upper bound is checked. The returned value is clamped to 0..10000 while the array
    /// keeps the raw value, so a stored 12000 is returned as 10000.
    /// </summary>
    public int GetBoosterCount(int boosterNumber)
    {

        if (boosterNumber >= boosters.Length)
            return 0;

        boosters[boosterNumber] = JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
        return Mathf.Clamp(boosters[boosterNumber], 0, 10000);
    }

    public void AddBooster(int boosterNumber, int addition)
    {
        if (boosterNumber >= boosters.Length)
            return;

        // addition may be negative, and no floor at zero is applied here.
        boosters[boosterNumber] = JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
        boosters[boosterNumber] += addition;

        boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);

        SaveBoosters();
        PlayerPrefs.Save();
    }

    public void OnBoosterUse(int boosterNumber)
    {
        if (boosterNumber >= boosters.Length)
            return;

        SessionManager.current.LevelBoosterUsed = true;
        boosters[boosterNumber] = JMUtil.DecryptInt(boosterRefs[boosterNumber], 0);
        boosters[boosterNumber]--;
        // Stays at zero or above, so using a booster with none left keeps the count at 0 but still
        // counts as a use.
        if (boosters[boosterNumber] < 0)
            boosters[boosterNumber] = 0;

        boosterRefs[boosterNumber] = JMUtil.EncryptInt(boosters[boosterNumber]);

        SaveBoosters();
        PlayerPrefs.Save();

        // Only slots 0 to 4 have session counters; using slots 5 to 9 changes the count alone.
        if (boosterNumber == 0 && SessionManager.current != null)
            SessionManager.current.Booster1Use++;

        if (boosterNumber == 1 && SessionManager.current != null)
            SessionManager.current.Booster2Use++;

        if (boosterNumber == 2 && SessionManager.current != null)
            SessionManager.current.Booster3Use++;

        if (boosterNumber == 3 && SessionManager.current != null)
            SessionManager.current.Booster4Use++;

        if (boosterNumber == 4 && SessionManager.current != null)
            SessionManager.current.Booster5Use++;
    }



    /// <summary>
    /// Gaps are ignored: stars on levels 1–12 and 15 give 16, and no stars at all give 1.
    /// </summary>
    public int GetLastUnlockedLevel()
    {
        int lastUnlockedLevel = 0;


        for (int i = 1; i < levelStars.Length; i++)
        {
            if (levelStars[i] > 0)
                lastUnlockedLevel = i;
        }

        lastUnlockedLevel++;
        lastUnlockedLevel = Mathf.Clamp(lastUnlockedLevel, 1, LevelFactory.TotalLevels);

        return lastUnlockedLevel;
    }

    public int GetLevelStars(int level)
    {
        return levelStars[level];
    }

    public int GetBestScore(int level)
    {
        return levelScores[level];
    }

    public int GetTotalLevels()
    {
        return LevelFactory.TotalLevels;
    }

    public int GetBonusLevelStars(int level)
    {
        return bonusLevelStars[level];
    }

    public int GetBonusLevelScores(int level)
    {
        return bonusLevelScores[level];
    }

    public int GetTotalCollectedStars()
    {
        int total = 0;

        for (int i = 1; i < levelStars.Length; i++)
        {
            total += levelStars[i];
        }

        for (int i = 1; i < bonusLevelStars.Length; i++)
        {
            total += bonusLevelStars[i];
        }

        return total;
    }

    /// <summary>
    /// Chapters are one-based here, with fixed ranges 1–150 and 151–350; any other value returns 0.
    /// </summary>
    public int GetTotalChapterStars(int chapter)
    {
        int total = 0;

        if (chapter == 1)
        {
            for (int i = 1; i <= 150; i++)
            {
                total += (levelStars[i]);
            }
        }

        if (chapter == 2)
        {
            for (int i = 151; i <= 350; i++)
            {
                total += (levelStars[i]);
            }
        }
       

       

        return total;
    }

    /// <summary>
    /// Counts main levels only, while GetTotalCollectedStars also adds bonus stars.
    /// </summary>
    public int GetTotalPossibleStars()
    {
        return GetTotalLevels() * 3;
    }

    /// <summary>
    /// Sums main-level best scores only.
    /// </summary>
    public int GetTotalScore()
    {
        int total = 0;

        for (int i = 1; i < levelScores.Length; i++)
        {
            total += (levelScores[i]);
        }
        return total;
    }



}
