/*
 * Wraps a native leaderboard object through NativeMethods and drives it with the integer state
 * m_iProgress, which callers advance by calling UpdateLeaderboards repeatedly. The load is
 * requested on the first update and polled until done (state 2). SwitchLeaderboard then picks a
 * board handle from a board index and time mode, starts a request and sets state 3, which later
 * updates poll until state 4. Ranks, scores and counts are read straight from native code, while
 * names go through a temporary file and are cached in a list by BuildCurrentLeaderboardNames.
 * SaveScore uses the same handle selection to submit a score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	public class SteamLeaderboards
	{
		/// <summary>
		/// Load state: 0 not started, 1 load requested, 2 boards loaded, 3 switch request pending,
		/// 4 after uploadingDownloading reports true.
		/// </summary>
		public int m_iProgress;
		private unsafe CLeaderboards* m_pxLeaderboards;
		private unsafe char* pFilePath;
		private String sFilePath;
		/// <summary>
		/// Entry names cached by BuildCurrentLeaderboardNames and indexed by position; empty until
		/// that method runs.
		/// </summary>
		private readonly List<String> lsCurrentLeaderboard;

		/// <summary>
		/// The native side writes the entry names to a new temporary file, whose path it holds.
		/// </summary>
		public unsafe SteamLeaderboards()
		{
			m_iProgress = 0;
			lsCurrentLeaderboard = new List<String>();
			sFilePath = Path.GetTempFileName();
			// The path is copied into unmanaged UTF-16 memory so the native constructor receives a
			// plain character pointer.
			pFilePath = (char*)Marshal.StringToHGlobalUni(sFilePath);
			m_pxLeaderboards = NativeMethods.newLeaderboards(pFilePath);
		}

		public unsafe void UpdateLeaderboards()
		{
			// The checks are not exclusive: on the first call the state moves from 0 to 1 and the
			// load is polled in the same call, so a load that is already complete reaches 2 at
			// once.
			if (m_iProgress == 0)
			{
				NativeMethods.loadLeaderboards(m_pxLeaderboards);
				m_iProgress = 1;
			}

			if (m_iProgress == 1)
			{
				if (NativeMethods.leaderboardLoadComplete(m_pxLeaderboards))
					m_iProgress = 2;
			}

			// States 2 and 4 pass through unchanged; only SwitchLeaderboard moves the state to 3.
			if (m_iProgress == 3)
			{
				if (NativeMethods.uploadingDownloading(m_pxLeaderboards))
					m_iProgress = 4;
			}
		}

		public unsafe Int32 GetCurrentLBEntryCount()
		{
			return NativeMethods.getCurrentEntryCount(m_pxLeaderboards);
		}

		public unsafe void SwitchLeaderboard(Int32 p_iLeaderboard, Int32 p_iTimeMode, Int32 p_iSearchType, Int32 p_iOffset)
		{
			// Stays zero when p_iLeaderboard is outside 0 to 6.
			UInt64 hSteamLeaderboard = UInt64.MinValue;

			// Handles are read only once the load has reached state 2, so earlier calls do
			// nothing; switching again from state 3 or 4 is allowed and restarts the poll.
			if (m_iProgress >= 2)
			{
				// Boards 0 to 3 each have four time-mode variants, and any p_iTimeMode other than
				// 0, 1 or 2 picks the fourth, so board 1 with mode 7 gives
				// hTwelveHourRichestSurvivorLeaderboard; boards 4 to 6 ignore the time mode.
				if (p_iLeaderboard == 0)
				{
					if (p_iTimeMode == 0)
						hSteamLeaderboard = m_pxLeaderboards->hFullTimeLongestLifeAliveLeaderboard;
					else if (p_iTimeMode == 1)
						hSteamLeaderboard = m_pxLeaderboards->hFullTimeMostKillsLeaderboard;
					else if (p_iTimeMode == 2)
						hSteamLeaderboard = m_pxLeaderboards->hFullTimeHighestScoreLeaderboard;
					else
						hSteamLeaderboard = m_pxLeaderboards->hFullTimeRichestSurvivorLeaderboard;
				}
				else if (p_iLeaderboard == 1)
				{
					if (p_iTimeMode == 0)
						hSteamLeaderboard = m_pxLeaderboards->hTwelveHourLongestLifeAliveLeaderboard;
					else if (p_iTimeMode == 1)
						hSteamLeaderboard = m_pxLeaderboards->hTwelveHourMostKillsLeaderboard;
					else if (p_iTimeMode == 2)
						hSteamLeaderboard = m_pxLeaderboards->hTwelveHourHighestScoreLeaderboard;
					else
						hSteamLeaderboard = m_pxLeaderboards->hTwelveHourRichestSurvivorLeaderboard;
				}
				else if (p_iLeaderboard == 2)
				{
					if (p_iTimeMode == 0)
						hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourLongestLifeAliveLeaderboard;
					else if (p_iTimeMode == 1)
						hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourMostKillsLeaderboard;
					else if (p_iTimeMode == 2)
						hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourHighestScoreLeaderboard;
					else
						hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourRichestSurvivorLeaderboard;
				}
				else if (p_iLeaderboard == 3)
				{
					if (p_iTimeMode == 0)
						hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourLongestLifeAliveLeaderboard;
					else if (p_iTimeMode == 1)
						hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourMostKillsLeaderboard;
					else if (p_iTimeMode == 2)
						hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourHighestScoreLeaderboard;
					else
						hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourRichestSurvivorLeaderboard;
				}
				else if (p_iLeaderboard == 4)
					hSteamLeaderboard = m_pxLeaderboards->hZombiesKilledLeaderboard;
				else if (p_iLeaderboard == 5)
					hSteamLeaderboard = m_pxLeaderboards->hLivesDefeatLeaderboard;
				else if (p_iLeaderboard == 6)
					hSteamLeaderboard = m_pxLeaderboards->hScorePerMinuteLeaderboard;

				ELeaderboardDataRequest enumRequest;

				// Any search type other than 0 or 1, negatives included, requests the friends
				// view.
				if (p_iSearchType == 0)
					enumRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
				else if (p_iSearchType == 1)
					enumRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
				else
					enumRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;

				NativeMethods.switchLeaderboard(m_pxLeaderboards, hSteamLeaderboard, enumRequest, p_iOffset);
				// State 3 makes UpdateLeaderboards poll this request until it reports done.
				m_iProgress = 3;
			}
		}

		/// <summary>
		/// The native call writes the entry names to the file at sFilePath, one per line, and the
		/// list is then rebuilt from that file in entry order.
		/// </summary>
		public unsafe void BuildCurrentLeaderboardNames()
		{
			StreamReader sr = null;

			// The native call must run first so the file holds the current board's names before it
			// is read.
			NativeMethods.getEntryNameLarge(m_pxLeaderboards);

			// Clearing first keeps names from a previous board out of the rebuilt list.
			lsCurrentLeaderboard.Clear();

			sr = new StreamReader(sFilePath);

			// Each line becomes one entry; an empty file leaves the list empty.
			while (!sr.EndOfStream)
				lsCurrentLeaderboard.Add(sr.ReadLine());

			sr.Close();
		}

		public String GetNameAtPosition(Int32 p_iPos)
		{
			// Positions past the cached count return placeholder text rather than throwing; a
			// negative position still reaches the list indexer, which throws.
			if (p_iPos < lsCurrentLeaderboard.Count)
				return lsCurrentLeaderboard[p_iPos];
			else
				return "*Error fetching name!*";
		}

		/// <summary>
		/// Read from the native entries, independent of the cached name list.
		/// </summary>
		public unsafe Int32 GetRankAtPosition(Int32 p_iPos)
		{
			return NativeMethods.getRankAtPosition(m_pxLeaderboards, p_iPos);
		}

		public unsafe Int32 GetScoreAtPosition(Int32 p_iPos)
		{
			return NativeMethods.getScoreAtPosition(m_pxLeaderboards, p_iPos);
		}

		public unsafe Int32 GetLengthOfArray()
		{
			return NativeMethods.getLengthOfArray(m_pxLeaderboards);
		}

		public unsafe Int32 GetInternalProgress()
		{
			return NativeMethods.progress(m_pxLeaderboards);
		}

		public unsafe void SaveScore(Int32 p_iScore, Int32 p_iLeaderboard, Int32 p_iTimeMode, Int32 p_iUserID, Int32 p_iSteamHandle, Int32 p_ScoreType)
		{
			// Selection mirrors SwitchLeaderboard but has no state check, and an index outside 0
			// to 6 submits with a zero handle.
			UInt64 hSteamLeaderboard = UInt64.MinValue;

			if (p_iLeaderboard == 0)
			{
				if (p_iTimeMode == 0)
					hSteamLeaderboard = m_pxLeaderboards->hFullTimeLongestLifeAliveLeaderboard;
				else if (p_iTimeMode == 1)
					hSteamLeaderboard = m_pxLeaderboards->hFullTimeMostKillsLeaderboard;
				else if (p_iTimeMode == 2)
					hSteamLeaderboard = m_pxLeaderboards->hFullTimeHighestScoreLeaderboard;
				else
					hSteamLeaderboard = m_pxLeaderboards->hFullTimeRichestSurvivorLeaderboard;
			}
			else if (p_iLeaderboard == 1)
			{
				if (p_iTimeMode == 0)
					hSteamLeaderboard = m_pxLeaderboards->hTwelveHourLongestLifeAliveLeaderboard;
				else if (p_iTimeMode == 1)
					hSteamLeaderboard = m_pxLeaderboards->hTwelveHourMostKillsLeaderboard;
				else if (p_iTimeMode == 2)
					hSteamLeaderboard = m_pxLeaderboards->hTwelveHourHighestScoreLeaderboard;
				else
					hSteamLeaderboard = m_pxLeaderboards->hTwelveHourRichestSurvivorLeaderboard;
			}
			else if (p_iLeaderboard == 2)
			{
				if (p_iTimeMode == 0)
					hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourLongestLifeAliveLeaderboard;
				else if (p_iTimeMode == 1)
					hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourMostKillsLeaderboard;
				else if (p_iTimeMode == 2)
					hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourHighestScoreLeaderboard;
				else
					hSteamLeaderboard = m_pxLeaderboards->hTwentyFourHourRichestSurvivorLeaderboard;
			}
			else if (p_iLeaderboard == 3)
			{
				if (p_iTimeMode == 0)
					hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourLongestLifeAliveLeaderboard;
				else if (p_iTimeMode == 1)
					hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourMostKillsLeaderboard;
				else if (p_iTimeMode == 2)
					hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourHighestScoreLeaderboard;
				else
					hSteamLeaderboard = m_pxLeaderboards->hFourtyEightHourRichestSurvivorLeaderboard;
			}
			else if (p_iLeaderboard == 4)
				hSteamLeaderboard = m_pxLeaderboards->hZombiesKilledLeaderboard;
			else if (p_iLeaderboard == 5)
				hSteamLeaderboard = m_pxLeaderboards->hLivesDefeatLeaderboard;
			else if (p_iLeaderboard == 6)
				hSteamLeaderboard = m_pxLeaderboards->hScorePerMinuteLeaderboard;

			NativeMethods.submitScore(m_pxLeaderboards, hSteamLeaderboard, p_iScore, p_iUserID, p_iSteamHandle, p_ScoreType);
		}
	}
}
