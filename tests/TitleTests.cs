/*
 * Checks the title scene: labels and icons for new and returning players, the best-town picture,
 * scene buttons, sound and reminder toggles, reminders rebuilt on resume, sharing, the review and
 * premium prompts, and the coin-bonus airplane. Bonus due times are set relative to Now, and
 * reminder delays are read back as seconds from DateTime.Now, with a tolerance band. Main and
 * Bonus look the components up on each use, so they stay valid after Boot and reopening the scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using VoxelBusters.NativePlugins;
using Xunit;

public class TitleTests : GameTest
{
	static int Now()
	{
		return CCommon.Instance.GetShortCurrentTime();
	}

	static CMainManager Main { get { return Find<CMainManager>(); } }

	static CAirPlainCoinBonus Bonus { get { return Find<CAirPlainCoinBonus>(); } }

	static double[] ReminderSeconds()
	{
		// Seconds from now until each scheduled reminder fires, in the service's list order.
		return NPBinding.NotificationService.ScheduledNotifications.Select(n => (n.FireDate - DateTime.Now).TotalSeconds).ToArray();
	}

	[Fact]
	public void TitleOpensForANewPlayerWithLabelsIconsCoinsAndGuides()
	{
		PlayerPrefs.SetInt("Coin", 120);
		Open("Main");

		string strScreen = EngineHost.ScreenPrint();
		// MoreGames is matched by its sprite path prefix only.
		Assert.All(new[] { "Image Title \"UI/title_en\"", "Text TextBuildLabel: \"Build\"", "Text TextThemeLabel: \"Theme\"",
			"Image MoreGames \"CGP/icon_", "Text CityTempTextLabel: \"Build your first town!\"", "Image Sound \"UI/icon_sound_on\"",
			"Image Alarm \"UI/icon_noti_on\"", "Text CoinCount: \"120\"", "Image New \"UI/img_new\"", "Image New Game Object \"img_hand\"" },
			strShown => Assert.Contains(strShown, strScreen));

		Transform play = Main.m_objPlayButton.transform;
		float fMax = 0f;
		// Takes the largest x scale over 90 frames, so one pulse above 1.01 anywhere in that span
		// passes. After two more waits the scale must be back at 1 to three places.
		for (int i = 0; i < 90; i++)
		{
			EngineHost.Frame();
			fMax = Math.Max(fMax, play.localScale.x);
		}
		Assert.True(fMax > 1.01f, "Play pulses");
		Do("wait 2");
		Assert.Equal(1f, play.localScale.x, 3);
	}

	[Fact]
	public void ReturningPlayerSeesTheirSettingsNoTapGuideAndNoNewOnceTheShopWasSeen()
	{
		PlayerPrefs.SetInt("PlayCount", 3);
		PlayerPrefs.SetInt("SoundMute", 1);
		PlayerPrefs.SetInt("NotificationOff", 1);
		// a town of the current theme whose picture is gone
		PlayerPrefs.SetInt("HistoryCount", 1);
		PlayerPrefs.SetString("History_0", "500|3|1|Rank_0.png");
		Open("Main");

		string strScreen = EngineHost.ScreenPrint();
		Assert.Contains("Image Sound \"UI/icon_sound_off\"", strScreen);
		Assert.Contains("Image Alarm \"UI/icon_noti_off\"", strScreen);
		// One history entry with no picture file changes the placeholder from the first-town line.
		Assert.Contains("Text CityTempTextLabel: \"No town in this theme yet\"", strScreen);
		Assert.DoesNotContain("img_hand", strScreen);
		// The New badge stays until the shop has been opened once.
		Assert.True(Main.m_objNewImage.activeSelf);

		Do("tap Theme");
		Do("wait 1");
		Do("tap Back");
		Do("wait 1");
		Assert.Equal("Main", EngineHost.CurrentScene);
		Assert.False(Main.m_objNewImage.activeSelf);
	}

	[Fact]
	public void BestTownPictureIsTheFirstOfTheCurrentTheme()
	{
		PlayerPrefs.SetInt("PlayCount", 3);
		PlayerPrefs.SetInt("HistoryCount", 2);
		PlayerPrefs.SetString("History_0", "900|5|3|Rank_0.png");
		PlayerPrefs.SetString("History_1", "500|3|1|Rank_1.png");
		File.WriteAllBytes(Path.Combine(m_strData, "Main_Rank_0.png"), new Texture2D(300, 100).EncodeToPNG());
		File.WriteAllBytes(Path.Combine(m_strData, "Main_Rank_1.png"), new Texture2D(200, 118).EncodeToPNG());
		Open("Main");

		SpriteRenderer spr = Find<CMainManager>().m_sprHighScore;
		// The 200-wide Main_Rank_1 picture is shown instead of the higher-scoring entry 0's,
		// scaled to 4 in y, and the mountain and placeholder are hidden.
		Assert.Equal(200, spr.sprite.texture.width);
		Assert.Equal(4f, spr.transform.localScale.y, 3);
		Assert.False(Main.m_objMountain.activeSelf);
		Assert.False(Main.m_objCityTempText.activeSelf);
	}

	[Theory]
	[InlineData("Play", "Game")]
	[InlineData("New Game Object", "Game")]
	[InlineData("Ranking", "Ranking")]
	[InlineData("Theme", "Shop")]
	public void TitleButtonsLoadTheirScenes(string strButton, string strScene)
	{
		Open("Main");
		Do("tap " + strButton);
		Do("wait 1");
		Assert.Equal(strScene, EngineHost.CurrentScene);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void SoundAndRemindersSwitchOffAndOn(bool bMusicManagerInScene)
	{
		PlayerPrefs.SetInt("BonusFreeCoinTime", Now() + 60);
		if (bMusicManagerInScene)
			new GameObject("Music Manager").AddComponent<CMusicManager>();
		Open("Main");

		Do("tap Sound");
		Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("Image Sound \"UI/icon_sound_off\"", EngineHost.ScreenPrint());
		Do("tap Sound");
		Assert.Equal(0, PlayerPrefs.GetInt("SoundMute"));
		Assert.True(AudioListener.volume > 0f);
		Assert.Contains("Image Sound \"UI/icon_sound_on\"", EngineHost.ScreenPrint());

		Do("tap Alarm");
		Assert.Equal(1, PlayerPrefs.GetInt("NotificationOff"));
		Assert.Empty(NPBinding.NotificationService.ScheduledNotifications);
		Assert.Contains("Image Alarm \"UI/icon_noti_off\"", EngineHost.ScreenPrint());
		Do("tap Alarm");
		Assert.Equal(0, PlayerPrefs.GetInt("NotificationOff"));
		// Four: the free bonus set ahead of now adds its reminder to the three others.
		Assert.Equal(4, NPBinding.NotificationService.ScheduledNotifications.Count);
		Assert.Contains("Image Alarm \"UI/icon_noti_on\"", EngineHost.ScreenPrint());
	}

	[Theory]
	[InlineData(0, 0, new double[] { 86400, 259200, 604800 })]
	[InlineData(10, 0, new double[] { 86400, 259200, 604800, 900 })]
	[InlineData(10, 1, new double[0])]
	public void ResumingSchedulesTheDayRemindersAndTheFreeCoinOneWhileItIsNotDue(int nFreeDueIn, int nOff, double[] arrSeconds)
	{
		PlayerPrefs.SetInt("BonusFreeCoinTime", nFreeDueIn == 0 ? 0 : Now() + nFreeDueIn);
		PlayerPrefs.SetInt("NotificationOff", nOff);
		Open("Main");
		// twice: rebuilding must not stack them
		Do("pause");
		Do("resume");
		Do("pause");
		Do("resume");

		double[] arrActual = ReminderSeconds();
		Assert.Equal(arrSeconds.Length, arrActual.Length);
		for (int i = 0; i < arrSeconds.Length; i++)
			Assert.InRange(arrActual[i], arrSeconds[i] - 62, arrSeconds[i] + 2);
	}

	[Fact]
	public void ShareShowsTheSheetAndMoreGamesTheWebView()
	{
		Open("Main");
		string strPrinted = Printed("tap Share");
		Assert.Contains("Share: text \"", strPrinted);
		Assert.Contains("URL http://share.example/", strPrinted);

		Do("tap MoreGames");
		Assert.StartsWith("http://cdn.example/", Find<WebView>().URL);
		Assert.Contains("lang=English", Find<WebView>().URL);
	}

	[Fact]
	public void ReviewPromptOnTheTenthPlayYesOpensTheStorePageForGood()
	{
		PlayerPrefs.SetInt("PlayCount", 10);
		Open("Main");
		// At play 10 the review prompt opens on its own.
		Assert.True(Main.m_objReviewDialog.activeSelf);

		Do("tap ReviewYes");
		Assert.False(Main.m_objReviewDialog.activeSelf);
		Assert.Contains(CCommon.Instance.GetAppDownloadUrl(false), EngineHost.OpenedUrls);

		// Boot keeps the prefs, so after Yes the prompt stays hidden at play 30, which would
		// otherwise show it.
		Boot();
		PlayerPrefs.SetInt("PlayCount", 30);
		Open("Main");
		Assert.False(Main.m_objReviewDialog.activeSelf);
	}

	[Fact]
	public void ReviewPromptComesEveryTenPlaysAtMostThreeTimesAndNoOrBackCloseIt()
	{
		int[] arrPlays = { 9, 10, 19, 20, 29, 30, 40 };
		// Shown at 10, 20 and 30 only. Prefs persist across each Boot, so the count of prompts
		// carries over, and 40 gets none after three.
		bool[] arrShown = { false, true, false, true, false, true, false };
		for (int i = 0; i < arrPlays.Length; i++)
		{
			Boot();
			PlayerPrefs.SetInt("PlayCount", arrPlays[i]);
			Open("Main");
			Assert.True(arrShown[i] == Main.m_objReviewDialog.activeSelf, "play " + arrPlays[i]);
			if (!arrShown[i])
				continue;
			// No on the first prompt, back on the others. Neither quits, and the loop opens no
			// URL.
			Do(i == 1 ? "tap ReviewNo" : "back");
			Assert.False(Main.m_objReviewDialog.activeSelf);
			Assert.False(EngineHost.QuitRequested);
		}
		Assert.Empty(EngineHost.OpenedUrls);
	}

	[Fact]
	public void PremiumButtonSlidesInFromTheTenthPlayAndOpensItsDialog()
	{
		PlayerPrefs.SetInt("PlayCount", 10);
		PlayerPrefs.SetInt("RequestReviewCount", -1);
		Open("Main");
		GameObject premium = Main.m_objPremiumVersion;
		// Resting x is 350 to 360 with the option panel at -170. Opening the dialog moves the
		// button to 900 and the panel to 0, and closing brings the button back.
		Assert.InRange(premium.transform.localPosition.x, 350f, 360f);
		Assert.Equal(-170f, Main.m_objOptionPanel.transform.localPosition.x, 1);

		Do("tap Premium");
		Do("wait 1");
		Assert.True(Main.m_objPremiumVersionDialog.activeSelf);
		Assert.Equal(900f, premium.transform.localPosition.x, 1);
		Assert.Equal(0f, Main.m_objOptionPanel.transform.localPosition.x, 1);

		Do("tap PremiumDownload");
		Assert.Contains(CCommon.Instance.GetAppDownloadUrl(true), EngineHost.OpenedUrls);

		Do("tap PremiumClose");
		Do("wait 1");
		Assert.False(Main.m_objPremiumVersionDialog.activeSelf);
		Assert.InRange(premium.transform.localPosition.x, 350f, 360f);
	}

	[Theory]
	[InlineData(0, 0, "30")]
	[InlineData(60, 0, "50")]
	[InlineData(60, 10, null)]
	public void BonusAirplaneOffersTheFreeBonusFirstThenTheAdOne(int nFreeDueIn, int nAdDueIn, string strValue)
	{
		PlayerPrefs.SetInt("BonusFreeCoinTime", nFreeDueIn == 0 ? 0 : Now() + nFreeDueIn);
		PlayerPrefs.SetInt("BonusAdCoinTime", nAdDueIn == 0 ? 0 : Now() + nAdDueIn);
		Open("Main");
		CAirPlainCoinBonus bonus = Find<CAirPlainCoinBonus>();
		Assert.Equal(strValue, bonus == null ? null : bonus.m_uiTextCoin.text);
		if (bonus != null)
			Assert.Equal(strValue == "50", bonus.m_objAdIcon.activeSelf);
	}

	[Theory]
	[InlineData(ShowResult.Finished, 50)]
	[InlineData(ShowResult.Skipped, 0)]
	public void AdBonusPaysOnlyAfterAFinishedAd(ShowResult result, int nCoin)
	{
		// The free bonus is not yet due, so the airplane carries the ad bonus.
		PlayerPrefs.SetInt("BonusFreeCoinTime", Now() + 60);
		Open("Main");
		Advertisement.TestResult = result;

		Do("tap BonusTail");
		Assert.True(Main.m_objLoading.activeSelf);
		Do("wait 4");
		Assert.False(Main.m_objLoading.activeSelf);
		Assert.Equal(nCoin, PlayerPrefs.GetInt("Coin"));
		// A finished ad pays 50 and sets the next ad bonus 29 to 30 past now. A skipped ad pays
		// nothing, keeps the time at 0 and leaves the tail showing.
		if (nCoin > 0)
			Assert.InRange(PlayerPrefs.GetInt("BonusAdCoinTime"), Now() + 29, Now() + 30);
		else
			Assert.Equal(0, PlayerPrefs.GetInt("BonusAdCoinTime"));
		Assert.Equal(nCoin == 0, Bonus.m_objTail.activeSelf);
	}

	[Fact]
	public void BackQuitsAndResumingRebuildsTheReminders()
	{
		Open("Main");
		Assert.Equal(3, NPBinding.NotificationService.ScheduledNotifications.Count);
		Assert.Empty(Printed("pause"));
		// Pause prints nothing. Resume cancels all reminders and schedules the three again, so the
		// count stays 3 instead of growing.
		string strPrinted = Printed("resume");
		Assert.StartsWith("Reminders: all cancelled", strPrinted);
		Assert.Equal(3, strPrinted.Split("Reminder: \"It's been a while.").Length - 1);
		Assert.Equal(3, NPBinding.NotificationService.ScheduledNotifications.Count);

		Do("back");
		// On the title, back asks the app to quit.
		Assert.True(EngineHost.QuitRequested);
	}
}
