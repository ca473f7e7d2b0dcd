using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	/// <summary>
	/// The native side of the wrapper: it hands on to Steam and keeps the stats blocks and
	/// leaderboards that SteamStats and SteamLeaderboards poll. Steam's answers reach it only
	/// through SteamAPI_RunCallbacks.
	/// </summary>
	internal static unsafe class NativeMethods
	{
		private static readonly List<IntPtr> s_lpStats = new List<IntPtr>();
		private static readonly FieldInfo[] s_axBoardFields = typeof(CLeaderboards).GetFields().Where(x => x.FieldType == typeof(UInt64)).ToArray();

		public static Boolean SteamAPI_IsSteamRunning()
		{
			return SteamAPI.IsSteamRunning();
		}

		public static Boolean SteamAPI_Init()
		{
			return SteamAPI.Init();
		}

		public static void SteamAPI_Shutdown()
		{
			SteamAPI.Shutdown();
		}

		/// <summary>
		/// Asks Steam to store the stats of every block that requested it, then has Steam deliver
		/// its answers.
		/// </summary>
		public static void SteamAPI_RunCallbacks()
		{
			if (SteamAPI.BLoggedOn())
			{
				foreach (IntPtr pBlock in s_lpStats)
				{
					CStatsAndAchievements* pStats = (CStatsAndAchievements*)pBlock;

					if (pStats->m_bStoreStats != 0)
					{
						pStats->m_bStoreStats = 0;
						pStats->m_bStoreConfirmed = 0;
						SteamAPI.SetStat("TotalGamesPlayed", pStats->m_nTotalGamesPlayed);
						SteamAPI.SetStat("TotalNumWins", pStats->m_nTotalNumWins);
						SteamAPI.SetStat("TotalNumLosses", pStats->m_nTotalNumLosses);
						SteamAPI.SetStat("TotalFeetTraveled", pStats->m_flTotalFeetTraveled);
						SteamAPI.SetStat("MaxFeetTraveled", pStats->m_flMaxFeetTraveled);
						SteamAPI.SetStat("AverageSpeed", pStats->m_flAverageSpeed);
						SteamAPI.StoreStats(() => pStats->m_bStoreConfirmed = 1);
					}
				}
			}
			SteamAPI.RunCallbacks();
		}

		public static CStatsAndAchievements* newClientStatsAchievs()
		{
			CStatsAndAchievements* pStats = (CStatsAndAchievements*)NativeMemory.AllocZeroed((nuint)sizeof(CStatsAndAchievements));

			s_lpStats.Add((IntPtr)pStats);
			return pStats;
		}

		public static void freeClientStatsAchievs(CStatsAndAchievements* p_pStats)
		{
			s_lpStats.Remove((IntPtr)p_pStats);
			NativeMemory.Free(p_pStats);
		}

		/// <summary>
		/// Returns 0 while no user is logged on, else 1 (waiting), asking for the current stats
		/// unless they were asked for already.
		/// </summary>
		public static Int32 LoadStatsAchievements(CStatsAndAchievements* p_pStats)
		{
			if (!SteamAPI.BLoggedOn())
				return 0;

			if (p_pStats->m_bRequestedStats == 0)
			{
				p_pStats->m_bRequestedStats = 1;
				p_pStats->m_bStatsReceived = 0;
				SteamAPI.RequestCurrentStats(() =>
				{
					// A block freed before the answer arrives is no longer written.
					if (!s_lpStats.Contains((IntPtr)p_pStats))
						return;

					p_pStats->m_nTotalGamesPlayed = (Int32)SteamAPI.GetStat("TotalGamesPlayed");
					p_pStats->m_nTotalNumWins = (Int32)SteamAPI.GetStat("TotalNumWins");
					p_pStats->m_nTotalNumLosses = (Int32)SteamAPI.GetStat("TotalNumLosses");
					p_pStats->m_flTotalFeetTraveled = (Single)SteamAPI.GetStat("TotalFeetTraveled");
					p_pStats->m_flMaxFeetTraveled = (Single)SteamAPI.GetStat("MaxFeetTraveled");
					p_pStats->m_flAverageSpeed = (Single)SteamAPI.GetStat("AverageSpeed");
					p_pStats->m_bStatsReceived = 1;
				});
			}
			return 1;
		}

		public static Boolean StatsReceived(CStatsAndAchievements* p_pStats)
		{
			return p_pStats->m_bStatsReceived != 0;
		}

		public static Boolean IsInitialized(CStatsAndAchievements* p_pStats)
		{
			return SteamAPI.BLoggedOn();
		}

		public static Boolean GotAchievement(CStatsAndAchievements* p_pStats, Int32 p_iAchievementID)
		{
			return SteamAPI.GetAchievement("ACH_" + p_iAchievementID);
		}

		public static Boolean GotAchievement(CStatsAndAchievements* p_pStats, sbyte* p_pchName)
		{
			return SteamAPI.GetAchievement(Marshal.PtrToStringAnsi((IntPtr)p_pchName));
		}

		public static void SetAchievement(CStatsAndAchievements* p_pStats, Int32 p_iAchievementID)
		{
			SteamAPI.SetAchievement("ACH_" + p_iAchievementID);
		}

		public static CLeaderboards* newLeaderboards(char* p_pchFilePath)
		{
			CLeaderboards* pBoards = (CLeaderboards*)NativeMemory.AllocZeroed((nuint)sizeof(CLeaderboards));

			pBoards->m_pchFilePath = p_pchFilePath;
			return pBoards;
		}

		/// <summary>
		/// Asks Steam for each board by its field's name less h and Leaderboard; each answer stores
		/// the handle in that field and counts it.
		/// </summary>
		public static void loadLeaderboards(CLeaderboards* p_pBoards)
		{
			foreach (FieldInfo xField in s_axBoardFields)
			{
				UInt64* phBoard = (UInt64*)((Byte*)p_pBoards + Marshal.OffsetOf<CLeaderboards>(xField.Name));

				SteamAPI.FindOrCreateLeaderboard(xField.Name.Substring(1, xField.Name.Length - 12), h =>
				{
					*phBoard = h;
					p_pBoards->m_iHandlesFound++;
				});
			}
		}

		public static Int32 progress(CLeaderboards* p_pBoards)
		{
			return p_pBoards->m_iHandlesFound;
		}

		public static Boolean leaderboardLoadComplete(CLeaderboards* p_pBoards)
		{
			return p_pBoards->m_iHandlesFound == s_axBoardFields.Length;
		}

		/// <summary>
		/// Asks for ten rows of the board: global from rank p_iOffset + 1, around the user from four
		/// rows above the user's own, both moved by p_iOffset, or the user's friends.
		/// </summary>
		public static void switchLeaderboard(CLeaderboards* p_pBoards, UInt64 p_hBoard, ELeaderboardDataRequest p_eRequest, Int32 p_iOffset)
		{
			Int32 iStart = p_eRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal ? p_iOffset + 1 : p_iOffset - 4;

			p_pBoards->m_bDownloaded = 0;
			SteamAPI.DownloadLeaderboardEntries(p_hBoard, p_eRequest, iStart, iStart + CLeaderboards.c_iMaxEntries - 1, axRows =>
			{
				p_pBoards->m_iEntryCount = Math.Min(axRows.Length, CLeaderboards.c_iMaxEntries);
				for (Int32 i = 0; i < p_pBoards->m_iEntryCount; i++)
					(p_pBoards->m_aiEntryUser[i], p_pBoards->m_aiEntryRank[i], p_pBoards->m_aiEntryScore[i]) = axRows[i];
				p_pBoards->m_bDownloaded = 1;
			});
		}

		public static Boolean uploadingDownloading(CLeaderboards* p_pBoards)
		{
			return p_pBoards->m_bDownloaded != 0;
		}

		public static Int32 getCurrentEntryCount(CLeaderboards* p_pBoards)
		{
			return p_pBoards->m_iEntryCount;
		}

		public static Int32 getLengthOfArray(CLeaderboards* p_pBoards)
		{
			return CLeaderboards.c_iMaxEntries;
		}

		/// <summary>
		/// Writes the persona name of each held row to the names file, one a line, in row order.
		/// </summary>
		public static void getEntryNameLarge(CLeaderboards* p_pBoards)
		{
			String[] asNames = new String[p_pBoards->m_iEntryCount];

			for (Int32 i = 0; i < asNames.Length; i++)
				asNames[i] = SteamAPI.GetFriendPersonaName(p_pBoards->m_aiEntryUser[i]);
			File.WriteAllLines(new String(p_pBoards->m_pchFilePath), asNames);
		}

		public static Int32 getRankAtPosition(CLeaderboards* p_pBoards, Int32 p_iPos)
		{
			return p_pBoards->m_aiEntryRank[p_iPos];
		}

		public static Int32 getScoreAtPosition(CLeaderboards* p_pBoards, Int32 p_iPos)
		{
			return p_pBoards->m_aiEntryScore[p_iPos];
		}

		/// <summary>
		/// Uploads the score to the board for the logged-on user. Score type 2 replaces the user's
		/// score; any other keeps the better of the old and the new.
		/// </summary>
		public static void submitScore(CLeaderboards* p_pBoards, UInt64 p_hBoard, Int32 p_iScore, Int32 p_iUserID, Int32 p_iSteamHandle, Int32 p_iScoreType)
		{
			SteamAPI.UploadLeaderboardScore(p_hBoard, p_iScoreType == 2, p_iScore);
		}
	}
}
