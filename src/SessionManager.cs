using UnityEngine;
using UnityEngine.SceneManagement;

public class SessionManager : MonoBehaviour {

    public int Booster1Use;
    public int Booster2Use;
    public int Booster3Use;
    public int Booster4Use;
    public int Booster5Use;
    public int ExtraMovesBought;
    public int LifeTimePurchases;
    public int LevelPurchases;
    public int LifeTimePromoCoins;
    public int LifeTimeAdViews;
    public int LifeTimeExtraMoveAdViews;
    public float SessionTime;
    public float LifeTimeSessionTime;
    public int LifeTimeSessions;
    public int LifetimeLevelPlays;
    public int SessionLevelPlays;
    public int LifeTimeLevelWins;
    public int SessionLevelWins;
    public int LifeTimeFreeSpins;
    public int LifeTimePaidSpins;
    public int LifeTimeSpinWins;
    public int LifeTimeGiftCoins;
    public string LastOfferViewed = string.Empty;
    int LastFreeSpin;
    public int ServerTime;
    // Seconds since startup when ServerTime was received.
    int ServerTimeSetAt;
    public int LastLevel;
    public int LastLevelLoses;
    public int LastOfferViewTime;
    public float SpinTimer = 10 * 60;
    public int FreeReadySpins;
    public bool LevelBoosterUsed;
	
    
    static SessionManager _current = null;


    public static SessionManager current
    {
        get
        {
            if (_current == null)
            {
                #if UNITY_ANDROID
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                #endif

                #if UNITY_IOS
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                #endif
                Application.targetFrameRate = 60;
                GameObject container = new GameObject();
                container.name = "SessionManager";
                DontDestroyOnLoad(container);
                _current = container.AddComponent<SessionManager>();
                _current.init();
            }

            return _current;
        }
    }

    public void StartUp()
    {

    }

    void init()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;

        LifeTimeSessionTime = PlayerPrefs.GetFloat("totalsessiontime", 0);
        LifeTimeSessions = PlayerPrefs.GetInt("totalsessions", 0);
        LifeTimeSessions++;
        PlayerPrefs.SetInt("totalsessions", LifeTimeSessions);
        LifeTimeLevelWins = PlayerPrefs.GetInt("totallevelwins", 0);
        LifetimeLevelPlays = PlayerPrefs.GetInt("totallevelplays", 0);
        LifeTimePurchases = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-purchases", string.Empty), 0);
        LifeTimeAdViews = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-adviews", string.Empty), 0);
        LifeTimeExtraMoveAdViews = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-extramoveadviews", string.Empty), 0);
        LifeTimePromoCoins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-promos", string.Empty), 0);
        LifeTimeFreeSpins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-spins", string.Empty), 0);
        LifeTimePaidSpins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-paidspins", string.Empty), 0);
        LifeTimeSpinWins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-spinswins", string.Empty), 0);
        LifeTimeGiftCoins = JMUtil.DecryptInt(PlayerPrefs.GetString("lifetime-giftcoins", string.Empty), 0);
        LastFreeSpin = JMUtil.DecryptInt(PlayerPrefs.GetString("lastspin", string.Empty), 0);
        LastOfferViewed = PlayerPrefs.GetString("lastoffer", string.Empty);
        LastOfferViewTime = JMUtil.DecryptInt(PlayerPrefs.GetString("lastoffer-time", string.Empty), 0);
        SpinTimer = JMUtil.DecryptInt(PlayerPrefs.GetString("SpinTimer", string.Empty), 10 * 60);
        FreeReadySpins = JMUtil.DecryptInt(PlayerPrefs.GetString("FreeReadySpins", string.Empty), 0);
        SaveData();
    }

    void Update()
    {
        LifeTimeSessionTime += Time.deltaTime;
        SessionTime += Time.deltaTime;


        if (FreeReadySpins > 2)
            FreeReadySpins = 0;

        if (SpinTimer > 0)
        {

            SpinTimer = Mathf.Clamp(SpinTimer - (Time.deltaTime * 2), 0, 100000);

            if (SpinTimer == 0)
                FreeReadySpins = 2;
        }

        else
        {
            if (FreeReadySpins == 0)
                SpinTimer = 10 * 60;
        }
    }

    public void OnLevelStart()
    {              

        SessionLevelPlays++;
     
        LifetimeLevelPlays++;
        PlayerPrefs.SetInt("totallevelplays", LifetimeLevelPlays);
    }

    public void OnLevelCompleted()
    {

       
        SessionLevelWins++;
       
        LifeTimeLevelWins++;
        PlayerPrefs.SetInt("totallevelwins", LifeTimeLevelWins);

        LastLevelLoses = 0;
        LastLevel = 0;
    }

    public void OnMissionFailed()
    {
        if(LastLevel == LevelFactory.CurrentLevel)
            LastLevelLoses++;
        else
        {
            LastLevel = LevelFactory.CurrentLevel;
            LastLevelLoses = 1;
        }
    }
    void OnSceneLoaded(Scene _scene, LoadSceneMode _mode)
    {
        Booster1Use = 0;
        Booster2Use = 0;
        Booster3Use = 0;
        Booster4Use = 0;
        Booster5Use = 0;        
        ExtraMovesBought = 0;
        LevelPurchases = 0;
        LevelBoosterUsed = false;
        PlayerPrefs.SetFloat("totalsessiontime", LifeTimeSessionTime);
        SaveData();
    }

    void OnApplicationPause(bool paused)
    {
        if(paused == true)
            SaveData();
    }

    void OnApplicationQuit()
    {
        SaveData();
    }

    public void OnViewOffer(string offerCode)
    {
        LastOfferViewed = offerCode;
        LastOfferViewTime = GetCurrentServerTime();
        SaveData();
    }

    public void OnBuyOffer(string offerCode)
    {
    }

    public void SaveData()
    {
        PlayerPrefs.SetFloat("totalsessiontime", LifeTimeSessionTime);
        PlayerPrefs.SetString("lifetime-purchases", JMUtil.EncryptInt(LifeTimePurchases));
        PlayerPrefs.SetString("lifetime-adviews", JMUtil.EncryptInt(LifeTimeAdViews));
        PlayerPrefs.SetString("lifetime-extramoveadviews", JMUtil.EncryptInt(LifeTimeExtraMoveAdViews));
        PlayerPrefs.SetString("lifetime-promos", JMUtil.EncryptInt(LifeTimePromoCoins));
        PlayerPrefs.SetString("lifetime-spins", JMUtil.EncryptInt(LifeTimeFreeSpins));
        PlayerPrefs.SetString("lifetime-paidspins", JMUtil.EncryptInt(LifeTimePaidSpins));
        PlayerPrefs.SetString("lifetime-spinswins", JMUtil.EncryptInt(LifeTimeSpinWins));
        PlayerPrefs.SetString("lifetime-giftcoins", JMUtil.EncryptInt(LifeTimeGiftCoins));
        PlayerPrefs.SetString("lastspin", JMUtil.EncryptInt(LastFreeSpin));
        PlayerPrefs.SetString("SpinTimer", JMUtil.EncryptInt(Mathf.FloorToInt(SpinTimer)));
        PlayerPrefs.SetString("FreeReadySpins", JMUtil.EncryptInt(Mathf.FloorToInt(FreeReadySpins)));
        PlayerPrefs.SetString("lastoffer", LastOfferViewed);
        PlayerPrefs.SetString("lastoffer-time", JMUtil.EncryptInt(LastOfferViewTime));
        PlayerPrefs.Save();
    }

    public void OnCoinBuy(int coins)
    {
        int price = ShopManager.current.GetCoinsPrice(coins);
        LevelPurchases +=  price;
        LifeTimePurchases += price;
        SaveData();
    }

    public void OnAdView(bool extraMoves)
    {
        if(extraMoves)
            LifeTimeExtraMoveAdViews++;
        else
        LifeTimeAdViews++;

        SaveData();
    }

    public void OnPromoRedeem(int coins)
    {
        LifeTimePromoCoins += coins;
    }

    public void RegisterNotifications()
    {
                      
    }

    public void OnSpin(bool free)
    {
        if(free)
        {
            LifeTimeFreeSpins++;
            ResetSpinTimer();
            ScheduleNotification(GetTimeToNextSpin());
        }
        else
            LifeTimePaidSpins++;
    }

    public int GetCurrentServerTime()
    {
        return ServerTime + Mathf.FloorToInt(Time.realtimeSinceStartup) - ServerTimeSetAt;
    }

    public void SetServerTime(int _serverTime)
    {
        if(_serverTime > 1000000000)
        {
            ServerTime = _serverTime;
            ServerTimeSetAt = Mathf.FloorToInt(Time.realtimeSinceStartup);
        }
    }

    public void ResetSpinTimer()
    {
        LastFreeSpin = GetCurrentServerTime();
        SaveData();
    }

    public int GetTimeToNextSpin()
    {
        if(ServerTime == 0)
            return 24 * 3600 - 1;

        if (GetCurrentServerTime() - LastFreeSpin > (24 * 3600 - 1))
            return 0;
        int delta = (GetCurrentServerTime() - LastFreeSpin);

        int _return = (24 * 3600 - 1) - delta;
         
        return Mathf.Clamp(_return, 0 , 24 * 3600 -1);
    }

    public bool IsFreeSpinReady()
    {
        if(GetTimeToNextSpin() == 0 && IsFreeSpinInit())
            return true;

        return false;
    }

    public bool IsFreeSpinInit()
    {
        if(ServerTime == 0)
            return false;

        return true;
    }

    void CancelNotification()
    {
        int id = PlayerPrefs.GetInt("spin-notification", -1);
        if (id != -1)
        {
            PlayerPrefs.SetInt("spin-notification", -1);
        }
         
    }

    void ScheduleNotification(int seconds)
    {
        if (ServerTime == 0)
            return;
    }


   
}
