using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
	static readonly int[] s_nCellX = { 133, 296, 459, 621, 784, 947 };
	static readonly int[] s_nCellY = { 1344, 1181, 1018, 856, 693, 530 };

	// Resumes a round on this board: rows top to bottom split by '|', '#' a disabled cell, '.' an empty one, '$' an
	// empty coin cell, a hex digit a green block of that level. A group has one char a cell: a level, or R, C, X for a
	// row, column or cross item (saved as the game saves items, at level 0).
	void Arrange(string strBoard, CBlockGroup.BlockType type1, string strGroup1, CBlockGroup.BlockType type2 = CBlockGroup.BlockType.Single, string strGroup2 = "0")
	{
		string[] arrRow = strBoard.Split('|');
		List<BlockInfo> listCell = new List<BlockInfo>();
		for (int y = 0; y < 6; y++)
			for (int x = 0; x < 6; x++)
			{
				char c = arrRow[y][x];
				int nLevel = Uri.IsHexDigit(c) ? Convert.ToInt32(c.ToString(), 16) : -1;
				listCell.Add(new BlockInfo(new AXIS(x, y), c != '#', nLevel, nLevel >= 0 ? CBlock.Property.Green : CBlock.Property.NA, c == '$'));
			}
		PlayerPrefs.SetInt("PlayCount", 2);
		CPlayBackup.Instance.SaveBackup(-1, 0, false, listCell);
		CPlayBackup.Instance.SaveGroupBackup(1, type1, Group(strGroup1));
		CPlayBackup.Instance.SaveGroupBackup(2, type2, Group(strGroup2));
		Open("Game");
	}

	static List<BlockInfo> Group(string strCells)
	{
		List<BlockInfo> listBlock = new List<BlockInfo>();
		foreach (char c in strCells)
		{
			int nItem = "RCX".IndexOf(c);
			listBlock.Add(new BlockInfo(new AXIS(0, 0), true, nItem >= 0 ? 0 : Convert.ToInt32(c.ToString(), 16), nItem >= 0 ? CBlock.Property.ItemRow + nItem : CBlock.Property.Green, false));
		}
		return listBlock;
	}

	// Drops a queued single block on cell (nX, nY) as a player would, and lets every move and merge end.
	void Drop(int nGroup, int nX, int nY)
	{
		Do(string.Format("drag {0} 260 {1} {2}", nGroup == 1 ? 320 : 760, s_nCellX[nX], s_nCellY[nY] - 160));
		EngineHost.Run(4f);
	}

	static string Board()
	{
		CGameManager clsGame = Find<CGameManager>();
		string strBoard = "";
		for (int y = 0; y < 6; y++)
		{
			for (int x = 0; x < 6; x++)
			{
				CBlock clsBlock = clsGame.GetBlock(x, y);
				strBoard += !clsBlock.IsEnabled ? '#' : clsBlock.Level < 0 ? '.' : clsBlock.Level.ToString("x")[0];
			}
			strBoard += y < 5 ? "|" : "";
		}
		return strBoard;
	}

	[Fact]
	public void DropMergesEveryEqualNeighbourThenChainsAndStopsAtTheLevelLimit()
	{
		Arrange("######|#.3..#|#1$1.#|#.4..#|#d.d.#|##e###", CBlockGroup.BlockType.Single, "1", CBlockGroup.BlockType.Single, "d");
		int nCoin = CCoinManager.Instance.GetCoin();
		TextWriter errPrev = Console.Error;
		StringWriter err = new StringWriter();
		Console.SetError(err);
		try
		{
			// Two level-1 neighbours at once make level 3 (a combo of two), which then absorbs the 3, then the 4.
			Drop(1, 2, 2);
			// Two level-13 neighbours would make 15: capped at 14, beside a 14 that it never merges with.
			Drop(2, 2, 4);
		}
		finally
		{
			Console.SetError(errPrev);
		}
		Assert.Equal("######|#....#|#.5..#|#....#|#.e..#|##e###", Board());
		// One combo of two a drop; the chained merges after it are single ones.
		Assert.Equal(2, Regex.Matches(err.ToString(), "achievement_combo_3: 66.6").Count);
		// The coin cell pays once, for the level the chain ends at: (5 + 1) * 2.
		Assert.Equal(nCoin + 12, CCoinManager.Instance.GetCoin());
	}

	[Theory]
	// A row item: the 2 moves left and merges with the 2 at the wall; the 4 moves to the right wall.
	[InlineData("R", 3, 2, "######|######|2.2.4.|######|######|######", "######|######|.3...4|######|######|######")]
	// A column item: the 6 moves down to the wall; the 4 stays against the disabled cell above it, not jumping it.
	[InlineData("C", 2, 3, "##.###|######|##4###|##.###|##6###|##.###", "##.###|######|##4###|##.###|##.###|##6###")]
	// A cross item pushes along its row and column at once; the 1 and the 4 already against a wall or gap stay.
	[InlineData("X", 2, 2, "##.###|##3###|1...2.|##.###|##4###|######", "##3###|##.###|1....2|##.###|##4###|######")]
	public void ItemPushesBlocksAwayAcrossGapsUpToAWallOrADisabledCell(string strItem, int nX, int nY, string strBoard, string strExpected)
	{
		Arrange(strBoard, CBlockGroup.BlockType.Single, strItem);
		// The resumed round keeps the queued item's kind.
		Assert.Equal(CBlock.Property.ItemRow + "RCX".IndexOf(strItem), Find<CGameManager>().m_clsBlockGroupFirst.GetBlock(0).GetProperty());
		Drop(1, nX, nY);
		Assert.Equal(strExpected, Board());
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
		Arrange("010101|1..010|0.0101|101010|010101|101010", CBlockGroup.BlockType.Double_Diagonal_L, "01", CBlockGroup.BlockType.Triple_RB, "010");
		CGameManager clsGame = Find<CGameManager>();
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
		CPlayBackup.Instance.SaveGroupBackup(1, CBlockGroup.BlockType.Triple_RB, Group("21X"));
		CPlayBackup.Instance.SaveGroupBackup(2, CBlockGroup.BlockType.Single, Group("C"));
		Boot();

		Assert.True(CPlayBackup.Instance.LoadBackup(false, out List<BlockInfo> listLoaded, out int nTownLevel, out int nShuffle, out bool bWatchAd));
		Assert.Equal((7, 3, true), (nTownLevel, nShuffle, bWatchAd));
		Assert.Equal(Text(listCell), Text(listLoaded));
		Assert.True(CPlayBackup.Instance.LoadGroupBackup(1, out CBlockGroup.BlockType type, out listLoaded));
		Assert.Equal((CBlockGroup.BlockType.Triple_RB, Text(Group("21X"))), (type, Text(listLoaded)));
		Assert.True(CPlayBackup.Instance.LoadGroupBackup(2, out type, out listLoaded));
		Assert.Equal((CBlockGroup.BlockType.Single, Text(Group("C"))), (type, Text(listLoaded)));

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

	[Fact]
	public void LocalizationTableReadsKeyTabValueLinesAndThrowsOnADuplicateKey()
	{
		string strResources = EngineHost.ResourcesPath;
		string strTable = Path.Combine(m_strData, "Res", "Localization", "Localization.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(strTable));
		try
		{
			EngineHost.ResourcesPath = Path.Combine(m_strData, "Res");
			File.WriteAllText(strTable, "TEXT_A\tOne\\nTwo\nTEXT_NO_TAB\nTEXT_B\tLeft\tRight\n");
			// The base table, whatever the machine's language.
			CTypeDef.Instance.m_strTestLanguage = "English";
			Assert.Equal("One\nTwo", CLocalizationManager.Instance.GetLocString("TEXT_A"));
			Assert.Equal("", CLocalizationManager.Instance.GetLocString("TEXT_NO_TAB"));
			Assert.Equal("Left", CLocalizationManager.Instance.GetLocString("TEXT_B"));
			Assert.Equal("", CLocalizationManager.Instance.GetLocString("TEXT_MISSING"));

			Boot();
			File.WriteAllText(strTable, "TEXT_A\tOne\nTEXT_A\tAgain\nTEXT_B\tB\n");
			CTypeDef.Instance.m_strTestLanguage = "English";
			Assert.Throws<ArgumentException>(() => CLocalizationManager.Instance.GetLocString("TEXT_B"));
			// The table stays as far as it was read.
			Assert.Equal(("One", ""), (CLocalizationManager.Instance.GetLocString("TEXT_A"), CLocalizationManager.Instance.GetLocString("TEXT_B")));
		}
		finally
		{
			EngineHost.ResourcesPath = strResources;
		}
	}
}
