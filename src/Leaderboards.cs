using UnityEngine;
#if UNITY_IOS || UNITY_ANDROID
using UnityEngine.SocialPlatforms;
#endif

public class Leaderboards : MonoBehaviour
{
  public static Leaderboards current;

  //loader and syncer vars
  bool ShowLeaderbordsAfterLogin = false;
  bool isInit = false;

  string LeaderbordId = "LEADERBOARD_ID";

  void Awake()
  {
    if (current == null)
    {

      current = this;
      DontDestroyOnLoad(this);
      Init();
    }

  }

  void Init()
  {
    if (isInit) return;

    if (Application.platform == RuntimePlatform.IPhonePlayer && PlayerPrefs.GetString("GameCenterLoggedIn", "no") == "yes")
    {
      Social.localUser.Authenticate((bool success) =>
      {
        if (!success)
        {
          PlayerPrefs.SetString("GameCenterLoggedIn", "no");
          PlayerPrefs.Save();
        }

      });
    }

    isInit = true;
  }


  public void OnLoggedIn()
  {
    if (ShowLeaderbordsAfterLogin)
    {
      ShowLeaderbordsAfterLogin = false;
      ShowLeaderboards();
    }
  }

  public void ShowLeaderboards()
  {
    if (!isInit) return;

    if (Application.platform == RuntimePlatform.IPhonePlayer)
    {
      if (Social.localUser.authenticated)
      {
        Social.ShowLeaderboardUI();
      }
      else
      {
        Social.localUser.Authenticate((bool success) =>
        {
          if (success)
          {
            Social.ShowLeaderboardUI();
            PlayerPrefs.SetString("GameCenterLoggedIn", "yes");
            PlayerPrefs.Save();
          }
        });
      }
    }
  }

  void LoadFromCloud()
  {

  }

  public void SaveToCloud()
  {

  }


	//update the current collected stars in leaderboard	
  public void SubmitLeaderBoardScore()
  {
    if (!isInit) return;

    if (Application.platform == RuntimePlatform.IPhonePlayer && Social.localUser.authenticated)
    {
      Social.ReportScore(ScoreManager.instance().GetTotalCollectedStars(), LeaderbordId, (bool success) =>
      {
      });
    }
  }


}
