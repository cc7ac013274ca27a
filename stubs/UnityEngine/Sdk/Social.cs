// Stand-in for Game Center through Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// the local user is never authenticated; Authenticate and ReportScore answer false.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
			public bool authenticated { get { return false; } }
		}

		public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();

		public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }

		public static void ShowLeaderboardUI() { }
	}
}
