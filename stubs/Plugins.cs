// Stand-ins for the game's plug-ins.
// - GooglePlayGames.PlayGamesPlatform, a sign-in service: signs a local player in, keeps the
//   achievement progress and the scores reported to it, and prints a board's scores.
// - UniRate (app-store rating): prints that the rating page opened.
// - Diffusion (a sharing plug-in's component): nothing of it is called.
// ArabicSupport and Coherent.Noise are in Namespaces.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static void Activate() => Social.Active = Instance;

		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		public readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

		public ILocalUser localUser => this;
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			achievements[achievementID] = Math.Max(progress, achievements.TryGetValue(achievementID, out double p) ? p : 0);
			callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!scores.ContainsKey(board)) scores[board] = new List<long>();
			scores[board].Add(score);
			callback(true);
		}

		public void ShowLeaderboardUI()
		{
			foreach (string board in scores.Keys.ToArray()) ShowLeaderboardUI(board);
		}

		public void ShowLeaderboardUI(string board)
		{
			var list = scores.TryGetValue(board, out List<long> l) ? l.OrderByDescending(s => s) : Enumerable.Empty<long>();
			Console.WriteLine("Leaderboard " + board + ": " + string.Join(", ", list));
		}
	}
}

public class UniRate
{
	public static UniRate Instance { get; } = new UniRate();
	public void OpenRatePage() => Console.WriteLine("Rating page opened");
}

public class Diffusion : MonoBehaviour { }
