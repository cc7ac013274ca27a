/*
 * Holds fixed social page addresses and builds a store address for rating or updating the app
 * according to the running platform. Android, iPhone and Windows Phone players get their own store
 * scheme, and any other platform gets an empty string.
 */
using UnityEngine;

public class URLManager {

	/// <summary>
	/// Public static fields, so any code can read or reassign these addresses.
	/// </summary>
	public static string FacebookPageNativeURL = "fb://page/YOUR_FACEBOOK_PAGE_ID";
	public static string FacebookPageURL = "http://www.facebook.com/ExampleGamePage";
	public static string GooglePlusURL = "https://plus.google.com/YOUR_GOOGLE_PLUS_ID";
	public static string TwitterURL = "https://twitter.com/ExampleGamePage";
	public static string TwitterNativeURL = "twitter://user?screen_name=ExampleGamePage";
	public static string YouTubeURL = "https://www.youtube.com/user/ExampleGamePage";


	/// <summary>
	/// Each platform test writes url independently; Application.platform has a single value, so at
	/// most one branch applies and other platforms return empty.
	/// </summary>
	public static string GetRateURL()
	{
		string url = string.Empty;

		if (Application.platform == RuntimePlatform.Android)
		{
			url = "market://details?id=" + "YOUR_ANDROID_PACKAGE_ID";
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = "itms-apps://itunes.apple.com/app/idYOUR_IOS_APP_ID";
		}

		if (Application.platform == RuntimePlatform.WP8Player)
		{
			url = "http://windowsphone.com/s?appId=YOUR_WINDOWS_PHONE_APP_ID";
		}

		return url;
	}

	/// <summary>
	/// Uses the same mapping as GetRateURL and differs only in the scheme of the Windows Phone
	/// address.
	/// </summary>
	public static string GetUpdateURL()
	{

		string url = string.Empty;

		if (Application.platform == RuntimePlatform.Android)
		{
			url = "market://details?id=" + "YOUR_ANDROID_PACKAGE_ID";
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			url = "itms-apps://itunes.apple.com/app/idYOUR_IOS_APP_ID";
		}

		if (Application.platform == RuntimePlatform.WP8Player)
		{
			url = "https://windowsphone.com/s?appId=YOUR_WINDOWS_PHONE_APP_ID";
		}

		return url;
	}
}
