// Stand-in for the Facebook SDK (Facebook.Unity): Init completes and calls back; log-in answers
// cancelled unless a test set a user with FB.StandInSetUser(id, token); API, AppRequest and
// FeedShare answer an error while nobody is logged in. The stand-in sends nothing; a logged-in user's
// picture is fetched by the scripts from their own address unless GAME_SERVER is set.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }

	class StandInResult : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; } = "";
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		static string userId, token;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// Test hook: the user the next log-in gets (null: log-in is cancelled again).
		public static void StandInSetUser(string id, string accessToken) { userId = id; token = accessToken; }

		/// <summary>
		/// onHideUnity and authResponse are ignored, and onInitComplete runs before Init returns.
		/// The real SDK finishes initializing later.
		/// </summary>
		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			var result = new StandInResult();
			if (userId != null)
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = userId, TokenString = token };
				result.RawResult = "{\"user_id\":\"" + userId + "\",\"access_token\":\"" + token + "\"}";
			}
			else
				result.RawResult = "{\"cancelled\":true}";
			if (callback != null) callback(result);
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		static StandInResult Answer(string rawWhenLoggedIn)
		{
			if (!IsLoggedIn) return new StandInResult { Error = "Not logged in" };
			return new StandInResult { RawResult = rawWhenLoggedIn };
		}

		/// <summary>
		/// The query, method and form data are ignored. A logged-in caller always gets just the
		/// user's id, handed to the callback before API returns, whereas the real SDK sends the
		/// Graph request and answers later.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			StandInResult result = Answer(IsLoggedIn ? "{\"id\":\"" + AccessToken.CurrentAccessToken.UserId + "\"}" : "");
			if (callback != null) callback(result);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			StandInResult result = Answer("{\"request\":\"standin\"}");
			if (callback != null) callback(result);
		}

		public static void FeedShare(string friendId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			StandInResult result = Answer("{\"id\":\"standin\"}");
			if (callback != null) callback(result);
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }
	}
}
