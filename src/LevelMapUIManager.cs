/*
 * Runs the level map HUD: the coin counter, the free-spin countdown, the shop and daily-spin
 * windows, and a rewarded video ad button. Opening a window disables map movement, zooms the main
 * camera in and instantiates a prefab from Resources under the camera. It then waits until that
 * object is destroyed, zooms back out and restores the UI. When an ad rotator exists, ad polling
 * runs once a second from Start; a watched video adds up to five coins, and allowFetchAd pauses
 * polling until the reward animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelMapUIManager : MonoBehaviour
{
    #region Members

    public static LevelMapUIManager current;

    public GameObject UICanvas;
    public GameObject CoinsCounter, CoinsCounterText;
    public GameObject SpinTimer;
    public GameObject ConnectionErrorObj;
    public Text SpinTimerText;    
    public GameObject AddFriendsButton;
    public GameObject DailySpinIconObj, ShopIconObj;

    private float LastVideoAdRequestTime;    
    public GameObject ViewAdButton;
    public GameObject[] ViewAdCoins; 

    private float VideoAdRequestInterval = 5f;
    private bool allowFetchAd = true;
    public GameObject ReturnButton;

    public GameObject LevelUnlockEffect; //Particle effect of level unlock    
    #endregion

    #region UI Functions

    // Use this for initialization
    void Awake()
    {
        current = this;
        CoinsCounterText.GetComponent<Text>().text = Mathf.Clamp(ShopManager.current.GetCoins(), 0, 999999).ToString();
        if (Elreno.Adrotator.MyAdRotator.current != null)
            DailySpinIconObj.SetActive(true);
    }

    void Start()
    {
        ConnectionErrorObj.SetActive(false);
        if (Elreno.Adrotator.MyAdRotator.current != null)
            InvokeRepeating("CheckVideoAds", 0.5f, 1f);
    }

    void Update()
    {
        if (!SessionManager.current.IsFreeSpinInit())
        {
            SpinTimerText.text = string.Empty;
            return;
        }


        if (SessionManager.current.IsFreeSpinReady())
        {
            SpinTimerText.text = " Ready";
        }
        else
        {
            // For example, 3725 seconds shows as 01:02:05.
            System.TimeSpan t = System.TimeSpan.FromSeconds(SessionManager.current.GetTimeToNextSpin());
            SpinTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                    t.Hours,
                    t.Minutes,
                    t.Seconds);
        }
    }

    #endregion

    #region UI Content

    public void OnAddFriendsClick()
    {
        if (!Shop.IsShopActive)
            SocialManager.current.Invite();
    }

    public void OpenShop()
    {
        if (!Shop.IsShopActive)
            StartCoroutine(_OpenShop());   
    }
   
    private IEnumerator _OpenShop()
    {
        SoundManager.current.PlayClickSound();
        UICanvas.SetActive(false);
        // Disabling LevelMapMove stops touches from panning or zooming the map while the window is
        // open.
        GetComponent<LevelMapMove>().enabled = false;

        float originalZoom = Camera.main.orthographicSize; 
        // Shrinks the size by 0.4 per frame down to 5, so a size of 16 takes 28 frames. The window
        // is then sized and placed from that zoomed-in value.
        while (Camera.main.orthographicSize > 5f)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - 0.4f, 5f, 30f);
            yield return null;
        }

        GameObject ShopPrefab = (GameObject)Resources.Load("Shop");
        GameObject shopInstanceObject = Instantiate(ShopPrefab);

        shopInstanceObject.GetComponent<DroppingWindow>().HideYPositionMargin = 20f;
        shopInstanceObject.GetComponent<DroppingWindow>().CalculateHideMargin();
        shopInstanceObject.GetComponent<DroppingWindow>().gravity = new Vector3(0f, -Camera.main.orthographicSize * 3, 0f);
        shopInstanceObject.transform.parent = Camera.main.transform;
        // At size 5 the scale is 0.8, and the window starts 10 units above the camera centre and
        // 12 in front, falling under a gravity of -15.
        shopInstanceObject.transform.localScale = new Vector3(0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1f);
        shopInstanceObject.transform.localPosition = new Vector3(0f, Camera.main.orthographicSize * 2, 12f);
        

        // Unity's destroyed-object check ends this loop once the window destroys itself.
        while (shopInstanceObject)
            yield return null;

        while (Camera.main.orthographicSize < originalZoom)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + 0.4f, 5f, 30f);
            yield return null;
        }
        GetComponent<LevelMapMove>().enabled = true;
        // Refreshed because purchases in the shop may have changed the balance.
        CoinsCounterText.GetComponent<Text>().text = ShopManager.current.GetCoins().ToString();
        UICanvas.SetActive(true);
        yield return null;
    }

    public void OpenSpin()
    {
        StartCoroutine(_OpenDailySpin());
    }

    private IEnumerator _OpenDailySpin()
    {
        SoundManager.current.PlayClickSound();

        // Without an initialised free spin, the connection error shows instead of the timer.
        if (!SessionManager.current.IsFreeSpinInit())
        {
            ConnectionErrorObj.SetActive(true);
            SpinTimer.SetActive(false);
        }
        else
        {
            SpinTimer.SetActive(true);
        }

        ReturnButton.SetActive(false);
        AddFriendsButton.SetActive(false);
        ShopIconObj.SetActive(false);
        DailySpinIconObj.SetActive(false);
        ViewAdButton.SetActive(false);

        GetComponent<LevelMapMove>().enabled = false;

        RectTransform cointRect = CoinsCounter.GetComponent<RectTransform>();
        Vector2 coinRectDefPos = cointRect.anchoredPosition;
        // The coin counter moves to a fixed anchored spot for the spin view and goes back to
        // coinRectDefPos at the end.
        cointRect.anchoredPosition = new Vector2(300f, -50f);

        float originalZoom = Camera.main.orthographicSize;
        while (Camera.main.orthographicSize > 5f)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize - 0.4f, 5f, 30f);
            yield return null;
        }

        GameObject spinInstanceObject = Instantiate(Resources.Load("DailySpin") as GameObject);

        spinInstanceObject.GetComponent<DroppingWindow>().HideYPositionMargin = 14f;
        spinInstanceObject.GetComponent<DroppingWindow>().CalculateHideMargin();
        spinInstanceObject.GetComponent<DroppingWindow>().gravity = new Vector3(0f, -Camera.main.orthographicSize * 3, 0f);
        spinInstanceObject.transform.parent = Camera.main.transform;
        spinInstanceObject.transform.localScale = new Vector3(0.16f * Camera.main.orthographicSize, 0.16f * Camera.main.orthographicSize, 1f);
        // Starts three sizes above the camera centre, which is 15 units at size 5, higher than the
        // shop window.
        spinInstanceObject.transform.localPosition = new Vector3(0f, Camera.main.orthographicSize * 3, 12f);
        spinInstanceObject.GetComponent<DailySpin>().DropBoard();
        yield return new WaitForSeconds(1.0f);
        SessionManager.current.RegisterNotifications();

        while (spinInstanceObject)
            yield return null;

        while (Camera.main.orthographicSize < originalZoom)
        {
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + 0.4f, 5f, 30f);
            yield return null;
        }
        GetComponent<LevelMapMove>().enabled = true;
        CoinsCounterText.GetComponent<Text>().text = ShopManager.current.GetCoins().ToString();
        ReturnButton.SetActive(true);
        ShopIconObj.SetActive(true);
        DailySpinIconObj.SetActive(true);
        // SpinTimer and ConnectionErrorObj are both hidden, whichever was shown. ViewAdButton
        // stays hidden until a later poll finds a loaded video.
        SpinTimer.SetActive(false);
        ConnectionErrorObj.SetActive(false);
        AddFriendsButton.SetActive(true);

        cointRect.anchoredPosition = coinRectDefPos;
        yield return null;
    }


    public void ShowCoinsCount(int coinCount)
    {
        CoinsCounterText.GetComponent<Text>().text = Mathf.Clamp(coinCount, 0, 999999).ToString();
    }

    #endregion

    #region Video Ads

    public void PlayVideoAd()
    {
        // The button is hidden before playback, so it returns only through the reward animation or
        // a later poll.
        if (Elreno.Adrotator.MyAdRotator.current != null &&
            Elreno.Adrotator.MyAdRotator.current.gameObject != null &&
            Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded())
        {
            ViewAdButton.SetActive(false);
            StartCoroutine(_PlayVideoAd());
        }
    }

    private IEnumerator _PlayVideoAd()
    {
        // Waits for the rotator's ShowVideo coroutine to finish, then grants the reward only if
        // VideoAdWatched is set.
        yield return StartCoroutine(Elreno.Adrotator.MyAdRotator.current.ShowVideo());
        if (Elreno.Adrotator.MyAdRotator.current.VideoAdWatched)
            OnViewAdCompleted();
    }

    /// <summary>
    /// Called every second by InvokeRepeating from Start, and skipped entirely while a reward
    /// animation runs.
    /// </summary>
    private void CheckVideoAds()
    {
        if (!allowFetchAd)
            return;

        if (Elreno.Adrotator.MyAdRotator.current != null &&
            Elreno.Adrotator.MyAdRotator.current.gameObject != null)
        {
            if (Elreno.Adrotator.MyAdRotator.current.IsVideoLoaded()) //Check if video is ready
            {
                if (!DailySpin.IsDailySpinActive) //Don't display video while Daily Spin panel is active
                {
                    // Skipping an already visible button keeps repeated polls from restarting its
                    // fade-in.
                    if (!ViewAdButton.activeInHierarchy)
                        StartCoroutine(OnVideoAdsReady()); //Show "watch video ad" button and animation
                }
            }
            else //Request Video
            {
                ViewAdButton.SetActive(false); //Disable / hide video button while video is not ready
                bool requestVideo = false;
                 
                // Covers the first request even when Time.time is still under the five-second
                // interval.
                if (LastVideoAdRequestTime == 0f) //First request only
                {
                    requestVideo = true;
                }   
                // For example, after a request at 12.5 s the polls up to 17.5 s skip, and the poll
                // at 18.5 s requests again.
                if (LastVideoAdRequestTime < Time.time - VideoAdRequestInterval)
                {
                    requestVideo = true;
                }   

                if (requestVideo) //request the video
                {
                    Elreno.Adrotator.MyAdRotator.current.RequestVideo(); //request video
                    LastVideoAdRequestTime = Time.time;
                }
            }
        }
    }
      

    /// <summary>
    /// Fades the button in over 20 frames, with alpha rising from 0 to 0.95 in steps of 0.05, then
    /// sets it fully opaque.
    /// </summary>
    private IEnumerator OnVideoAdsReady()
    {
        CanvasRenderer viewAdRenderer = ViewAdButton.GetComponent<CanvasRenderer>();
        viewAdRenderer.SetAlpha(0f);
        ViewAdButton.SetActive(true);

        for (int i = 0; i < 20; i++)
        {            
            viewAdRenderer.SetAlpha(i * 0.05f);
            yield return null;
        }
        viewAdRenderer.SetAlpha(1f);
    }

    public void OnViewAdCompleted()
    {
        // Stops ad polling until _OnViewAdCompleted ends, so polls cannot hide or fade in the
        // button during the reward.
        allowFetchAd = false;
        SessionManager.current.OnAdView(false);
        SocialManager.current.LogEvent(SocialManager.AppEventName.AdView, 1f, string.Empty);
        StartCoroutine(_OnViewAdCompleted());
    }

    private IEnumerator _OnViewAdCompleted()
    {
        if (Elreno.Adrotator.MyAdRotator.current != null && Elreno.Adrotator.ChartboostAds.current != null)
        {
            // Polls every 0.1 s until no Chartboost view is visible, but only when a Chartboost ad
            // component exists.
            while (ChartboostSDK.Chartboost.isAnyViewVisible()) //Wait for chartboost ad to close
                yield return new WaitForSeconds(0.1f);
        }

        int rewardCount = 5;

        // Caps the reward at the number of coin sprites, so the animation loop never indexes past
        // ViewAdCoins.
        if(rewardCount > ViewAdCoins.Length)
            rewardCount = ViewAdCoins.Length;

        ViewAdButton.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        SoundManager.current.PlayItemRevealSound(0);        
        yield return new WaitForSeconds(0.1f);

        CanvasRenderer viewAdRenderer = ViewAdButton.GetComponent<CanvasRenderer>();
        viewAdRenderer.SetAlpha(1f);

        yield return new WaitForSeconds(0.1f);

        SoundManager.current.PlaySound(SoundManager.current.BuyItemSuccessSound);
        // The whole reward is added to the balance at once. coins holds the balance from before
        // the reward, and the counter text counts it up by one per animated coin.
        int coins = ShopManager.current.GetCoins();
        ShopManager.current.AddCoins(rewardCount);
        // Treats the button's transform position as a screen point to place the unlock effect in
        // the world at z -1.
        Vector3 pos = Camera.main.ScreenToWorldPoint(ViewAdButton.transform.position);
        pos.z = -1f;
        LevelUnlockEffect.transform.position = pos;                
        LevelUnlockEffect.SetActive(true);

        for(int coinIndex = 0; coinIndex < rewardCount ; coinIndex++)
        {           
            ViewAdCoins[coinIndex].SetActive(true);
            
            // Each coin travels from the button toward the counter over 15 frames. i / 15 reaches
            // only 14/15, so the last drawn step stops just short of the counter.
            for (int i = 0; i < 15; i++)
            {
                ViewAdCoins[coinIndex].transform.position = Vector3.Lerp(ViewAdButton.transform.position, CoinsCounter.transform.position, i/ 15f);
                // The button loses 0.05 alpha per frame, so starting from 1 it reaches 0 after 20
                // frames, during the second coin.
                viewAdRenderer.SetAlpha(viewAdRenderer.GetAlpha() - 0.05f);
                yield return null;
            }
            ViewAdCoins[coinIndex].SetActive(false);
            coins++;
            CoinsCounterText.GetComponent<Text>().text = coins.ToString();
            yield return null;
          
        }

        // Polling resumes only here, and the next poll decides whether the button shows again.
        ViewAdButton.SetActive(false);
        allowFetchAd = true; 
        yield return null;
    }

    #endregion
}
