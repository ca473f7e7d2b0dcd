using System;
using SteamWrap;

/// <summary>
/// What a game does, against the Steam stand-in: stats, an achievement and a leaderboard.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SteamWrapper xSteam = new SteamWrapper();
		Console.WriteLine("InitializeSteam: " + xSteam.InitializeSteam());

		using SteamStats xStats = new SteamStats();
		// The state goes to 1 when the stats are asked for and to 3 once a frame has brought them.
		while (xStats.m_iStatsLoaded != 3)
		{
			xStats.UpdateStatsAchievements();
			xSteam.RunFrame();
		}
		xStats.m_nTotalGamesPlayed++;
		xStats.m_flTotalFeetTraveled += 120.5f;
		xStats.UpdateStats();
		while (xStats.m_iStatsLoaded != 5)
		{
			xSteam.RunFrame();
			xStats.UpdateStatsAchievements();
		}
		Console.WriteLine("Stored: " + xStats.m_nTotalGamesPlayed + " games, " + xStats.m_flTotalFeetTraveled + " feet");

		xStats.UnlockAchievement(1);
		Console.WriteLine("ACH_1: by id " + xStats.GotAchievement(1) + ", by name " + xStats.GotAchievement("ACH_1"));

		SteamLeaderboards xBoards = new SteamLeaderboards();
		while (xBoards.m_iProgress != 2)
		{
			xBoards.UpdateLeaderboards();
			xSteam.RunFrame();
		}
		// Score type 1 keeps the user's better score rather than replacing it.
		xBoards.SaveScore(4200, 0, 2, 0, 0, 1);
		xBoards.SwitchLeaderboard(0, 2, 0, 0);
		while (xBoards.m_iProgress != 4)
		{
			xSteam.RunFrame();
			xBoards.UpdateLeaderboards();
		}
		xBoards.BuildCurrentLeaderboardNames();
		for (Int32 i = 0; i < xBoards.GetCurrentLBEntryCount(); i++)
			Console.WriteLine("#" + xBoards.GetRankAtPosition(i) + " " + xBoards.GetNameAtPosition(i) + " " + xBoards.GetScoreAtPosition(i));

		Console.WriteLine("ExitSteam: " + xSteam.ExitSteam());
	}
}
