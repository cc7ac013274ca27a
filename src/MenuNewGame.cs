/*
 * Shows a promoted game's icon on the menu when the ad rotator supplies a title and icon, and
 * hides it for good once the player taps it under a non-empty code.
 */
using UnityEngine;
using UnityEngine.UI;
using Elreno.Adrotator;

public class MenuNewGame : MonoBehaviour 
{
	public static MenuNewGame current;
	public GameObject NewGameObject;
	public Image NewGameIcon;
	private bool iconShown;
	
	void Awake()
	{
		current = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Subscribing to OnLoaded lets data that arrives after Start still show the icon.
		MyAdRotator.current.OnLoaded += ShowNewGameIcon; 
		ShowNewGameIcon();
	}

	void OnDisable()
	{
		MyAdRotator.current.OnLoaded -= ShowNewGameIcon; 
	}

	public void ShowNewGameIcon()
	{
		if (iconShown) {return;}


		bool _shouldShow = false;
		if (MyAdRotator.current != null)
		{
			// With an empty code no click is ever recorded, so the icon can show on every run.
			if (MyAdRotator.current.NewGameCode == string.Empty || PlayerPrefs.GetString("NewGameClick" + MyAdRotator.current.NewGameCode, "no") == "no")
			{
				_shouldShow = true;
			}
			if (MyAdRotator.current.NewGameTitle != string.Empty && MyAdRotator.current.NewGameIcon != null && _shouldShow)
			{
				NewGameIcon.sprite = MyAdRotator.current.NewGameIcon;
				NewGameObject.SetActive(true);
				iconShown = true;
			}
		}
	}

	public void NewGameDownload()
	{
		string _url = MyAdRotator.current.NewGameURL;
		// Stores the click under a key built from this code, which makes the check in
		// ShowNewGameIcon fail on later runs.
		if (MyAdRotator.current.NewGameCode != string.Empty)
		{
			PlayerPrefs.SetString("NewGameClick" + MyAdRotator.current.NewGameCode, "yes");
			PlayerPrefs.Save();
			NewGameObject.SetActive(false);
		}
		Application.OpenURL(_url);
	}
}
