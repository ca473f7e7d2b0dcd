using System;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	/// <summary>
	/// The native stats block that SteamStats reads by offset: three ints, three floats, then the
	/// flag bytes at 24 (store requested), 25 (store confirmed), 26 (stats requested) and 27 (stats
	/// received).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CStatsAndAchievements
	{
		public Int32 m_nTotalGamesPlayed;
		public Int32 m_nTotalNumWins;
		public Int32 m_nTotalNumLosses;
		public Single m_flTotalFeetTraveled;
		public Single m_flMaxFeetTraveled;
		public Single m_flAverageSpeed;
		public Byte m_bStoreStats;
		public Byte m_bStoreConfirmed;
		public Byte m_bRequestedStats;
		public Byte m_bStatsReceived;
	}
}
