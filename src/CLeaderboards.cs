using System;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	/// <summary>
	/// The native leaderboards: the nineteen board handles, each board named as its field less
	/// h and Leaderboard, then the names file's path and the rows of the last download.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct CLeaderboards
	{
		public const Int32 c_iMaxEntries = 10;

		public UInt64 hFullTimeLongestLifeAliveLeaderboard;
		public UInt64 hFullTimeMostKillsLeaderboard;
		public UInt64 hFullTimeHighestScoreLeaderboard;
		public UInt64 hFullTimeRichestSurvivorLeaderboard;
		public UInt64 hTwelveHourLongestLifeAliveLeaderboard;
		public UInt64 hTwelveHourMostKillsLeaderboard;
		public UInt64 hTwelveHourHighestScoreLeaderboard;
		public UInt64 hTwelveHourRichestSurvivorLeaderboard;
		public UInt64 hTwentyFourHourLongestLifeAliveLeaderboard;
		public UInt64 hTwentyFourHourMostKillsLeaderboard;
		public UInt64 hTwentyFourHourHighestScoreLeaderboard;
		public UInt64 hTwentyFourHourRichestSurvivorLeaderboard;
		public UInt64 hFourtyEightHourLongestLifeAliveLeaderboard;
		public UInt64 hFourtyEightHourMostKillsLeaderboard;
		public UInt64 hFourtyEightHourHighestScoreLeaderboard;
		public UInt64 hFourtyEightHourRichestSurvivorLeaderboard;
		public UInt64 hZombiesKilledLeaderboard;
		public UInt64 hLivesDefeatLeaderboard;
		public UInt64 hScorePerMinuteLeaderboard;

		public char* m_pchFilePath;
		public Int32 m_iHandlesFound;
		public Int32 m_iEntryCount;
		public Byte m_bDownloaded;
		public fixed UInt64 m_aiEntryUser[c_iMaxEntries];
		public fixed Int32 m_aiEntryRank[c_iMaxEntries];
		public fixed Int32 m_aiEntryScore[c_iMaxEntries];
	}
}
