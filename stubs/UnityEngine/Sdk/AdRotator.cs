// Stand-in for the ad rotator plugin (Elreno.Adrotator: MyAdRotator, ChartboostAds) and the
// Chartboost SDK (ChartboostSDK.Chartboost): after its Start MyAdRotator raises OnLoaded with no
// news (no new version, no gift, no promoted game); no video is loaded unless a test calls
// MyAdRotator.StandInLoadVideo(); no interstitial is ever loaded; no Chartboost view shows.
using System.Collections;
using UnityEngine;

namespace Elreno.Adrotator
{
	public class MyAdRotator : MonoBehaviour
	{
		public static MyAdRotator current;

		public delegate void LoadedHandler();
		public event LoadedHandler OnLoaded;

		public bool NewVersionAvailable = false;
		public string GiftBox = string.Empty;
		public string NewGameCode = string.Empty;
		public string NewGameTitle = string.Empty;
		public string NewGameURL = string.Empty;
		public Sprite NewGameIcon = null;
		public bool VideoAdWatched = false;

		bool videoLoaded;
		bool adsRemoved;

		// Test hook: a video is ready to show (once).
		public static void StandInLoadVideo() { current.videoLoaded = true; }

		void Awake()
		{
			if (current != null && current != this)
			{
				Destroy(gameObject);
				return;
			}
			current = this;
			DontDestroyOnLoad(gameObject);
		}

		IEnumerator Start()
		{
			if (current != this) yield break;
			yield return null;
			if (OnLoaded != null) OnLoaded();
		}

		public bool IsVideoLoaded() { return videoLoaded; }
		public bool IsInterstitialsLoaded() { return false; }
		public bool CanShowInterstitials() { return !adsRemoved; }

		public void RequestVideo() { }

		public IEnumerator ShowVideo()
		{
			VideoAdWatched = false;
			if (!videoLoaded) yield break;
			videoLoaded = false;
			yield return null;
			VideoAdWatched = true;
		}

		public void ShowInterstitials(bool force) { }
		public void OnInterstitialShown() { }
		public void RemoveAds() { adsRemoved = true; }
		public void ShutDown() { }
	}

	public class ChartboostAds : MonoBehaviour
	{
		public static ChartboostAds current;

		void Awake() { current = this; }
	}
}

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static bool isAnyViewVisible() { return false; }
	}
}
