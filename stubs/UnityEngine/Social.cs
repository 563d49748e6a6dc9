// Stand-in for the engine's social API (Social, UnityEngine.SocialPlatforms) over Game Center: a
// local user who signs in under the name Social.LocalUserName, and a platform that keeps the
// achievements and best scores in memory. Answers come on the main thread (Engine.Post), and each
// step is logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string userName { get; }
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface ISocialPlatform
	{
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	public static class Social
	{
		/// <summary>The name the local user signs in with; an empty name makes the sign-in fail.</summary>
		public static string LocalUserName = "Player";
		static readonly LocalPlatform platform = new LocalPlatform();

		public static ILocalUser localUser { get { return platform.user; } }
		public static ISocialPlatform Active { get { return platform; } }
	}

	class LocalUser : ILocalUser
	{
		public string userName { get; private set; } = "";
		public string id { get; private set; } = "";
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			Engine.Post(delegate
			{
				authenticated = !string.IsNullOrEmpty(Social.LocalUserName);
				if (authenticated)
				{
					userName = Social.LocalUserName;
					id = "G:" + userName;
				}
				Debug.Log(authenticated ? "Social: signed in as " + userName : "Social: sign-in failed");
				if (callback != null) callback(authenticated);
			});
		}
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}

	class LocalPlatform : ISocialPlatform
	{
		internal readonly LocalUser user = new LocalUser();
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
		readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		/// <summary>Keeps the highest progress reported for the achievement.</summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Engine.Post(delegate
			{
				if (user.authenticated)
				{
					double old;
					achievements.TryGetValue(achievementID, out old);
					achievements[achievementID] = Math.Max(old, progress);
					Debug.Log("Social: achievement " + achievementID + " reported " + progress.ToString(CultureInfo.InvariantCulture) + "%");
				}
				else Debug.Log("Social: achievement " + achievementID + " not reported, not signed in");
				if (callback != null) callback(user.authenticated);
			});
		}

		/// <summary>Keeps the best score of each board.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Engine.Post(delegate
			{
				if (user.authenticated)
				{
					long old;
					if (!scores.TryGetValue(board, out old) || score > old) scores[board] = score;
					Debug.Log("Social: score " + score + " sent to " + board);
				}
				else Debug.Log("Social: score " + score + " not sent, not signed in");
				if (callback != null) callback(user.authenticated);
			});
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			Engine.Post(delegate
			{
				var list = new List<IAchievement>();
				if (user.authenticated)
					foreach (var a in achievements) list.Add(new Achievement { id = a.Key, percentCompleted = a.Value });
				Debug.Log("Social: " + list.Count + " achievements loaded");
				callback(list.ToArray());
			});
		}

		/// <summary>Prints the boards with the local user's best score on each.</summary>
		public void ShowLeaderboardUI()
		{
			if (!user.authenticated) Debug.Log("Social: leaderboard unavailable, not signed in");
			else if (scores.Count == 0) Debug.Log("Social: leaderboard empty");
			foreach (var s in scores) Debug.Log("Social: leaderboard " + s.Key + ": 1. " + user.userName + " " + s.Value);
		}
	}
}
