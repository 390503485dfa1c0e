// Stand-in for the Unity engine: Social, a sign-in service that is never signed in; reports are kept for the host.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		sealed class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
		}

		static readonly LocalUser user = new LocalUser();

		public static SocialPlatforms.ILocalUser localUser { get { return user; } }

		/// <summary>
		/// Records the report in EngineHost.SocialReports and always answers false, where Unity
		/// hands it to the active social platform.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			EngineHost.SocialReports.Add("ReportProgress " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
			callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			EngineHost.SocialReports.Add("ReportScore " + board + " " + score);
			callback(false);
		}

		public static void ShowAchievementsUI() { Debug.Log("ShowAchievementsUI"); }
		public static void ShowLeaderboardUI() { Debug.Log("ShowLeaderboardUI"); }
	}
}
