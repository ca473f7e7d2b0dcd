/*
 * Mirrors a native stats object into public fields and writes them back, with m_iStatsLoaded as a
 * state that callers advance by calling UpdateStatsAchievements repeatedly. Loading starts at 0
 * and is polled until stats arrive (state 3), when six values are copied from the start of the
 * native object. UpdateStats writes them back and sets state 4, which is polled until a native
 * byte sets 5. The native object is created in the constructor and freed by Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	public class SteamStats : IDisposable
	{
		public int m_iStatsLoaded;
		public int m_nTotalGamesPlayed;
		public int m_nTotalNumWins;
		public int m_nTotalNumLosses;
		public float m_flTotalFeetTraveled;
		public float m_flMaxFeetTraveled;
		public float m_flAverageSpeed;

		private unsafe CStatsAndAchievements* m_pxStatsAndAchievements;

		public unsafe SteamStats()
		{
			m_iStatsLoaded = 0;
			m_nTotalGamesPlayed = 0;
			m_nTotalNumWins = 0;
			m_nTotalNumLosses = 0;
			m_flTotalFeetTraveled = 0f;
			m_flMaxFeetTraveled = 0f;
			m_flAverageSpeed = 0f;
			m_pxStatsAndAchievements = NativeMethods.newClientStatsAchievs();
		}

		private unsafe void releaseMem()
		{
			if (m_pxStatsAndAchievements != null)
			{
				NativeMethods.freeClientStatsAchievs(m_pxStatsAndAchievements);
				// Nulling the pointer makes a second Dispose skip the native free.
				m_pxStatsAndAchievements = null;
			}
		}

		public unsafe void UpdateStatsAchievements()
		{
			if (m_iStatsLoaded == 0)
				m_iStatsLoaded = NativeMethods.LoadStatsAchievements(m_pxStatsAndAchievements);

			if (m_iStatsLoaded < 3)
			{
				if (NativeMethods.StatsReceived(m_pxStatsAndAchievements))
				{
					m_iStatsLoaded = 3;
					// Read by offset: three 32-bit ints at bytes 0, 4 and 8, then floats at bytes
					// 12, 16 and 20 (a float pointer plus 3 is 12 bytes).
					m_nTotalGamesPlayed = *((Int32*)m_pxStatsAndAchievements + 0);
					m_nTotalNumWins = *((Int32*)m_pxStatsAndAchievements + 1);
					m_nTotalNumLosses = *((Int32*)m_pxStatsAndAchievements + 2);
					m_flTotalFeetTraveled = *((float*)m_pxStatsAndAchievements + 3);
					m_flMaxFeetTraveled = *((float*)m_pxStatsAndAchievements + 4);
					m_flAverageSpeed = *((float*)m_pxStatsAndAchievements + 5);
				}
			}

			if (m_iStatsLoaded == 4)
			{
				// Reached only after UpdateStats; a nonzero byte at offset 25 ends the wait.
				if (*((byte*)m_pxStatsAndAchievements + 25) != 0)
					m_iStatsLoaded = 5;
			}
		}

		public unsafe Boolean IsLoggedOn()
		{
			return NativeMethods.IsInitialized(m_pxStatsAndAchievements);
		}

		public unsafe void UpdateStats()
		{
			// Writes the fields at the same offsets the load reads, then sets the byte at offset
			// 24 to 1.
			m_iStatsLoaded = 4;
			*((Int32*)m_pxStatsAndAchievements + 0) = m_nTotalGamesPlayed;
			*((Int32*)m_pxStatsAndAchievements + 1) = m_nTotalNumWins;
			*((Int32*)m_pxStatsAndAchievements + 2) = m_nTotalNumLosses;
			*((float*)m_pxStatsAndAchievements + 3) = m_flTotalFeetTraveled;
			*((float*)m_pxStatsAndAchievements + 4) = m_flMaxFeetTraveled;
			*((float*)m_pxStatsAndAchievements + 5) = m_flAverageSpeed;			
			*((sbyte*)m_pxStatsAndAchievements + 24) = 1;
		}

		public unsafe void ReloadStats()
		{
			// Returning to 0 makes the next update request a new load; the byte at offset 26 is
			// cleared as well.
			m_iStatsLoaded = 0;
			*((sbyte*)m_pxStatsAndAchievements + 26) = 0;
		}

		public unsafe Boolean GotAchievement(Int32 p_iAchievementID)
		{
			return NativeMethods.GotAchievement(m_pxStatsAndAchievements, p_iAchievementID);
		}

		public unsafe Boolean GotAchievement(String p_string)
		{
			// The ANSI copy is owned here and freed once the native call returns.
			sbyte* pchName = StringToNative(p_string);
			Boolean bGot = NativeMethods.GotAchievement(m_pxStatsAndAchievements, pchName);

			Marshal.FreeHGlobal((IntPtr)pchName);
			return bGot;
		}

		public unsafe void UnlockAchievement(Int32 p_iAchievement)
		{
			NativeMethods.SetAchievement(m_pxStatsAndAchievements, p_iAchievement);
		}

		private unsafe String NativeToString(sbyte* p_chars)
		{
			return Marshal.PtrToStringAnsi((IntPtr)p_chars);
		}

		private unsafe sbyte* StringToNative(String p_string)
		{
			IntPtr pHandle = Marshal.StringToHGlobalAnsi(p_string);
			return (sbyte*)pHandle.ToPointer();
		}

		protected virtual void Dispose(Boolean p_bDisposing)
		{
			if (p_bDisposing)
				releaseMem();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
