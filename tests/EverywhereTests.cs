/*
 * Checks three things the player sees, each on a fresh program from GameTest. The Ranking scene
 * lists saved towns best score first, with their badges and pictures, and goes back to Main.
 * Labels and the title image follow the LANG variable through the language the game picks. A saved
 * Christmas skin id changes the Main and Game backgrounds, the active skin objects and the looping
 * background music. The helpers write saves through CHistoryManager and PlayerPrefs before a scene
 * opens, and read private music state by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EverywhereTests : GameTest
{
	// A finished town as the game over saves it: its picture file and its history entry.
	static void SaveTown(int nScore, int nTownLevel, int nPictureWidth)
	{
		string strFilename = "Rank_" + nScore + ".png";
		// Each town gets its own picture width, so a row's texture width shows which saved file it
		// loaded. The file name holds the score, so two towns with equal scores would share one
		// file.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, strFilename), new Texture2D(nPictureWidth, 50).EncodeToPNG());
		CHistoryManager.Instance.SetHistory(nScore, nTownLevel, strFilename, 1);
	}

	static T MusicField<T>(string strName)
	{
		// Reads a private static field of CMusicManager by name. A wrong name makes GetField
		// return null, and the call then throws.
		return (T)typeof(CMusicManager).GetField(strName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void RankingListsTheSavedTownsBestFirstAndGoesBack()
	{
		SaveTown(1200, 3, 100);
		SaveTown(25000, 7, 200);
		// The towns are saved out of score order, so the order 25000, 1200, 300 comes from the
		// ranking's own sorting. The widths 200, 100, 300 follow the same rows.
		SaveTown(300, 1, 300);
		Open("Ranking");

		CScorePanel[] arrRow = Find<CRankingManager>().m_objListParent.GetComponentsInChildren<CScorePanel>();
		Assert.Equal(new[] { "1", "2", "3" }, arrRow.Select(row => row.m_uiRankText.text));
		Assert.Equal(new[] { "25,000", "1,200", "300" }, arrRow.Select(row => row.m_objScoreBoard.GetComponent<CScoreBoard>().m_objScore.GetComponent<Text>().text));
		Assert.Equal(new[] { "Badge/badge_008", "Badge/badge_004", "Badge/badge_002" }, arrRow.Select(row => row.m_objTownIconImage.sprite.name));
		Assert.Equal(new[] { 200, 100, 300 }, arrRow.Select(row => row.m_uiScoreImage.sprite.texture.width));
		Assert.All(arrRow, row => Assert.Equal("Population", row.m_objTextPopulation.GetComponent<Text>().text));

		Do("tap Back");
		Assert.Equal("Main", EngineHost.CurrentScene);
	}

	[Theory]
	[InlineData("en_US.UTF-8", CLocalizationManager.Language.english, "Build", "UI/title_en")]
	[InlineData("ko_KR.UTF-8", CLocalizationManager.Language.korean, "건설하기", "UI/title_ko")]
	[InlineData("ja_JP.UTF-8", CLocalizationManager.Language.japanese, "つくる", "UI/title_ja")]
	public void LabelsFollowTheSystemLanguage(string strLang, CLocalizationManager.Language language, string strBuild, string strTitle)
	{
		// LANG is put back in finally because the environment outlives the test. Setting null
		// removes LANG again if it was unset before.
		string strOldLang = Environment.GetEnvironmentVariable("LANG");
		try
		{
			// This must come before Open, because the language is read from LANG each time the
			// game asks for it.
			Environment.SetEnvironmentVariable("LANG", strLang);
			Open("Main");
			Assert.Equal(language, CLocalizationManager.Instance.GetCurrentLanguage());
			Assert.Contains("Text TextBuild: \"" + strBuild + "\"", EngineHost.ScreenPrint());
			Assert.Contains("Image Title \"" + strTitle + "\"", EngineHost.ScreenPrint());
		}
		finally
		{
			Environment.SetEnvironmentVariable("LANG", strOldLang);
		}
	}

	[Fact]
	public void ChristmasThemeDressesTheScenesAndPlaysItsMusic()
	{
		// Set before Open so the scenes read the skin from saved prefs, as on a real start.
		PlayerPrefs.SetInt("SkinId", (int)CSkinManager.SKIN_ID.Xmas);
		PlayerPrefs.SetInt("PlayCount", 2);
		Open("Main");
		CSkinManager clsSkin = Find<CSkinManager>();
		Assert.Equal("Skin/2/bg_ptn_main_upper", clsSkin.m_objMainUpper.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("Skin/2/img_mountain", clsSkin.m_objMountain.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(new[] { false, true, false, false }, clsSkin.m_listSkinObject.Select(obj => obj.activeSelf));

		Open("Game");
		// Looked up again because opening Game replaces the Main scene's objects.
		clsSkin = Find<CSkinManager>();
		Assert.Equal("Skin/2/bg_ptn_play_sky_stretch", clsSkin.m_objSkyPattern.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("Skin/2/bg_ptn_play_land", clsSkin.m_objLandPattern.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(new[] { false, true, false, false }, clsSkin.m_listSkinObject.Select(obj => obj.activeSelf));
		Assert.Equal("Sounds/JingleBell", MusicField<string>("m_strBgm"));
		Assert.True(MusicField<AudioSource>("m_asBgm").isPlaying);
		Assert.True(MusicField<AudioSource>("m_asBgm").loop);
	}
}
