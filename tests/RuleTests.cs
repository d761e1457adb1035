using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	[Fact]
	public void DropMergesEveryEqualNeighbourThenChainsAndStopsAtTheLevelLimit()
	{
		CGameManager clsGame = Arrange(-1, 0, "......|._3__.|.1$1_.|._4__.|.d_d_.|..e...", "1", "d");
		int nCoin = CCoinManager.Instance.GetCoin();
		// Two level-1 neighbours at once make level 3 (a combo of two), which then absorbs the 3, then the 4.
		string strLog = Printed(Drop(1, 2, 2)) + Printed("wait 4");
		// Two level-13 neighbours would make 15: capped at 14, beside a 14 that it never merges with.
		strLog += Printed(Drop(2, 2, 4)) + Printed("wait 4");
		Assert.Equal("......|.____.|._5__.|.____.|._e__.|..e...", Board(clsGame));
		// One combo of two a drop; the chained merges after it are single ones.
		Assert.Equal(2, Regex.Matches(strLog, "achievement_combo_3: 66.6").Count);
		// The coin cell pays once, for the level the chain ends at: (5 + 1) * 2.
		Assert.Equal(nCoin + 12, CCoinManager.Instance.GetCoin());
	}

	[Theory]
	// A row item: the 2 moves left and merges with the 2 at the wall; the 4 moves to the right wall.
	[InlineData("R", 3, 2, "......|......|2_2_4_|......|......|......", "......|......|_3___4|......|......|......")]
	// A column item: the 6 moves down to the wall; the 4 stays against the disabled cell above it, not jumping it.
	[InlineData("C", 2, 3, ".._...|......|..4...|.._...|..6...|.._...", ".._...|......|..4...|.._...|.._...|..6...")]
	public void ItemPushesBlocksAwayAcrossGapsUpToAWallOrADisabledCell(string strItem, int nX, int nY, string strBoard, string strExpected)
	{
		CGameManager clsGame = Arrange(-1, 0, strBoard, strItem);
		// The resumed round keeps the queued item's kind.
		Assert.Equal(CBlock.Property.ItemRow + "RCX".IndexOf(strItem), clsGame.m_clsBlockGroupFirst.GetBlock(0).GetProperty());
		Do(Drop(1, nX, nY));
		Do("wait 4");
		Assert.Equal(strExpected, Board(clsGame));
	}

	[Fact]
	public void TownLevelStartsAtEachMinimumPopulationUpToTheLast()
	{
		PlayerPrefs.SetInt("PlayCount", 2);
		Open("Game");
		CGameManager clsGame = Find<CGameManager>();
		Assert.Equal(0, clsGame.GetTownLevelAtPopulation(0));
		for (int nLevel = 1; nLevel <= 13; nLevel++)
		{
			int nMin = clsGame.GetTownPopulationAtLevel(nLevel);
			Assert.Equal(nLevel - 1, clsGame.GetTownLevelAtPopulation(nMin - 1));
			Assert.Equal(nLevel, clsGame.GetTownLevelAtPopulation(nMin));
		}
		Assert.Equal(13, clsGame.GetTownLevelAtPopulation(int.MaxValue));
	}

	[Fact]
	public void QueuedGroupsThatFitNowhereAreRerolledUntilOneFits()
	{
		// A full board but for three empty cells in an L at (1,1), (2,1), (1,2); neither queued shape fits there.
		CGameManager clsGame = Arrange(-1, 0, "010101|1__010|0_0101|101010|010101|101010", "01", "010", CBlockGroup.BlockType.Double_Diagonal_L, CBlockGroup.BlockType.Triple_RB);
		Assert.Equal(new[] { true, true, true, false, true, true, false, false, false, false }, clsGame.GetListCanPutBlockTypes());
		Assert.True((bool)Call(clsGame, "CheckSpaceAvailable", clsGame.m_clsBlockGroupFirst) || (bool)Call(clsGame, "CheckSpaceAvailable", clsGame.m_clsBlockGroupSecond));
	}

	[Fact]
	public void BackupRestoresExactlyWhatWasSavedUntilCleared()
	{
		List<BlockInfo> listCell = new List<BlockInfo> {
			new BlockInfo(new AXIS(0, 0), false, -1, CBlock.Property.NA, false),
			new BlockInfo(new AXIS(1, 0), true, -1, CBlock.Property.NA, true),
			new BlockInfo(new AXIS(5, 4), true, 12, CBlock.Property.Green, false) };
		Assert.False(CPlayBackup.Instance.LoadBackup(false, out _, out _, out _, out _));
		CPlayBackup.Instance.SaveBackup(7, 3, true, listCell);
		CPlayBackup.Instance.SaveGroupBackup(1, CBlockGroup.BlockType.Triple_RB, Blocks("21X"));
		CPlayBackup.Instance.SaveGroupBackup(2, CBlockGroup.BlockType.Single, Blocks("C"));
		Boot();

		Assert.True(CPlayBackup.Instance.LoadBackup(false, out List<BlockInfo> listLoaded, out int nTownLevel, out int nShuffle, out bool bWatchAd));
		Assert.Equal((7, 3, true), (nTownLevel, nShuffle, bWatchAd));
		Assert.Equal(Text(listCell), Text(listLoaded));
		Assert.True(CPlayBackup.Instance.LoadGroupBackup(1, out CBlockGroup.BlockType type, out listLoaded));
		Assert.Equal((CBlockGroup.BlockType.Triple_RB, Text(Blocks("21X"))), (type, Text(listLoaded)));
		Assert.True(CPlayBackup.Instance.LoadGroupBackup(2, out type, out listLoaded));
		Assert.Equal((CBlockGroup.BlockType.Single, Text(Blocks("C"))), (type, Text(listLoaded)));

		// Read with bClear, the round is gone afterwards, the groups too.
		Assert.True(CPlayBackup.Instance.LoadBackup(true, out listLoaded, out nTownLevel, out nShuffle, out bWatchAd));
		Assert.Equal(3, listLoaded.Count);
		Assert.False(CPlayBackup.Instance.LoadBackup(false, out listLoaded, out nTownLevel, out nShuffle, out bWatchAd));
		Assert.Equal((0, 0, false), (nTownLevel, nShuffle, bWatchAd));
		Assert.False(CPlayBackup.Instance.LoadGroupBackup(1, out type, out listLoaded));
		Assert.False(CPlayBackup.Instance.LoadGroupBackup(2, out type, out listLoaded));
	}

	static string Text(List<BlockInfo> listBlock)
	{
		return string.Join(";", listBlock.ConvertAll(b => string.Join(",", b.axis.X, b.axis.Y, b.bEnable, b.nLevel, b.nProperty, b.bCoinBlock)));
	}

	[Fact]
	public void HistoryKeepsTheTenBestFirstAndRanksScoresAmongThem()
	{
		Assert.Equal(0, CHistoryManager.Instance.GetBestScore());
		int[] arrScore = { 500, 100, 900, 300, 700, 100, 1100, 200, 800, 600, 400, 1000 };
		for (int i = 0; i < arrScore.Length; i++)
			CHistoryManager.Instance.SetHistory(arrScore[i], i % 4, "Rank_" + i + ".png", i % 5);
		Boot();

		CHistoryManager clsHistory = CHistoryManager.Instance;
		List<CHistoryManager.History> listHistory = clsHistory.GetHistoryList();
		Assert.Equal(new[] { 1100, 1000, 900, 800, 700, 600, 500, 400, 300, 200 }, listHistory.ConvertAll(h => h.nScore));
		Assert.Equal(("Rank_6.png", 2, 1), (listHistory[0].strFilename, listHistory[0].nTownLevel, listHistory[0].nSkinId));
		Assert.Equal(1100, clsHistory.GetBestScore());
		Assert.Equal((1, 4, 10), (clsHistory.GetRank(1200), clsHistory.GetRank(850), clsHistory.GetRank(200)));
		Assert.True(clsHistory.IsTopScore(200));
		Assert.False(clsHistory.IsTopScore(199));

		int nRank, nScore;
		clsHistory.GetUpperRankInfo(850, out nRank, out nScore);
		Assert.Equal((3, 900), (nRank, nScore));
		// An equal score is not above.
		clsHistory.GetUpperRankInfo(1000, out nRank, out nScore);
		Assert.Equal((1, 1100), (nRank, nScore));
		clsHistory.GetUpperRankInfo(1100, out nRank, out nScore);
		Assert.Equal((-1, 0), (nRank, nScore));

		// A tie goes ahead of the older entry; the tenth falls out.
		clsHistory.SetHistory(800, 3, "Tie.png", 1);
		listHistory = clsHistory.GetHistoryList();
		Assert.Equal(10, listHistory.Count);
		Assert.Equal(("Tie.png", "Rank_8.png", 300), (listHistory[3].strFilename, listHistory[4].strFilename, listHistory[9].nScore));
	}
}
