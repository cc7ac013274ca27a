/*
 * Connects the game to the Facebook SDK and to a game web API. It initializes the SDK, logs the
 * player in and out, loads the player's profile and picture, shares and invites, logs app events,
 * and posts progress snapshots as WWW forms. One lazily created instance, reached through current,
 * holds all of this state and survives scene loads. After a login, OnLoggedIn fetches the profile
 * and then LoadUsersData posts a login request. The replies to that request and to each progress
 * save go through ParseUserData, which updates friend scores, restores progress, sets server time
 * and redeems gifts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;

/// <summary>
/// Holds one friend's data. ParseUserData fills level, stars, score and achievements from
/// friendscore records. LoadProfilePicture fills picture and pictureLoaded when the picture id
/// matches userid.
/// </summary>
public class FacbeookFriend
{
    public string userid;
    public string name;
    public Sprite picture;
    public bool pictureLoaded;
    public bool installed;
    public bool shared;
    public int level;
    public int stars;
    public int score;
    public int achievements;

    /// <summary>
    /// A new friend starts with no picture, shared false and zeroed stats until a server reply
    /// matches its userid.
    /// </summary>
    public FacbeookFriend(string id,string friendName,bool hasInstalled)
    {
        userid=id;
        name=friendName;
        installed=hasInstalled;
        shared=false;
        level=0;
        stars=0;
        score=0;
        achievements=0;
    }

}

public class SocialManager : MonoBehaviour
{

    public delegate void ConnectionHandler(bool result);
    public static int[] BoosterUnlockLevels={3,8,12,16,23};
    string APIURL="https://www.elreno.example/junglemash/server/api.php";
    string InviteLink="https://www.elreno.example/junglemash/opengraph/invites.php";
    string LogoLink="https://www.elreno.example/junglemash/images/logo.jpg";
    /// <summary>
    /// Starts true, so Init calls FB.Init on its first call whatever the saved login flag says.
    /// </summary>
    bool AutoInitFacebook=true;

    /// <summary>
    /// Prefixed or appended to request values before MD5 hashing in the form posts, and used to
    /// verify the time and giftbox records in replies.
    /// </summary>
    string secret="YOUR_API_SECRET";

    public static SocialManager _current;
    /// <summary>
    /// Used as both width and height when building the profile picture URL, so pictures are
    /// requested square.
    /// </summary>
    int pictureWidth=128;
    /// <summary>
    /// Set only after an SDK init callback runs; IsLoggedIn and LogEvent treat the SDK as
    /// unavailable until then.
    /// </summary>
    bool IsFacebookInit=false;
    /// <summary>
    /// Guards Init so FB.Init is requested at most once through it; later Init calls take the
    /// direct data-load branch.
    /// </summary>
    bool IsInitCalled=false;

    
    public Sprite MyPicture=null;
    public string MyName=string.Empty;
    public string MyGender=string.Empty;
    public string MyLocale=string.Empty;
    public float LastStoryPublishTime;

    public enum AppEventName {Purchase, CoinSpend, AdView, AchievedLevel, RateGame}



    /// <summary>
    /// Matched by userid in ParseUserData and LoadProfilePicture, which only update existing
    /// entries and never add friends. Its ids also go into every login and save request. Logout
    /// replaces it with an empty list.
    /// </summary>
    public List<FacbeookFriend> friends=new List<FacbeookFriend>();

    public static SocialManager current
    {
        get
        {
            // If _current is null then instantiate the SocialManager GameObject and get the SocialManager script from it.
            if(_current==null)
            {
                // Expects a prefab named SocialManager in a Resources folder that carries this
                // component. If the prefab is missing, the cast or the GetComponent result fails
                // here.
                GameObject temp=(GameObject)Instantiate(Resources.Load("SocialManager"));
                _current=temp.GetComponent<SocialManager>();
                DontDestroyOnLoad(temp); // Makes the objects we created persist between level loads
                // The flag is written by OnLoggedIn, so a player who logged in during an earlier
                // run gets SDK auto-init on the next launch.
                if (PlayerPrefs.GetString("FacebookLogin", "no")=="yes")
                {
                    _current.AutoInitFacebook=true;
                }
            }


            // Return the singleton
            return _current;
        }
       
    }

    /// <summary>
    /// On the first call with auto-init on, the component is disabled until OnInitComplete
    /// re-enables it, and that callback also loads data. Otherwise the server login request starts
    /// at once, without waiting for the SDK.
    /// </summary>
    public void Init()
    {
        if (AutoInitFacebook && !IsInitCalled)
        {
            enabled=false;
            FB.Init(OnInitComplete, OnHideUnity, null);
            IsInitCalled=true;
        }
        else
        {
            StartCoroutine(LoadUsersData());
            OnDataLoaded();
        }
    }

    void OnDataLoaded()
    {
       
        if (MainMenu.current!=null && MainMenu.current.gameObject)
        {
        }
    }

    /// <summary>
    /// True once any login has succeeded on this device, because OnLoggedIn stores FacebookReward
    /// as 1 and nothing here clears it.
    /// </summary>
    public bool IsLoginRewarded()
    {
        if (PlayerPrefs.GetInt("FacebookReward", 0)==1)
        {
            return true;
        }
        else return false;

    }

    /// <summary>
    /// Returns an empty string while logged out or before init. The form posts still send that
    /// empty token, so the server requests also run for guests.
    /// </summary>
    public string GetAccessToken()
    {
        if (IsLoggedIn())
        {
            return AccessToken.CurrentAccessToken.TokenString;
        }
        return string.Empty;
    }

    /// <summary>
    /// The callback gets true only after OnLoggedIn has started the profile fetch. If the SDK is
    /// logged in already, the callback runs at once. Otherwise it runs from the read-permission
    /// login reply. If the SDK is not initialized, init runs first and then the login.
    /// </summary>
    public void Login(SocialManager.ConnectionHandler callback)
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                OnLoggedIn();
                callback(true);
            }
            else
            {
                var perms = new List<string>(){"public_profile", "email","user_friends"};
                FB.LogInWithReadPermissions(perms, result=>
                {
                    if (FB.IsLoggedIn)
                    {
                        OnLoggedIn();
                        callback(true);    
                    }
                    else
                    {
                        callback(false);
                    }

                });

            }
        }
        else
        {
            
            FB.Init(()=>{
                // Must be set here as well as in OnInitComplete. Otherwise IsLoggedIn, GetFBUserId
                // and GetAccessToken stay false or empty after this login path.
                IsFacebookInit=true;
                var perms = new List<string>(){"public_profile", "email","user_friends"};
                FB.LogInWithReadPermissions(perms, result=>
                {
                    if (FB.IsLoggedIn)
                    {
                        OnLoggedIn();
                        callback(true);    
                    }
                    else
                    {
                        callback(false);
                    }

                });
            }, OnHideUnity, null);
        }
    }

    public void Logout()
    {
        // The token is read before FB.LogOut. Once the SDK is logged out, IsLoggedIn is false and
        // GetAccessToken would return an empty string.
        string token=GetAccessToken();
        if (IsLoggedIn())
        {
            FB.LogOut();
            StartCoroutine(_Logout(token));
        }
    }


    /// <summary>
    /// Posts a logout action hashed as MD5(secret + token). It clears the local name, picture and
    /// friend list only after the reply and a further half-second wait.
    /// </summary>
    IEnumerator _Logout(string _token)
    {
        WWWForm form=new WWWForm();
        form.AddField("action", "logout");
        form.AddField("hash", JMUtil.MD5(secret+_token));
        form.AddField("token", _token);

        WWW www = new WWW(APIURL, form);
        yield return www;
        yield return new WaitForSeconds(0.5f);
        
        MyPicture=null;
		MyName=string.Empty;
		friends=new List<FacbeookFriend>();

        www.Dispose();
    }

    public string GetFBUserId()
    {
        if (IsLoggedIn())
        {
            return AccessToken.CurrentAccessToken.UserId;
        }
        return string.Empty;
    }



    /// <summary>
    /// Reports the level number as the value of an AchievedLevel app event. The stars and score
    /// arguments do not reach the call.
    /// </summary>
    public void PublishLevelCompleteAction(int levelNumber, int stars, int score)
    {
            LogEvent(AppEventName.AchievedLevel, levelNumber, string.Empty);
    }

    /// <summary>
    /// Leaderboards are pushed to the cloud first. Then the coroutine posts the level result and
    /// lifetime stats to the API.
    /// </summary>
    public void SaveLevelProgress(int levelNumber, int stars, int score, int prescore, int moves, int seconds, bool result, string reason)
    {
        if (Leaderboards.current!=null)
        {
            Leaderboards.current.SaveToCloud();
        }
        StartCoroutine(_SaveLevelProgress(levelNumber, stars, score, prescore, moves, seconds, result, reason));
    }

    IEnumerator _SaveLevelProgress(int levelNumber, int stars, int score, int prescore, int moves, int seconds, bool result, string reason)
    {

        // Everything up to the first yield runs inside StartCoroutine, so these values describe
        // the state at the moment SaveLevelProgress was called.
        string token=GetAccessToken();
        int resultCode=0;
        // Result code: 1 for a win, 2 for a loss whose reason is "restart", 0 for any other loss.
        if (result)
            resultCode=1;
        else if (reason=="restart")
            resultCode=2;
        

        int lastLevel=ScoreManager.instance().GetLastUnlockedLevel();
        int totalStars=ScoreManager.instance().GetTotalCollectedStars();
        int totalScore=ScoreManager.instance().GetTotalScore();

        int totalSpent=SessionManager.current.LifeTimePurchases;
        int totalCoins=ShopManager.current.GetCoins();
        int totalAdViews=SessionManager.current.LifeTimeAdViews;
        int totalSessions=SessionManager.current.LifeTimeSessions;
        int sessionTime=Mathf.FloorToInt(SessionManager.current.LifeTimeSessionTime);
        string progressData=ScoreManager.instance().GetProgressData();

        WWWForm form=new WWWForm();
        form.AddField("action", "saveprogress");
        // A fresh 12-character salt per request. ParseUserData needs the same salt to check
        // giftbox records in this request's reply.
        string salt=JMUtil.GenerateUniqueId(12);
        form.AddField("salt", salt);
        // The values are concatenated as text with no separators, in this exact order. Changing
        // the order or the set of values changes the hash. It differs in order and in content from
        // the login hash in LoadUsersData.
        form.AddField("hash", JMUtil.MD5(secret+token+levelNumber+lastLevel+stars+totalStars+score+totalScore+totalCoins+totalSpent+totalAdViews+sessionTime+totalSessions));
        form.AddField("token", token);
        form.AddField("version", LevelFactory.version);
        form.AddField("platform", JMUtil.GetPlatformTitle());
        form.AddField("jmid", JMUtil.GetDeviceId());
        form.AddField("advertid", JMUtil.GetAdvertisingId());
        form.AddField("vendorid", JMUtil.GetVendorId());


        form.AddField("level", levelNumber);
        form.AddField("lastlevel", lastLevel);
        form.AddField("stars", stars);
        form.AddField("totalstars", totalStars);
        form.AddField("score", score);
        form.AddField("prescore", prescore);
        form.AddField("totalscore", totalScore);
        form.AddField("moves", moves);
        form.AddField("seconds", seconds);
        form.AddField("reason", reason);
        form.AddField("result", resultCode);
        form.AddField("totalspent", totalSpent);
        form.AddField("adviews", totalAdViews);
        form.AddField("extramoveadviews", SessionManager.current.LifeTimeExtraMoveAdViews);
        form.AddField("coins", totalCoins);
        form.AddField("giftcoins", SessionManager.current.LifeTimeGiftCoins);
        form.AddField("sessiontime", sessionTime);
        form.AddField("sessions", totalSessions);
        form.AddField("progress", progressData);
        // A separate signature over the progress blob alone, with the secret appended after the
        // data rather than put before it.
        form.AddField("progresssign", JMUtil.MD5(progressData+secret));


        form.AddField("booster1", SessionManager.current.Booster1Use);
        form.AddField("booster2", SessionManager.current.Booster2Use);
        form.AddField("booster3", SessionManager.current.Booster3Use);
        form.AddField("booster4", SessionManager.current.Booster4Use);
        form.AddField("booster5", SessionManager.current.Booster5Use);
        form.AddField("extramoves", SessionManager.current.ExtraMovesBought);
        form.AddField("purchases", SessionManager.current.LevelPurchases);
        form.AddField("promos", SessionManager.current.LifeTimePromoCoins);
        form.AddField("freespins", SessionManager.current.LifeTimeFreeSpins);
        form.AddField("paidspins", SessionManager.current.LifeTimePaidSpins);
        form.AddField("spinwins", SessionManager.current.LifeTimeSpinWins);


        if (SessionManager.current.LevelBoosterUsed)
        {
            form.AddField("boosterused", "yes");
        }
        else
        {
            form.AddField("boosterused", "no");
        }

        // Level config fields are sent only when GameManager has a current level. Otherwise the
        // request goes out without them.
        Level _level=GameManager.current.getLevel();
        if (_level!=null)
        {
            form.AddField("configversion", _level.ConfigVersion);
            form.AddField("levelmoves", _level.DefaultMoves);
            form.AddField("configmoves", _level.MaxMoves);
            form.AddField("levelscore2", _level.DefaultScore2);
            form.AddField("levelscore3", _level.DefaultScore3);
            form.AddField("levelphase", _level.DefaultBomPhase);
            form.AddField("configscore2", _level.Score2Star);
            form.AddField("configscore3", _level.Score3Star);
            form.AddField("configphase", _level.BombPhase);
        }

        form.AddField("width", Screen.width);
        form.AddField("height", Screen.height);
        form.AddField("memory", SystemInfo.systemMemorySize);
        form.AddField("gpu", SystemInfo.graphicsMemorySize);

        // Builds a comma list with a trailing comma. Friends "a" and "b" give "a,b,", and no
        // friends give an empty string.
        string friendIds=string.Empty;
		for(int f=0;f<friends.Count;f++)
		{
            friendIds+=(friends[f].userid+",");
		}
        form.AddField("friends", friendIds);
		

        WWW www = new WWW(APIURL, form);
        yield return www;
        // A failed or empty reply is dropped without retry. Only a non-empty, error-free body is
        // parsed.
        if (www.error != null || www.text == string.Empty)
        {
            www.Dispose();
        }
        else
        {
            ParseUserData(www.text, salt);
            www.Dispose();
        }

        // Level override data is reloaded after every save, whether or not the reply was parsed.
        if (LevelOverrideManager.current!=null)
        {
            LevelOverrideManager.current.LoadData();
        }

        yield return null;
    }




    /// <summary>
    /// Logs in if needed, then shares a feed post whose link carries this user's id as challenger,
    /// or "guest" if the SDK reports no login, with ref=invite. The share result is ignored.
    /// </summary>
    public void LevelCompleteShare(int levelNumber)
    {
        Login((isConnected)=>{

            if (isConnected)
            {


                FB.FeedShare( 
                friendId: string.Empty,
                link: new Uri(InviteLink+"/?challenger="+(FB.IsLoggedIn?GetFBUserId():"guest")+"&ref=invite&platform="+JMUtil.GetPlatformTitle()),
                linkName: "I just completed level "+levelNumber+" in Jewel Mash!",
                linkCaption: "Can you beat my score?",
                linkDescription: "Come and play Jewel Mash with me.",
                picture: new Uri(LogoLink),
                mediaSource: string.Empty,
                callback: result=>{
                });


            }
            
            
        });
    }


    /// <summary>
    /// Reports a login only after an init callback from this class has run, even if the SDK is
    /// already logged in.
    /// </summary>
    public bool IsLoggedIn()
    {
        if (!IsFacebookInit) return false;
        return FB.IsLoggedIn;
    }



    /// <summary>
    /// Re-enables the component that Init disabled. A logged-in player goes through OnLoggedIn,
    /// which ends by loading user data. Otherwise user data is loaded right away as a guest.
    /// </summary>
    void OnInitComplete()
    {
        enabled=true;
        IsFacebookInit=true;
        if (FB.IsLoggedIn)
        {
            OnLoggedIn();
        }
        else
        {
            StartCoroutine(LoadUsersData());
        }
        OnDataLoaded();
    }

    /// <summary>
    /// Freezes game time while the SDK hides the game, for example behind a login or share dialog,
    /// and restores normal speed when it is shown again.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale=0;
        }
        else
        {
            Time.timeScale=1;
        }
    }

    /// <summary>
    /// Stores both login flags before the profile query. The query asks for up to 20 friends, but
    /// the callback reads only name, gender and locale. The server login request starts whether the
    /// query succeeds or fails.
    /// </summary>
    void OnLoggedIn()
    {
        PlayerPrefs.SetString("FacebookLogin", "yes");
        PlayerPrefs.SetInt("FacebookReward", 1);
        PlayerPrefs.Save();
        string meQueryString = "/me?fields=id,name,first_name,gender,locale,friends.limit(20).fields(first_name,id,installed)";
        FB.API(meQueryString, HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                if (result.RawResult!=string.Empty)
                {


                    Dictionary<string, string> profile= JMUtil.DeserializeJSONProfile(result.RawResult);
                    
                    
                    if (profile.ContainsKey("name"))
                        MyName=profile["name"];

                    if (profile.ContainsKey("gender"))
                        MyGender=profile["gender"];

                    if (profile.ContainsKey("locale"))
                        MyLocale=profile["locale"];

                    // GetFBUserId is also the id LoadProfilePicture compares against, so this
                    // picture goes to MyPicture.
                    StartCoroutine(LoadProfilePicture(GetFBUserId()));

                }

                
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                LogError("Facebook get profile Error : "+result.Error + " query:"+meQueryString);
            }
            StartCoroutine(LoadUsersData());
        });

    }






    /// <summary>
    /// Downloads the picture at pictureWidth by pictureWidth. When the id is the logged-in user's,
    /// it sets MyPicture; otherwise it stores the sprite on every friend with that id. On a
    /// download error, nothing changes.
    /// </summary>
    IEnumerator LoadProfilePicture(string id)
    {
        string pictureUrl = JMUtil.GetPictureURL(id, pictureWidth, pictureWidth);

        WWW wwwPic = new WWW(pictureUrl);
        
        yield return wwwPic;
        if (wwwPic.error==null)
        {
            if (id==GetFBUserId())
            {
                // isFriend is false here, so the own picture goes through the crop path in
                // LoadFacebookSprite.
                MyPicture=LoadFacebookSprite(wwwPic.texture, false);
            }
            else
            {
                for (int e=0;e<friends.Count;e++)
                {
                    FacbeookFriend friend=friends[e];
                    if (friend.userid==id)
                    {
                        friend.picture=LoadFacebookSprite(wwwPic.texture, false);
                        friend.pictureLoaded=true;
                        friends[e]=friend;
                    }
                }
            }
        }
        wwwPic.Dispose();
    }
    
    



    /// <summary>
    /// Posts a login action with the device ids, lifetime stats, screen and memory info and the
    /// friend id list, and passes a successful reply to ParseUserData. Unlike the save request, an
    /// empty error string counts as no error here.
    /// </summary>
    IEnumerator LoadUsersData()
    {
        int lastLevel=ScoreManager.instance().GetLastUnlockedLevel();
        int totalStars=ScoreManager.instance().GetTotalCollectedStars();
        int totalScore=ScoreManager.instance().GetTotalScore();

        int totalSpent=SessionManager.current.LifeTimePurchases;
        int totalCoins=ShopManager.current.GetCoins();
        int totalAdViews=SessionManager.current.LifeTimeAdViews;
        int totalSessions=SessionManager.current.LifeTimeSessions;
        int sessionTime=Mathf.FloorToInt(SessionManager.current.LifeTimeSessionTime);

        string token=GetAccessToken();


        WWWForm form=new WWWForm();
        form.AddField("action", "login");
        string salt=JMUtil.GenerateUniqueId(12);
        form.AddField("salt", salt);

        form.AddField("token", token);
        form.AddField("version", LevelFactory.version);
        form.AddField("platform", JMUtil.GetPlatformTitle());
        form.AddField("jmid", JMUtil.GetDeviceId());
        form.AddField("advertid", JMUtil.GetAdvertisingId());
        form.AddField("vendorid", JMUtil.GetVendorId());
        form.AddField("lastlevel", lastLevel);
        form.AddField("totalstars", totalStars);
        form.AddField("totalscore", totalScore);
        form.AddField("totalspent", SessionManager.current.LifeTimePurchases);
        form.AddField("adviews", SessionManager.current.LifeTimeAdViews);
        form.AddField("extramoveadviews", SessionManager.current.LifeTimeExtraMoveAdViews);
        form.AddField("coins", ShopManager.current.GetCoins());
        form.AddField("giftcoins", SessionManager.current.LifeTimeGiftCoins);
        form.AddField("sessiontime", sessionTime);
        form.AddField("sessions", totalSessions);
        form.AddField("promos", SessionManager.current.LifeTimePromoCoins);
        form.AddField("freespins", SessionManager.current.LifeTimeFreeSpins);
        form.AddField("paidspins", SessionManager.current.LifeTimePaidSpins);
        form.AddField("spinwins", SessionManager.current.LifeTimeSpinWins);

        form.AddField("width", Screen.width);
        form.AddField("height", Screen.height);
        form.AddField("memory", SystemInfo.systemMemorySize);
        form.AddField("gpu", SystemInfo.graphicsMemorySize);

        string friendIds=string.Empty;
        for(int f=0;f<friends.Count;f++)
        {
            friendIds+=(friends[f].userid+",");
        }
        form.AddField("friends", friendIds);
        // Hash order is token, secret, friend list, then stats. Any change to the order or the
        // values changes the hash.
        form.AddField("hash", JMUtil.MD5(token+secret+friendIds+lastLevel+totalStars+totalScore+totalCoins+totalSpent+totalAdViews+sessionTime+totalSessions));


        WWW www = new WWW(APIURL, form);
        yield return www;
        if (!string.IsNullOrEmpty(www.error) || www.text == string.Empty)
        {
            www.Dispose();
        }
        else
        {
            ParseUserData(www.text, salt);
            www.Dispose();
        }
        yield return null;
    }

    /// <summary>
    /// The reply is split into records on '!' and each record is checked against four prefixes. A
    /// record that matches none is ignored. Fields inside a record are split on '-', so values
    /// cannot contain '-'.
    /// </summary>
    public  void ParseUserData(string friendsData, string salt)
    {
        string[] friendLines=friendsData.Split("!"[0]);

		for (int e=0;e<friendLines.Length;e++)
		{


            if (friendLines[e].ToString().StartsWith("friendscore-"))
            {
                string[] friend=friendLines[e].ToString().Split("-"[0]);
                // Only records with exactly six parts are used. "friendscore-42-7-15-9000-3" sets
                // friend 42 to level 7, 15 stars, score 9000 and 3 achievements. Unparsable
                // numbers become 0.
                if (friend.Length==6)
                {
                    for (int f=0;f<friends.Count;f++)
                    {
                        if (friends[f].userid==friend[1])
                        {
                            FacbeookFriend m=friends[f];
                            m.level=JMUtil.StrToInteger(friend[2],0);
                            m.stars=JMUtil.StrToInteger(friend[3],0);
                            m.score=JMUtil.StrToInteger(friend[4],0);
                            m.achievements=JMUtil.StrToInteger(friend[5],0);
                            friends[f]=m;
                        }
                    }
                }
            }

            if (friendLines[e].ToString().StartsWith("progressdata-"))
            {

                string[] progressdata=friendLines[e].ToString().Split("-"[0]);
                // Only two-part records are used. The second part is Base64-decoded, and a
                // non-empty result is handed to ScoreManager.RestoreProgress.
                if (progressdata.Length==2)
                {
                    string progressdatastr=JMUtil.Base64Decode(progressdata[1]);
                    if (progressdatastr!=string.Empty)
                    {
                        int lastlevel=ScoreManager.instance().GetLastUnlockedLevel();
                        ScoreManager.instance().RestoreProgress(progressdatastr);
                        // Resets the spin timer when the restore raises the last unlocked level by
                        // more than 10. A rise from 5 to 16 resets it, and a rise from 5 to 15
                        // does not.
                        if (ScoreManager.instance().GetLastUnlockedLevel()>lastlevel+10)
                        {
                            SessionManager.current.ResetSpinTimer();
                        }
                        
                    }
                }

            }


            if (friendLines[e].ToString().StartsWith("time-"))
            {
                string[] timedata=friendLines[e].ToString().Split("-"[0]);

                // The second part is a Base64-encoded integer, with 86400 used when it does not
                // parse. The value is applied only if the third part equals MD5(secret + value).
                int td=JMUtil.StrToInteger(JMUtil.Base64Decode(timedata[1]),86400);
                if (timedata[2]==JMUtil.MD5(secret+td))
                {
                    SessionManager.current.SetServerTime(td);
                }
            }


            if (friendLines[e].ToString().StartsWith("giftbox-"))
            {
                string[] giftData=friendLines[e].ToString().Split("-"[0]);
                // Redeemed only when the item name ends in "coins" and the hash over secret,
                // current server time, this request's salt and the item matches. A record checked
                // with another request's salt fails.
                if (giftData[2]==JMUtil.MD5(secret+SessionManager.current.ServerTime+salt+giftData[1]) &&  giftData[1].EndsWith("coins"))
                {
                    ShopManager.current.RedeemGift(giftData[1]);
                }
            }
			
        }
    }



   
    
    
    
    /// <summary>
    /// Returns null for a null texture. Friend textures become a whole-texture sprite. The player's
    /// own texture is first passed through JMUtil.CalculateTexture with half the width as two of
    /// its arguments. Both use a centered pivot and 100 pixels per unit.
    /// </summary>
    public Sprite LoadFacebookSprite(Texture texture, bool isFriend)
    {
        
        if (texture!=null )
        {
            if (isFriend)
            {
                Texture2D texture2D = (Texture2D)texture;
                return Sprite.Create(texture2D, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            }
            else
            {
                Texture2D texture2D = (Texture2D)texture;
                
                Texture2D croppedTexture=JMUtil.CalculateTexture(texture.width, texture.height, texture.width/2f, texture.width/2f, texture.height/2f, texture2D);
                
                return Sprite.Create(croppedTexture, new Rect(0, 0, croppedTexture.width, croppedTexture.height), new Vector2(0.5f, 0.5f), 100);
            }
        }
        return null;
    }

    /// <summary>
    /// Logs in if needed, then opens the SDK app-request dialog with no preset recipients or
    /// filters and a limit of 5 recipients. The result is ignored.
    /// </summary>
    public void Invite()
    {
        
        Login((isConnected)=>{
            
            if (isConnected)
            {
                FB.AppRequest(
                "Come Play Jewel Mash with me!",
                null,
                null,
                null,
                5,
                string.Empty,
                "Invite Friends",
                result=>{ });
            }

        });
    }

    /// <summary>
    /// Logs in if needed, then shares a feed post aimed at friendId. Its text includes friendName
    /// and this player's last unlocked level, and its link carries ref=challenge.
    /// </summary>
    public void ChallengeFriend(string friendId, string friendName)
    {
        
        Login((isConnected)=>{
            
            if (isConnected)
            {
                FB.FeedShare( 
                friendId: friendId,
                link: new Uri(InviteLink+"/?challenger="+(FB.IsLoggedIn?GetFBUserId():"guest")+"&ref=challenge&platform="+JMUtil.GetPlatformTitle()),
                linkName: "Hey "+friendName+"! I have reached level "+ScoreManager.instance().GetLastUnlockedLevel(),
                linkCaption: "How is your treasure hunt going?",
                linkDescription: "Come and play Jewel Mash with me.",
                picture: new Uri(LogoLink),
                mediaSource: string.Empty,
                callback: result=>{
                });
            }

        });
    }




    public void LogError(string message)
    {
    }


    /// <summary>
    /// Posts an error action with the message, version, platform, device id and current level. The
    /// reply is not read.
    /// </summary>
    IEnumerator _LogError(string message)
    {
        WWWForm form=new WWWForm();
        form.AddField("action", "error");
        form.AddField("message", message);
        form.AddField("version", LevelFactory.version);
        form.AddField("platform", JMUtil.GetPlatformTitle());
        form.AddField("jmid", JMUtil.GetDeviceId());
        form.AddField("level", LevelFactory.CurrentLevel);

        WWW www = new WWW(APIURL, form);
        yield return www;
    }






    /// <summary>
    /// Every event carries the current level and version. Nothing is logged before the SDK init
    /// callback has run. Purchase logs param as a USD amount with the item name. CoinSpend logs a
    /// spent-credits event with the booster name. AdView, AchievedLevel and RateGame log param
    /// under their own names.
    /// </summary>
    public void LogEvent(AppEventName eventName, float param, string name)
    {
        Dictionary<string, object> dic=new Dictionary<string, object>();
        dic["Level"]=LevelFactory.CurrentLevel;
        dic["Version"]=LevelFactory.version;

        if (IsFacebookInit)
        {
            if (eventName==AppEventName.Purchase)
            {
                dic["item"]=name;
                FB.LogPurchase(param, "USD", dic);
            }

            if (eventName==AppEventName.CoinSpend)
            {
                dic["booster"]=name;
                FB.LogAppEvent ("fb_mobile_spent_credits", param, dic);
                
            }
            else if (eventName==AppEventName.AdView)
            {
                FB.LogAppEvent ("AdView", param, dic);
            }
            else if (eventName==AppEventName.AchievedLevel)
            {
                FB.LogAppEvent ("AchievedLevel", param, dic);
            }
            else if (eventName==AppEventName.RateGame)
            {
                FB.LogAppEvent ("RateGame", param, dic);
            }
        }
        
    }




}
