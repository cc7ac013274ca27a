/*
 * Records in PlayerPrefs whether the player has rated the game and opens the rate page. On iPhone
 * the key includes LevelFactory.version, so each version has its own flag; other platforms use one
 * key for all versions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour 
{
	public static bool IsRated()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (PlayerPrefs.GetInt("JungleMashRate_" + LevelFactory.version, 0) == 1)
			{
				return true;
			}
		}
		else
		{
			if (PlayerPrefs.GetInt("JungleMashRate", 0) == 1)
			{
				return true;
			}
		}

		return false;
	}

	public static void OnRate()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			PlayerPrefs.SetInt("JungleMashRate_" + LevelFactory.version, 1);
		}
		else
		{
			PlayerPrefs.SetInt("JungleMashRate", 1);
		}

		PlayerPrefs.Save();

		SocialManager.current.LogEvent(SocialManager.AppEventName.RateGame, 0.0f, string.Empty);
	}

	public void CloseRate()
	{
		gameObject.SetActive(false);
	}

	public void Rate()
	{
		StartCoroutine(_Rate());
	}

	private IEnumerator _Rate()
	{
		// Marks the game rated before opening the page, so it counts even when no rate URL is set.
		OnRate();
		yield return null;

		if (URLManager.GetRateURL() != string.Empty)
		{
			Application.OpenURL(URLManager.GetRateURL());
			yield return new WaitForSeconds(0.5f);
		}
		CloseRate();
		yield return null;
	}
}
