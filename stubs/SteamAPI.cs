// A stand-in for the Steam client and Steam's servers, which these machines lack: an in-memory
// store for the process whose answers to requests arrive on RunCallbacks, as Steam's do.
using System;
using System.Collections.Generic;
using System.Linq;

public enum ELeaderboardDataRequest
{
	k_ELeaderboardDataRequestGlobal = 0,
	k_ELeaderboardDataRequestGlobalAroundUser = 1,
	k_ELeaderboardDataRequestFriends = 2
}

/// <summary>
/// Users, each with stats and unlocked achievements by name, and leaderboards by name. A user's
/// id is its place in the list of users from 1, and a board's handle its place in the list of
/// boards from 1.
/// </summary>
public static class SteamAPI
{
	private class User
	{
		public String m_sName;
		public readonly Dictionary<String, Double> m_dictStats = new Dictionary<String, Double>();
		public readonly HashSet<String> m_hsAchievements = new HashSet<String>();
	}

	private static readonly List<User> s_lxUsers = new List<User>();
	private static readonly List<String> s_lsBoards = new List<String>();
	private static readonly List<Dictionary<UInt64, Int32>> s_ldictScores = new List<Dictionary<UInt64, Int32>>();
	private static List<Action> s_lxAnswers = new List<Action>();
	private static Dictionary<String, Double> s_dictStats = new Dictionary<String, Double>();
	private static User s_xNextUser;
	private static User s_xUser;

	public static Boolean IsSteamRunning()
	{
		return true;
	}

	/// <summary>
	/// Logs on the user that LogOn named, or else the machine's user.
	/// </summary>
	public static Boolean Init()
	{
		s_xUser = s_xNextUser ?? FindOrAddUser(Environment.UserName);
		return true;
	}

	/// <summary>
	/// Logs off and drops the answers not yet delivered.
	/// </summary>
	public static void Shutdown()
	{
		s_xUser = null;
		s_lxAnswers.Clear();
		s_dictStats = new Dictionary<String, Double>();
	}

	public static Boolean BLoggedOn()
	{
		return s_xUser != null;
	}

	/// <summary>
	/// Makes the named user the one Init logs on. Only tests call it, to play more than one user.
	/// </summary>
	public static void LogOn(String p_sName)
	{
		s_xNextUser = FindOrAddUser(p_sName);
	}

	/// <summary>
	/// Delivers, in the order asked, the answers queued before this call.
	/// </summary>
	public static void RunCallbacks()
	{
		List<Action> lxAnswers = s_lxAnswers;

		s_lxAnswers = new List<Action>();
		foreach (Action xAnswer in lxAnswers)
			xAnswer();
	}

	/// <summary>
	/// The answer copies the logged-on user's stored stats into the local ones that GetStat reads.
	/// </summary>
	public static void RequestCurrentStats(Action p_xDone)
	{
		Ask(() =>
		{
			s_dictStats = new Dictionary<String, Double>(s_xUser.m_dictStats);
			p_xDone();
		});
	}

	/// <summary>
	/// A local stat, 0 until it is received or set.
	/// </summary>
	public static Double GetStat(String p_sName)
	{
		Double dData;

		s_dictStats.TryGetValue(p_sName, out dData);
		return dData;
	}

	public static void SetStat(String p_sName, Double p_dData)
	{
		s_dictStats[p_sName] = p_dData;
	}

	/// <summary>
	/// The answer stores the local stats as the logged-on user's.
	/// </summary>
	public static void StoreStats(Action p_xDone)
	{
		Ask(() =>
		{
			foreach (KeyValuePair<String, Double> xStat in s_dictStats)
				s_xUser.m_dictStats[xStat.Key] = xStat.Value;
			p_xDone();
		});
	}

	public static Boolean GetAchievement(String p_sName)
	{
		return s_xUser != null && s_xUser.m_hsAchievements.Contains(p_sName);
	}

	public static void SetAchievement(String p_sName)
	{
		s_xUser?.m_hsAchievements.Add(p_sName);
	}

	/// <summary>
	/// The answer hands on the board's handle, making the board the first time it is asked for.
	/// </summary>
	public static void FindOrCreateLeaderboard(String p_sName, Action<UInt64> p_xDone)
	{
		Ask(() =>
		{
			if (!s_lsBoards.Contains(p_sName))
			{
				s_lsBoards.Add(p_sName);
				s_ldictScores.Add(new Dictionary<UInt64, Int32>());
			}
			p_xDone((UInt64)s_lsBoards.IndexOf(p_sName) + 1);
		});
	}

	/// <summary>
	/// The answer sets the logged-on user's score on the board: always when p_bForceUpdate, else
	/// only when it beats the score the user has.
	/// </summary>
	public static void UploadLeaderboardScore(UInt64 p_hBoard, Boolean p_bForceUpdate, Int32 p_iScore)
	{
		Ask(() =>
		{
			Dictionary<UInt64, Int32> dictScores = Scores(p_hBoard);
			Int32 iOld;

			if (p_bForceUpdate || !dictScores.TryGetValue(UserID(), out iOld) || p_iScore > iOld)
				dictScores[UserID()] = p_iScore;
		});
	}

	/// <summary>
	/// The answer hands on rows (user, global rank, score), ranked from 1 by score, highest first:
	/// for global the ranks p_iStart to p_iEnd; around the user the rows p_iStart to p_iEnd away
	/// from the user's own, none when the user has no row; for friends every row.
	/// </summary>
	public static void DownloadLeaderboardEntries(UInt64 p_hBoard, ELeaderboardDataRequest p_eRequest, Int32 p_iStart, Int32 p_iEnd, Action<(UInt64, Int32, Int32)[]> p_xDone)
	{
		Ask(() =>
		{
			(UInt64, Int32, Int32)[] axRows = Scores(p_hBoard).OrderByDescending(x => x.Value).Select((x, i) => (x.Key, i + 1, x.Value)).ToArray();
			Int32 iOwnRank = Array.FindIndex(axRows, x => x.Item1 == UserID()) + 1;
			Int32 iFirst = p_iStart;
			Int32 iLast = p_iEnd;

			if (p_eRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
			{
				iFirst += iOwnRank;
				iLast = iOwnRank == 0 ? 0 : iLast + iOwnRank;
			}
			else if (p_eRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
			{
				iFirst = 1;
				iLast = axRows.Length;
			}
			p_xDone(axRows.Where(x => x.Item2 >= iFirst && x.Item2 <= iLast).ToArray());
		});
	}

	public static String GetFriendPersonaName(UInt64 p_iUser)
	{
		return s_lxUsers[(Int32)p_iUser - 1].m_sName;
	}

	/// <summary>
	/// Queues an answer for RunCallbacks; with no user logged on the request is refused.
	/// </summary>
	private static void Ask(Action p_xAnswer)
	{
		if (s_xUser != null)
			s_lxAnswers.Add(p_xAnswer);
	}

	private static User FindOrAddUser(String p_sName)
	{
		User xUser = s_lxUsers.Find(x => x.m_sName == p_sName);

		if (xUser == null)
		{
			xUser = new User { m_sName = p_sName };
			s_lxUsers.Add(xUser);
		}
		return xUser;
	}

	private static UInt64 UserID()
	{
		return (UInt64)s_lxUsers.IndexOf(s_xUser) + 1;
	}

	/// <summary>
	/// The board's scores by user; a handle never given has none, and what is set in them is lost.
	/// </summary>
	private static Dictionary<UInt64, Int32> Scores(UInt64 p_hBoard)
	{
		if (p_hBoard >= 1 && p_hBoard <= (UInt64)s_ldictScores.Count)
			return s_ldictScores[(Int32)p_hBoard - 1];
		return new Dictionary<UInt64, Int32>();
	}
}
