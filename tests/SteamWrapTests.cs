using System;
using System.Linq;
using SteamWrap;
using Xunit;

/// <summary>
/// The jobs a game does through SteamWrapper, SteamStats and SteamLeaderboards, against the Steam
/// stand-in. The stand-in holds static state, so every test is in this one class and plays users
/// and boards of its own.
/// </summary>
public class SteamWrapTests
{
	[Fact]
	public void InitializeSteamLogsOnAndExitSteamLogsOff()
	{
		SteamWrapper xSteam = LogOn("starter");
		using SteamStats xStats = new SteamStats();

		Assert.True(xStats.IsLoggedOn());
		xSteam.ExitSteam();
		Assert.False(xStats.IsLoggedOn());
	}

	[Fact]
	public void StringTestReturnsItsInput()
	{
		Assert.Equal("hello", new SteamWrapper().StringTest("hello"));
	}

	[Fact]
	public void StatsAreLoadedStoredAndReloadedForTheirOwnUser()
	{
		SteamWrapper xSteam = new SteamWrapper();
		// With no one logged on the poll stays at 0 and asks for nothing.
		xSteam.ExitSteam();
		using SteamStats xStats = new SteamStats();

		xStats.UpdateStatsAchievements();
		Assert.Equal(0, xStats.m_iStatsLoaded);

		xSteam = LogOn("runner");
		xStats.UpdateStatsAchievements();
		Assert.Equal(1, xStats.m_iStatsLoaded);
		xSteam.RunFrame();
		xStats.UpdateStatsAchievements();
		// One frame brings the stats: 1 means asked and 3 means received. A new user's stats are
		// all 0.
		Assert.Equal(3, xStats.m_iStatsLoaded);
		Assert.Equal(0, xStats.m_nTotalGamesPlayed);

		xStats.m_nTotalGamesPlayed = 1;
		xStats.m_nTotalNumWins = 2;
		xStats.m_nTotalNumLosses = 3;
		xStats.m_flTotalFeetTraveled = 4.5f;
		xStats.m_flMaxFeetTraveled = 5.5f;
		xStats.m_flAverageSpeed = 6.5f;
		// UpdateStats takes the state to 4 on the next poll, and to 5 once a frame has stored the
		// stats.
		xStats.UpdateStats();
		xStats.UpdateStatsAchievements();
		Assert.Equal(4, xStats.m_iStatsLoaded);
		xSteam.RunFrame();
		xStats.UpdateStatsAchievements();
		Assert.Equal(5, xStats.m_iStatsLoaded);

		// The reload drops this unsaved 9 and brings back the six values stored above.
		xStats.m_nTotalGamesPlayed = 9;
		xStats.ReloadStats();
		xStats.UpdateStatsAchievements();
		xSteam.RunFrame();
		xStats.UpdateStatsAchievements();
		Assert.Equal(3, xStats.m_iStatsLoaded);
		Assert.Equal((1, 2, 3), (xStats.m_nTotalGamesPlayed, xStats.m_nTotalNumWins, xStats.m_nTotalNumLosses));
		Assert.Equal((4.5f, 5.5f, 6.5f), (xStats.m_flTotalFeetTraveled, xStats.m_flMaxFeetTraveled, xStats.m_flAverageSpeed));

		xSteam = LogOn("walker");
		using SteamStats xOther = new SteamStats();
		xOther.UpdateStatsAchievements();
		xSteam.RunFrame();
		xOther.UpdateStatsAchievements();
		Assert.Equal(3, xOther.m_iStatsLoaded);
		// A second user starts from 0, so stored stats belong to each user alone.
		Assert.Equal(0, xOther.m_nTotalGamesPlayed);

		xOther.Dispose();
		xOther.Dispose();
	}

	[Fact]
	public void AnUnlockedAchievementIsTheUsersByIdAndByName()
	{
		LogOn("hunter");
		using SteamStats xStats = new SteamStats();

		xStats.UnlockAchievement(3);
		Assert.True(xStats.GotAchievement(3));
		Assert.True(xStats.GotAchievement("ACH_3"));
		Assert.False(xStats.GotAchievement(4));

		// Achievements are read for whoever is logged on, so another user lacks number 3.
		LogOn("bystander");
		Assert.False(xStats.GotAchievement(3));
	}

	[Fact]
	public void LeaderboardsLoadAllNineteenBoardsAndSwitchOnlyOnceLoaded()
	{
		SteamWrapper xSteam = LogOn("loader");
		SteamLeaderboards xBoards = new SteamLeaderboards();

		// Switching before the boards have loaded leaves the progress at 0.
		xBoards.SwitchLeaderboard(0, 0, 0, 0);
		Assert.Equal(0, xBoards.m_iProgress);
		xBoards.UpdateLeaderboards();
		Assert.Equal(1, xBoards.m_iProgress);
		xSteam.RunFrame();
		xBoards.UpdateLeaderboards();
		Assert.Equal(2, xBoards.m_iProgress);
		// 19 is one handle for each board field of CLeaderboards, all found in one frame.
		Assert.Equal(19, xBoards.GetInternalProgress());
	}

	[Fact]
	public void ScoresComeBackHighestFirstWithRanksAndNames()
	{
		Submit("ann", 4, 10, 1);
		Submit("bob", 4, 30, 1);
		SteamWrapper xSteam = LogOn("ann");
		SteamLeaderboards xBoards = Loaded(xSteam);

		// Bob's 30 outranks Ann's 10. Position 2 lies past the two rows, and no test scores on
		// board 5.
		Assert.Equal(new[] { "1 bob 30", "2 ann 10" }, Rows(xSteam, xBoards, 4, 0, 0));
		Assert.Equal("*Error fetching name!*", xBoards.GetNameAtPosition(2));
		Assert.Empty(Rows(xSteam, xBoards, 5, 0, 0));
	}

	[Fact]
	public void AnUploadKeepsTheBestScoreUnlessItReplaces()
	{
		Submit("keeper", 0, 20, 1);
		// With score type 1 the 50 stays over the later 30. Type 2 below replaces it.
		Submit("keeper", 0, 50, 1);
		Submit("keeper", 0, 30, 1);
		SteamWrapper xSteam = LogOn("keeper");
		SteamLeaderboards xBoards = Loaded(xSteam);

		Assert.Equal(new[] { "1 keeper 50" }, Rows(xSteam, xBoards, 0, 0, 0));
		Submit("keeper", 0, 30, 2);
		Assert.Equal(new[] { "1 keeper 30" }, Rows(xSteam, xBoards, 0, 0, 0));
	}

	[Fact]
	public void AroundTheUserAndFriendsAndAnOffsetPastTheEnd()
	{
		// Player i scores 80 - 10i, so player1 has 70 at rank 1 and player7 has 10 at rank 7.
		for (Int32 i = 1; i <= 7; i++)
			Submit("player" + i, 6, 80 - i * 10, 1);
		SteamWrapper xSteam = LogOn("player7");
		SteamLeaderboards xBoards = Loaded(xSteam);

		// Around the user asks for rows from 4 above to 5 below rank 7, that is ranks 3 to 12, and
		// only 3 to 7 exist. Search type 2 gives all seven rows, and offset 7 on the global board
		// starts at rank 8, past the end.
		String[] asAround = Rows(xSteam, xBoards, 6, 1, 0);
		Assert.Equal(new[] { "3 player3 50", "7 player7 10" }, new[] { asAround.First(), asAround.Last() });
		Assert.Equal(5, asAround.Length);
		Assert.Equal(7, Rows(xSteam, xBoards, 6, 2, 0).Length);
		Assert.Empty(Rows(xSteam, xBoards, 6, 0, 7));

		xSteam = LogOn("player1");
		// From rank 1 the rows run from rank -3 to 6. A user with no row on the board gets no
		// rows.
		Assert.Equal("6 player6 20", Rows(xSteam, xBoards, 6, 1, 0).Last());
		xSteam = LogOn("outsider");
		Assert.Empty(Rows(xSteam, xBoards, 6, 1, 0));
	}

	/// <summary>
	/// Logs the named user on, as a game does at its start.
	/// </summary>
	private static SteamWrapper LogOn(String p_sName)
	{
		SteamWrapper xSteam = new SteamWrapper();

		// ExitSteam comes first so that Init logs on the given name rather than the user still
		// logged on.
		xSteam.ExitSteam();
		SteamAPI.LogOn(p_sName);
		Assert.Equal(0, xSteam.InitializeSteam());
		return xSteam;
	}

	private static SteamLeaderboards Loaded(SteamWrapper p_xSteam)
	{
		SteamLeaderboards xBoards = new SteamLeaderboards();

		xBoards.UpdateLeaderboards();
		p_xSteam.RunFrame();
		xBoards.UpdateLeaderboards();
		return xBoards;
	}

	private static void Submit(String p_sName, Int32 p_iBoard, Int32 p_iScore, Int32 p_iScoreType)
	{
		SteamWrapper xSteam = LogOn(p_sName);

		Loaded(xSteam).SaveScore(p_iScore, p_iBoard, 0, 0, 0, p_iScoreType);
		// The frame delivers the upload that SaveScore asked for.
		xSteam.RunFrame();
	}

	/// <summary>
	/// Switches to the board (time mode 0) and gives each downloaded row as rank, name and score.
	/// </summary>
	private static String[] Rows(SteamWrapper p_xSteam, SteamLeaderboards p_xBoards, Int32 p_iBoard, Int32 p_iSearchType, Int32 p_iOffset)
	{
		p_xBoards.SwitchLeaderboard(p_iBoard, 0, p_iSearchType, p_iOffset);
		p_xSteam.RunFrame();
		p_xBoards.UpdateLeaderboards();
		// Progress 4 marks the download as arrived.
		Assert.Equal(4, p_xBoards.m_iProgress);
		p_xBoards.BuildCurrentLeaderboardNames();
		return Enumerable.Range(0, p_xBoards.GetCurrentLBEntryCount()).Select(i => p_xBoards.GetRankAtPosition(i) + " " + p_xBoards.GetNameAtPosition(i) + " " + p_xBoards.GetScoreAtPosition(i)).ToArray();
	}
}
