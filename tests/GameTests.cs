/*
 * Drives the Game scene with scripted drops, taps and waits, then checks the board, score, town,
 * shuffles, dialogs and saved preferences. Each test seeds PlayerPrefs or a board, issues commands
 * through Do and reads state back through Find, Field, Board and Printed. The four static helpers
 * seed a score history, render a block group as text, read a UI Text and read the private shuffle
 * count. The resume test compares their output before and after a restart, so they must keep
 * giving the same form for the same state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class GameTests : GameTest
{
	/// <summary>
	/// Writes one entry per score from index 0 upward, all with the same trailing fields, then sets
	/// HistoryCount to the number written. A later call overwrites entries from 0 and resets the
	/// count, which the game-over case uses to replace its history mid-test.
	/// </summary>
	static void History(params int[] scores)
	{
		for (int i = 0; i < scores.Length; i++)
			PlayerPrefs.SetString("History_" + i, scores[i] + "|0|1|Rank_x.png");
		PlayerPrefs.SetInt("HistoryCount", scores.Length);
	}

	/// <summary>
	/// Gives the block type, then one property-and-level token per block in list order, so a change
	/// of kind, level or order in either group changes the string.
	/// </summary>
	static string Group(CBlockGroup clsGroup)
	{
		string str = clsGroup.GetBlockType().ToString();
		foreach (GameObject obj in clsGroup.GetBlockList())
			str += " " + obj.GetComponent<CBlock>().GetProperty() + obj.GetComponent<CBlock>().Level;
		return str;
	}

	static string TextOf(GameObject obj)
	{
		return obj.GetComponent<Text>().text;
	}

	/// <summary>
	/// Reads the private counter through its name string, so renaming m_nShuffleCount breaks every
	/// check that uses it.
	/// </summary>
	static int Shuffles(CGameManager clsGame)
	{
		return Field<int>(clsGame, "m_nShuffleCount");
	}

	[Fact]
	public void TutorialRoundsRunTheirScriptedStepsThenTheFirstRoundStartsOnTheTownField()
	{
		// With no PlayCount saved, Game opens in the tutorial, which the guiding hand image marks.
		Open("Game");
		Assert.Contains("img_hand", EngineHost.ScreenPrint());
		// Off the hand's cell: the group goes back.
		Do(Drop(1, 1, 2));
		// The target cell stays empty, so a drop away from the guided cell is refused and the
		// script does not advance.
		Assert.True(Find<CGameManager>().GetBlock(1, 2).IsEmpty);
		// Round 0 ends with a level 3 at (3, 3), round 1 with a level 5 at (3, 5).
		string[][] arrDrops = {
			new[] { Drop(1, 2, 3), Drop(2, 3, 3), Drop(1, 3, 4), Drop(2, 2, 3), Drop(1, 3, 3) },
			new[] { Drop(1, 1, 5), Drop(2, 5, 3), Drop(1, 2, 2), Drop(2, 1, 5), Drop(1, 0, 5) } };
		// Two scripted rounds, each ending with Retry: each checks its merge result, then that the
		// round was counted before the next one starts.
		for (int nRound = 0; nRound < 2; nRound++)
		{
			Assert.Contains("img_hand", EngineHost.ScreenPrint());
			foreach (string strDrop in arrDrops[nRound])
			{
				Do(strDrop);
				// Waiting between drops lets each merge settle before the next scripted drop
				// lands.
				Do("wait 3");
			}
			Assert.Equal(3 + 2 * nRound, Find<CGameManager>().GetBlock(3, 3 + 2 * nRound).Level);
			Do("wait 5");
			// PlayCount is 1 after round 0 and 2 after round 1, so tutorial rounds count as plays.
			Assert.Equal(nRound + 1, PlayerPrefs.GetInt("PlayCount"));
			Do("tap Retry");
			Do("wait 2");
		}
		// After both tutorial rounds, a normal first round runs under the end-of-tutorial dialog:
		// 12 enabled cells, a population from 10 to 50, a single block leading and one block
		// queued.
		CGameManager clsGame = Find<CGameManager>();
		Assert.True(clsGame.m_objEndTutorialDialog.activeSelf);
		Assert.DoesNotContain("img_hand", EngineHost.ScreenPrint());
		Assert.Equal(12, clsGame.GetEnabledBlockCount());
		Assert.InRange(clsGame.GetTotalScorePoint(), 10, 50);
		Assert.Equal(CBlockGroup.BlockType.Single, clsGame.m_clsBlockGroupFirst.GetBlockType());
		Assert.Equal(1, clsGame.m_clsBlockGroupSecond.GetBlockCount());
		Do("tap Ok");
		Assert.False(clsGame.m_objEndTutorialDialog.activeSelf);
	}

	[Fact]
	public void DropsMergeEqualNeighboursInCombosAndChainsAndTheTownFollows()
	{
		History(1000, 100);
		// In the board strings, each of the six rows is a y and each character an x: '.' is a
		// disabled cell, '_' an empty enabled cell, a digit a block level. The starting 40 lies
		// below the 100 entry, and the label names that entry's rank 2.
		CGameManager clsGame = Arrange(0, 0, "......|..2...|.0_0..|..3...|......|......");
		Assert.Equal(40, clsGame.GetTotalScorePoint());
		Assert.Equal("Rank 2", TextOf(clsGame.m_uiBestText));
		Assert.Contains("Building_2_1", EngineHost.ScreenPrint());

		// The drop at (2, 2) touches both 0s, the 2 above and the 3 below, and all of them merge
		// into the single 4 at the drop cell.
		Do(Drop(1, 2, 2));
		Do("wait 4");
		Assert.Equal("......|.._...|._4_..|.._...|......|......", Board(clsGame));
		Assert.Equal(130, clsGame.GetTotalScorePoint());
		// At 130 the only entry above is the best, so the label reads Best and the board shows the
		// 1,000 to beat.
		Assert.Equal("Best", TextOf(clsGame.m_uiBestText));
		Assert.Equal("1,000", TextOf(clsGame.m_objScoreBoard.GetComponent<CScoreBoard>().m_objBestScore));
		string strScreen = EngineHost.ScreenPrint();
		// The same building slot changes from its _1 object to a _2 object with a new sprite as
		// the population grows.
		Assert.Contains("Sprite Building_2_2 \"Building/building_05\"", strScreen);
		Assert.DoesNotContain("Building_2_1", strScreen);
	}

	[Fact]
	public void ACrossItemPushesBlocksApartAndACoinCellPaysTheBlockLandingOnIt()
	{
		// The queued X item drops into the gap at (2, 2); '$' marks an enabled coin cell.
		CGameManager clsGame = Arrange(0, 0, ".._...|..4...|_1__3$|.._...|..2...|.._...", "X");
		Do(Drop(1, 2, 2));
		Do("wait 3");
		// The item pushes in all four directions up to the wall: 4 from (2, 1) to (2, 0), 1 to (0,
		// 2), 3 onto the coin cell at (5, 2), 2 to (2, 5). The item's own cell ends empty.
		Assert.Equal("..4...|.._...|1____3|.._...|.._...|..2...", Board(clsGame));
		// The 3 landing on the coin cell pays (3 + 1) * 2 = 8, and the board then holds no coin
		// cell.
		Assert.Equal(8, PlayerPrefs.GetInt("Coin"));
		Assert.False(Field<bool>(clsGame, "m_bExistCoinBlock"));
	}

	[Fact]
	public void ATownLevelUpGrowsTheFieldGivesItsShuffleAndTheWatchedAdBonus()
	{
		// Starts at town level 2 with no shuffles. It has 15 enabled cells, because row 4 has only
		// three, and queues a 6 for the 6 at (2, 2).
		CGameManager clsGame = Arrange(2, 0, "......|.____.|._6__.|.____.|.___..|......", "6");
		CTownLevelupDialog clsDialog = clsGame.m_objTownLevelUp.GetComponent<CTownLevelupDialog>();
		// This seed rolls the coin bonus for the ad.
		UnityEngine.Random.InitState(2);
		Do(Drop(1, 3, 2));
		Do("wait 3");
		Assert.True(clsGame.m_objTownLevelUp.activeSelf);
		Assert.Equal("MIDDLE VILLAGE", clsDialog.m_uiTextTownName.text);
		Assert.Equal("+1", clsDialog.m_uiTextFieldCount.text);
		Assert.Equal("+1", clsDialog.m_uiTextShuffleCount.text);
		Assert.Equal("+140", clsDialog.m_uiTextAdBounsCount.text);

		// After the ad, its button hides. The 140 coins are in the prefs once the dialog is left.
		Do("tap AdBonus");
		Do("wait 3");
		Assert.False(clsDialog.m_objAdButton.activeSelf);
		Do("wait 2");
		// The two taps right after the bonus are ignored.
		for (int i = 0; i < 3; i++)
			Do("tap TapToContinue");
		Do("wait 2");
		Assert.False(clsGame.m_objTownLevelUp.activeSelf);
		// Closing the dialog applies every reward shown: level 3, a 16th enabled cell, one shuffle
		// and the ad coins.
		Assert.Equal(3, clsGame.GetTownLevel());
		Assert.Equal(16, clsGame.GetEnabledBlockCount());
		Assert.Equal(1, Shuffles(clsGame));
		Assert.Equal(140, PlayerPrefs.GetInt("Coin"));
	}

	[Fact]
	public void ALevelUpWithNoAdBonusOffersNoAdAfterOneWhoseAdWasPassedBy()
	{
		// A level 8 block makes a level 5 town: level 4 (shuffle ad bonus) opens first.
		CGameManager clsGame = Arrange(3, 0, "......|.____.|._8__.|.____.|.____.|......", "1", "1");
		CTownLevelupDialog clsDialog = clsGame.m_objTownLevelUp.GetComponent<CTownLevelupDialog>();
		// The level-4 dialog opens after the arranged board loads, with no drop.
		Do("wait 2");
		Assert.True(clsDialog.m_objAdButton.activeSelf);
		Do("tap TapToContinue");
		Do("wait 2");
		Assert.Equal(4, clsGame.GetTownLevel());

		// This seed rolls no coin bonus for level 5.
		UnityEngine.Random.InitState(1);
		// The 1 lands diagonal to the 8, so nothing merges, yet the level-5 dialog follows this
		// drop.
		Do(Drop(1, 1, 1));
		Do("wait 3");
		Assert.Equal("TINY TOWN", clsDialog.m_uiTextTownName.text);
		Assert.False(clsDialog.m_objBonusInfo.activeSelf);
		Assert.False(clsDialog.m_objAdButton.activeSelf);
	}

	[Fact]
	public void ShuffleRerollsBothGroupsThenOffersAnAdForTwoAfterTheAlertAndItsTutorial()
	{
		// Three enabled cells in row 2. The 3 and the queued 5 and 4 share no level, so after the
		// drop the last cell takes no merge.
		CGameManager clsGame = Arrange(1, 1, "......|......|..3__.|......|......|......", "5", "4");
		// One cell left that no queued block can merge into.
		Do(Drop(1, 4, 2));
		Do("wait 1");
		// Only after the alert's tutorial is closed is the shuffle button enlarged above scale 1.
		Do("tap ShuffleTutorialClose");
		Assert.True(clsGame.m_objShuffleButton.transform.localScale.x > 1.0f);
		CBlock clsQueued = clsGame.m_clsBlockGroupSecond.GetBlock(0);

		// The one held shuffle is spent. It replaces the queued block with a new object that is
		// not the 4, and the button switches to the ad sprite.
		Do("tap Shuffle");
		Assert.Equal(0, Shuffles(clsGame));
		Assert.NotSame(clsQueued, clsGame.m_clsBlockGroupSecond.GetBlock(0));
		Assert.NotEqual(4, clsGame.m_clsBlockGroupSecond.GetBlock(0).Level);
		Assert.Equal("UI/btn_AD", clsGame.m_objShuffleButton.GetComponent<Image>().sprite.name);

		// A skipped ad grants nothing. Only a finished ad takes the count from 0 to 2 and restores
		// the shuffle sprite.
		Advertisement.TestResult = ShowResult.Skipped;
		Do("tap Shuffle");
		Do("wait 3");
		Assert.Equal(0, Shuffles(clsGame));
		Advertisement.TestResult = ShowResult.Finished;
		Do("tap Shuffle");
		Do("wait 3");
		Assert.Equal(2, Shuffles(clsGame));
		Assert.Equal("UI/btn_shuffle", clsGame.m_objShuffleButton.GetComponent<Image>().sprite.name);
	}

	[Theory]
	[InlineData("Retry", "Game", true)]
	[InlineData("Home", "Main", false)]
	[InlineData("Ranking", "Ranking", true)]
	[InlineData("Theme", "Shop", false)]
	public void AFullFieldEndsTheRoundWithItsResultAndTheDialogButtons(string strButton, string strScene, bool bTopTen)
	{
		// Ten 900s fill the top ten, so the round's 32 misses it.
		if (!bTopTen)
			History(900, 900, 900, 900, 900, 900, 900, 900, 900, 900);
		CGameManager clsGame = Arrange(0, 0, "......|......|..3_..|......|......|......");
		CGameOverDialog clsDialog = clsGame.m_objGameOverDialog.GetComponent<CGameOverDialog>();
		// Filling the last of the two enabled cells ends the round.
		Do(Drop(1, 3, 2));
		Do("wait 1.5");
		Assert.Contains("Text Result Score(Clone): \"32\"", EngineHost.ScreenPrint());
		Do("wait 6");
		Assert.True(clsGame.m_objGameOverDialog.activeSelf);
		Assert.Equal(4, PlayerPrefs.GetInt("PlayCount"));
		Assert.Equal("32", clsDialog.m_uiTextScore.text);
		Assert.Equal(bTopTen, clsDialog.m_uiTextRank.gameObject.activeSelf);
		Assert.Equal(bTopTen, clsDialog.m_uiImgCapture.gameObject.activeSelf);
		// Only a top-ten score shows its rank and capture and writes both pictures to the data
		// folder.
		Assert.Equal(bTopTen, File.Exists(Path.Combine(m_strData, "Rank_4.png")) && File.Exists(Path.Combine(m_strData, "Main_Rank_4.png")));
		List<CHistoryManager.History> listHistory = CHistoryManager.Instance.GetHistoryList();
		// With no history, 32 becomes the only entry at rank 1. Behind ten 900s it is not stored,
		// the list stays at ten, and the text reads Rank 11.
		Assert.Equal(bTopTen ? 1 : 10, listHistory.Count);
		Assert.Equal(bTopTen ? 32 : 900, listHistory[0].nScore);
		Assert.Equal(bTopTen ? "Rank 1" : "Rank 11", clsDialog.m_uiTextRank.text);

		// The share text always names the population, and the image path is added only for a
		// top-ten round.
		string strShare = Printed("tap Share");
		Assert.Contains("The population of my town is 32 people", strShare);
		Assert.Equal(bTopTen, strShare.Contains(", image " + Path.Combine(m_strData, "Share.png")));

		Do("tap " + strButton);
		Do("wait 2");
		Assert.Equal(strScene, EngineHost.CurrentScene);
		if (strScene == "Game")
		{
			Assert.False(clsGame.m_objGameOverDialog.activeSelf);
			Assert.InRange(clsGame.GetTotalScorePoint(), 10, 50);

			// The next round misses the ten best: it shares its own population and no picture.
			History(900, 900, 900, 900, 900, 900, 900, 900, 900, 900);
			// Runs the private game-over coroutine directly, so this round ends without a full
			// field.
			clsGame.StartCoroutine((IEnumerator)Call(clsGame, "ProcessGameOver"));
			Do("wait 8");
			Assert.True(clsGame.m_objGameOverDialog.activeSelf);
			strShare = Printed("tap Share");
			// The text uses the live total of the new round, whatever that started at.
			Assert.Contains("The population of my town is " + clsGame.GetTotalScorePoint() + " people", strShare);
			Assert.DoesNotContain("image", strShare);
		}
	}

	[Fact]
	public void PauseByButtonOrBackTogglesSoundRetriesAndGoesHome()
	{
		CGameManager clsGame = Arrange(0, 0, "......|.____.|._4__.|.____.|......|......");
		Do("tap Pause");
		Assert.True(clsGame.m_objOptionDialog.activeSelf);
		// While the options dialog is open, the drop is ignored and (3, 2) stays empty.
		Do(Drop(1, 3, 2));
		Assert.True(clsGame.GetBlock(3, 2).IsEmpty);
		Do("tap Resume");
		Assert.False(clsGame.m_objOptionDialog.activeSelf);

		// The back key opens the same options dialog as the Pause button.
		Do("back");
		Assert.True(clsGame.m_objOptionDialog.activeSelf);
		// Each tap flips SoundMute between 1 and 0 and swaps the icon.
		Do("tap Sound");
		Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
		Assert.Equal("UI/icon_sound_off", clsGame.m_objSound.GetComponent<Image>().sprite.name);
		Do("tap Sound");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundMute"));

		Do("tap Retry");
		Do("wait 2");
		Assert.False(clsGame.m_objOptionDialog.activeSelf);
		Assert.InRange(clsGame.GetTotalScorePoint(), 10, 50);

		Do("back");
		Do("tap Home");
		Do("wait 1");
		Assert.Equal("Main", EngineHost.CurrentScene);
		Assert.Equal("", PlayerPrefs.GetString("Backup"));
	}

	[Fact]
	public void LeavingMidRoundAndComingBackRestoresBoardGroupsTownLevelAndShuffles()
	{
		// Starts at town level 3 with no shuffles, queuing a 1.
		CGameManager clsGame = Arrange(3, 0, "......|.____.|._6__.|.__5_.|.____.|......", "1");
		Do(Drop(1, 1, 1));
		Do("wait 1");
		// With none left, the shuffle ad gives two.
		Do("tap Shuffle");
		Do("wait 3");
		Assert.Equal(2, Shuffles(clsGame));
		// Both snapshots come after the shuffle ad, so the restore must carry the count and the
		// rerolled groups.
		string strBoard = Board(clsGame);
		string strGroups = Group(clsGame.m_clsBlockGroupFirst) + "/" + Group(clsGame.m_clsBlockGroupSecond);
		// Each row is six characters plus a separator, so characters 7 to 12 are row 1, where the
		// 1 now sits at x = 1.
		Assert.Equal(".1___.", strBoard.Substring(7, 6));

		Boot();
		Open("Game");
		// After the restart the manager is looked up again in the reopened scene.
		clsGame = Find<CGameManager>();
		Assert.Equal(strBoard, Board(clsGame));
		Assert.Equal(strGroups, Group(clsGame.m_clsBlockGroupFirst) + "/" + Group(clsGame.m_clsBlockGroupSecond));
		Assert.Equal(3, clsGame.GetTownLevel());
		Assert.Equal(2, Shuffles(clsGame));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void HeldLevelJumpItemsStartTheRoundAsAPlannedCityWithTheSummedRewards(bool bUnlimited)
	{
		PlayerPrefs.SetInt("PlayCount", 3);
		PlayerPrefs.SetInt("LevelJumpItemCount", 1);
		PlayerPrefs.SetInt("LevelJumpItemUnlimited", bUnlimited ? 1 : 0);
		// A best of 150000 sets the starting population: 2% is 3000, plus 300 to 1000, giving 3300
		// to 4000.
		History(150000);
		Open("Game");
		CGameManager clsGame = Find<CGameManager>();
		CTownLevelupDialog clsDialog = clsGame.m_objTownLevelUp.GetComponent<CTownLevelupDialog>();
		Assert.True(clsGame.m_objTownLevelUp.activeSelf);
		Assert.Equal("PLANNED CITY", clsDialog.m_uiTextTownName.text);
		// About 2% of the best plus 300 to 1000: a town of level 3.
		Assert.Equal(3, clsGame.GetTownLevel());
		Assert.Equal(16, clsGame.GetEnabledBlockCount());

		Do("wait 2");
		// The second dialog sums the rewards of the levels jumped: +4 cells and +1 shuffle.
		Do("tap TapToContinue");
		Do("wait 3");
		Assert.True(clsGame.m_objTownLevelUp.activeSelf);
		Assert.Equal("+4", clsDialog.m_uiTextFieldCount.text);
		Assert.Equal("+1", clsDialog.m_uiTextShuffleCount.text);
		Do("tap TapToContinue");
		Do("wait 2");
		Assert.False(clsGame.m_objTownLevelUp.activeSelf);
		Assert.Equal(1, Shuffles(clsGame));
		// The single item is used up unless the unlimited flag is set.
		Assert.Equal(bUnlimited ? 1 : 0, PlayerPrefs.GetInt("LevelJumpItemCount"));

		// One item starts one level jump; the unlimited item starts every round as one.
		Do("tap Pause");
		Do("tap Retry");
		Do("wait 2");
		Assert.Equal(bUnlimited, clsGame.m_objTownLevelUp.activeSelf);
		Assert.Equal(bUnlimited ? 1 : 0, PlayerPrefs.GetInt("LevelJumpItemCount"));
	}
}
