/*
 * Starts and stops the Steam API, pumps its callbacks each frame, and converts strings between
 * managed and unmanaged ANSI memory; GetInt and GetFloat return fixed values set in the
 * constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace SteamWrap
{
	public class SteamWrapper
	{
		int iX;
		float fY;
		bool bLoaded;

		public int iPublicZ;

		/// <summary>
		/// Reads single-byte ANSI text on every platform.
		/// </summary>
		public static unsafe String NativeToString(sbyte* p_chars)
		{
			return Marshal.PtrToStringAnsi((IntPtr)p_chars);
		}

		/// <summary>
		/// Reads the ANSI text that StringToConstNative writes.
		/// </summary>
		public static unsafe String ConstNativeToString(sbyte* p_chars)
		{
			return Marshal.PtrToStringAnsi((IntPtr)p_chars);
		}

		public static unsafe sbyte* StringToNative(String p_string)
		{
			// The caller owns the returned memory and must release it with Marshal.FreeHGlobal, as
			// StringTest does.
			IntPtr pHandle = Marshal.StringToHGlobalAnsi(p_string);
			return (sbyte*)pHandle.ToPointer();
		}

		public unsafe sbyte* StringToConstNative(String p_string)
		{
			IntPtr pHandle = Marshal.StringToHGlobalAnsi(p_string);
			
			return (sbyte*)pHandle.ToPointer();
		}

		public SteamWrapper()
		{
			iX = 1;
			fY = 3.4f;
			iPublicZ = 1336;
			bLoaded = false;
		}

		public int GetInt()
		{
			return iX;
		}

		public float GetFloat()
		{
			return fY;
		}

		public int InitializeSteam()
		{
			// Returns -1 when Steam is not running, 2 when initialization fails and 0 on success,
			// the only case that sets bLoaded.
			if (!NativeMethods.SteamAPI_IsSteamRunning())
				return -1;

			if (!NativeMethods.SteamAPI_Init())
				return 2;

			bLoaded = true;

			return 0;
		}

		public int ExitSteam()
		{
			bLoaded = false;

			// Shutdown runs whether or not InitializeSteam succeeded.
			NativeMethods.SteamAPI_Shutdown();

			return 0;
		}

		public void RunFrame()
		{
			NativeMethods.SteamAPI_RunCallbacks();
		}

		public unsafe String StringTest(String p_entryString)
		{
			sbyte* somechars = StringToConstNative(p_entryString);
			// Characters outside the system ANSI code page may not survive this round trip.
			String sText = ConstNativeToString(somechars);

			Marshal.FreeHGlobal((IntPtr)somechars);
			return sText;
		}



	}
}
