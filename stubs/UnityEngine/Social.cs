// Stand-in for Unity's Social API: every call hands on to Social.Active, which the sign-in stand-in
// (GooglePlayGames.PlayGamesPlatform.Activate) sets.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// Stand-in for the iOS Game Center platform: the banner setting is kept, nothing is shown.
	public class GameCenterPlatform
	{
		public static bool showsBanner;
		public static void ShowDefaultAchievementCompletionBanner(bool value) => showsBanner = value;
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		// Until a platform is activated: a local user who is never signed in, as on a device
		// without a social service.
		class Local : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser => this;
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback(false);
			public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
			public void ReportScore(long score, string board, Action<bool> callback) => callback(false);
			public void ShowLeaderboardUI() { }
		}

		public static ISocialPlatform Active = new Local();
		internal static void Reset() => Active = new Local();
		public static ILocalUser localUser => Active.localUser;
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
	}
}
