/*
 * Drives the main menu screen: it starts the shared managers and handles the play, settings,
 * connect, rate and like buttons, plus the popups raised when MyAdRotator reports loaded data.
 * IsFocused is the common gate: an open settings, update or gift window, or a play click in
 * progress, makes the button handlers, Escape and OnDataLoaded do nothing. Play closes the gate
 * panels and loads the next scene. The static _isReturning flag makes the next menu start with the
 * gates shut and then open them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Elreno.Adrotator;

public class MainMenu : MonoBehaviour 
{
    public static MainMenu current = null;

    public GameObject GrayBackground;
    public GameObject SettingsWindow;
    public GameObject UpdateWindow;
    public GameObject LikeButton;
    public GameObject GiftWindow;
    public Text GiftAmount;
    public GameObject PlayButton;
    public GameObject ConnectButton;
    public GameObject SettingsButton;
    public GameObject RateButton;
    public RectTransform LeftGate;
    public RectTransform RightGate;
    public GameObject[] EyeGlows;
    private bool _allowClick = true;
    /// <summary>
    /// Static, so it survives the scene change made by Play; once set, every later Start begins
    /// with the gates shut.
    /// </summary>
    private static bool _isReturning = false;
    private bool didLeftApp = false;

    void Awake()
    {        
        current = this;   
    }

	// Use this for initialization
	void Start () 
    {
        SessionManager.current.StartUp();
        SoundManager.current.StartUp();
        SocialManager.current.Init();

        if (SocialManager.current.IsLoggedIn())
            ConnectButton.SetActive(false);
        
        ShowLikeRateButton();

        if (_isReturning)
        {
            // Puts the gates at the closed positions (left x 20, right x -20), the bounds
            // CloseGates stops at, before OpenGates slides them apart.
            Vector2 _closePos = LeftGate.anchoredPosition;
            _closePos.x = 20;
            LeftGate.anchoredPosition = _closePos;
            _closePos.x = -20;
            RightGate.anchoredPosition = _closePos;
            StartCoroutine(WindowManager.current.OpenGates(LeftGate, RightGate));
        }

        // Unsubscribed in OnDisable, so a disabled menu stops receiving loads.
        MyAdRotator.current.OnLoaded += this.OnDataLoaded;
	}

    private void OnDisable()
    {
        MyAdRotator.current.OnLoaded -= this.OnDataLoaded;
    }

    private void ShowLikeRateButton()
    {
        // Rate is offered only once the player has reached level 10 and has not yet rated; e.g.
        // last unlocked level 12 and unrated shows Rate, while level 9 shows Like.
        if (RateUs.IsRated() || ScoreManager.instance().GetLastUnlockedLevel() < 10)
        {
            LikeButton.SetActive(true);
            RateButton.SetActive(false);
        }
        else
        {
            LikeButton.SetActive(false);
            RateButton.SetActive(true);
        }
    }

    /// <summary>
    /// Records that the app lost focus, which _OnLikeClicked reads to tell whether the native page
    /// opened.
    /// </summary>
    private void OnApplicationPause(bool inIsPause)
    {
        if (inIsPause == true)
        {
            didLeftApp = true;
        }
    }

    public void OnDataLoaded()
    {
        // When unfocused, the gift text is left in place and nothing is shown.
        if (!IsFocused())
            return;

        if (MyAdRotator.current.NewVersionAvailable == true)
        {
            UpdateWindow.SetActive(true);

            SettingsWindow.SetActive(false);
            LikeButton.SetActive(false);
            PlayButton.SetActive(false);
            ConnectButton.SetActive(false);
            SettingsButton.SetActive(false);
            RateButton.SetActive(false);

            SoundManager.current.PlayBuyCoinSound();
        }

        // If the update window just opened, IsFocused is false so OnGiftReceived returns early,
        // yet the gift text is still cleared below and that gift is not shown.
        if (MyAdRotator.current.GiftBox != string.Empty)
        {
            int _coins = 0;
            int.TryParse(MyAdRotator.current.GiftBox, out _coins);

            if (_coins > 0)
            {
                OnGiftReceived(_coins);
            }
         
            // Cleared whether or not the text parsed to a positive number, so each gift text is
            // handled once.
            MyAdRotator.current.GiftBox = string.Empty;           
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (IsFocused() == false)
            return;

		if (Input.GetKeyDown(KeyCode.Escape))
        {
            MyAdRotator.current.ShutDown();
            Application.Quit();
		}
	}

    private bool IsFocused()
    {
        if (SettingsWindow.activeSelf == true || _allowClick == false || UpdateWindow.activeSelf == true || GiftWindow.activeSelf == true)
            return false;
        return true;
    }

    public void OnGiftReceived(int amount)
    {
        if (IsFocused() == false)
            return;

        SoundManager.current.PlaySound(SoundManager.current.BuyItemSuccessSound);
        GiftAmount.text = "x" + amount;
        GiftWindow.SetActive(true);

        GrayBackground.SetActive(true);
        PlayButton.SetActive(false);
        ConnectButton.SetActive(false);
        SettingsButton.SetActive(false);
        RateButton.SetActive(false);
        LikeButton.SetActive(false);
    }

    public void OnRateClick()
    {
        if (IsFocused() == false)
            return;

        RateUs.OnRate();
        Application.OpenURL(URLManager.GetUpdateURL());

        SoundManager.current.PlayClickSound();
    }

    public void OnSettingsClick()
    {
        if (IsFocused() == false)
            return;

        LikeButton.SetActive(false);
        PlayButton.SetActive(false);
        ConnectButton.SetActive(false);
        SettingsButton.SetActive(false);
        RateButton.SetActive(false);

        SoundManager.current.PlayClickSound();
        GrayBackground.SetActive(true);

        SettingsWindow.SetActive(true);
    }

    /// <summary>
    /// No focus check here: SettingsWindow.Close calls this while the settings window is still
    /// active, which would make IsFocused false.
    /// </summary>
    public void OnSettingsClose()
    {
        PlayButton.SetActive(true);
        ShowLikeRateButton();

        if (!SocialManager.current.IsLoggedIn())
        {
            ConnectButton.SetActive(true);
        }

        SettingsButton.SetActive(true);
        GrayBackground.SetActive(false);
    }

    public void OnPlayClick()
    {
        if (IsFocused() == false)
            return;

        // Stays false for the rest of this scene, so Play cannot start twice.
        _allowClick = false;
        SoundManager.current.PlayClickSound();
        StartCoroutine(_OnPlayClick());
    }

    private IEnumerator _OnPlayClick()
    {
        SoundManager.current.PlayIdolHorrorSound();

        for (int i = 0; i < EyeGlows.Length; i++)
        {
            EyeGlows[i].SetActive(true);
        }

        yield return new WaitForSeconds(0.2f);

        yield return new WaitForSeconds(1.0f);

        // Waits for the gates to finish closing before setting _isReturning and loading a scene.
        yield return StartCoroutine(WindowManager.current.CloseGates(LeftGate, RightGate));
        _isReturning = true;

        // With only level 1 unlocked, the player goes straight into level 1 of chapter 0;
        // otherwise the Chapters scene loads.
        if (ScoreManager.instance().GetLastUnlockedLevel() == 1)
        {
            LevelFactory.CurrentLevel = 1;
            LevelFactory.CurrentChapter = 0;
            SceneManager.LoadSceneAsync("GameLevel");
        }
        else
        {
            SceneManager.LoadSceneAsync("Chapters");
        }
        yield return null;
    }

    public void OnConnectClick()
    {
        if (IsFocused() == false)
            return;
        
        SoundManager.current.PlayClickSound();
        // The callback sets the button from the login result, showing it again when login fails.
        SocialManager.current.Login(delegate (bool isConnected) 
            {
                if (isConnected == true)
                    ConnectButton.SetActive(false);
                else
                    ConnectButton.SetActive(true);
            });
    }

    public void OnLikeClick()
    {
        if (IsFocused() == false)
            return;

        StartCoroutine(_OnLikeClicked());
    }

    private IEnumerator _OnLikeClicked()
    {
        SoundManager.current.PlayClickSound();

        // Reset before opening the link, so only a pause caused by this open counts.
        didLeftApp = false;

        Application.OpenURL(URLManager.FacebookPageNativeURL);

        yield return new WaitForSeconds(1.0f);

        // No pause within one second leads to opening the web page instead.
        if (didLeftApp == false)
        {
            Application.OpenURL(URLManager.FacebookPageURL);
        }

        yield return null;
    }
}
