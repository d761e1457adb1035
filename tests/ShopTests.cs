/*
 * Checks the theme shop: panel states built from the saved purchase JSON, previews on selection,
 * applying a theme for Main and Game, coin and store purchases, and random theme draws. Own writes
 * owned themes into the saved JSON. PanelStates, SavedState and Sky read back the panel states,
 * one theme's saved state and the current sky sprite name. Panels are indexed from 0, and the same
 * number names the theme's JSON key and the Skin folder in sprite names.
 */
using System.Collections.Generic;
using System.Linq;
using JSON;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using State = CSkinPanel.PANEL_STATE;

public class ShopTests : GameTest
{
	// Saves the theme states with these themes owned, as the shop would have saved them.
	static void Own(params int[] arrSkinId)
	{
		// Starts from the base info, so unlisted themes keep their base state, and sets only the
		// st number of each listed theme.
		JSONObject json = JSONObject.Parse(CPurchase.GetBaseInfo());
		foreach (int nSkinId in arrSkinId)
			json.GetObject(nSkinId.ToString()).Add("st", (int)State.PURCHASED);
		CPurchase.UpdatePurchaseInfo(json.ToString());
	}

	static State[] PanelStates()
	{
		// One state per panel in m_listSkinPanel order, which the tests index by theme id.
		return Find<CShopManager>().m_listSkinPanel.Select(obj => obj.GetComponent<CSkinPanel>().GetPanelState()).ToArray();
	}

	static State SavedState(int nSkinId)
	{
		// Reads the st number of one theme from the saved JSON and casts it through int to the
		// panel state.
		return (State)(int)JSONObject.Parse(CPurchase.GetPurchaseInfo()).GetObject(nSkinId.ToString()).GetNumber("st");
	}

	static string Sky()
	{
		return Find<CSkinManager>().m_objSkyPattern.GetComponent<SpriteRenderer>().sprite.name;
	}

	[Fact]
	public void OnePanelPerThemeAndSelectingPreviewsIt()
	{
		Own(2);
		Open("Shop");
		// Panels 0 and 1 are owned and applied without Own, as the test with nothing owned also
		// shows. Own(2) adds panel 2.
		Assert.Equal(new[] { State.PURCHASED, State.APPLYIED, State.PURCHASED, State.NORMAL, State.NORMAL }, PanelStates());
		Assert.Equal("Skin/1/bg_ptn_play_sky_stretch", Sky());

		// Selecting only previews: the sky and skin object switch to theme 4 while SkinId stays 1.
		Do("tap Select_4");
		Assert.Equal("Skin/4/bg_ptn_play_sky_stretch", Sky());
		Assert.True(Find<CSkinManager>().m_listSkinObject[3].activeSelf);
		Assert.False(Find<CSkinManager>().m_listSkinObject[0].activeSelf);
		Assert.Equal(6, Find<CBuildingManager>().transform.childCount);
		Assert.Equal(1, PlayerPrefs.GetInt("SkinId", 1));

		// Panel 0 previews the random theme. Over six 5-second steps the sky shows only themes 1
		// and 2, the real themes owned here.
		Do("tap Select_0");
		HashSet<string> setShown = new HashSet<string>();
		for (int i = 0; i < 6; i++)
		{
			setShown.Add(Sky());
			EngineHost.Run(5f);
		}
		Assert.Equal(new[] { "Skin/1/bg_ptn_play_sky_stretch", "Skin/2/bg_ptn_play_sky_stretch" }, setShown.OrderBy(s => s));
	}

	[Fact]
	public void ApplyingAThemeSavesItForMainAndGame()
	{
		Own(3);
		Open("Shop");
		Do("tap Apply_3");
		Assert.Equal(3, PlayerPrefs.GetInt("SkinId"));
		Assert.Equal(State.APPLYIED, PanelStates()[3]);
		// Applying 3 moves the applied state off panel 1, which drops back to purchased.
		Assert.Equal(State.PURCHASED, PanelStates()[1]);

		Open("Main");
		Assert.Equal("Skin/3/bg_ptn_main_upper", Find<CSkinManager>().m_objMainUpper.GetComponent<SpriteRenderer>().sprite.name);
		PlayerPrefs.SetInt("PlayCount", 2);
		Open("Game");
		// Both scenes load sprites from the Skin folder named by the saved SkinId.
		Assert.Equal("Skin/3/bg_ptn_play_land", Find<CSkinManager>().m_objLandPattern.GetComponent<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void BuyingWithCoinsSpendsThemAndKeepsTheThemeAfterARestart()
	{
		PlayerPrefs.SetInt("Coin", 1000);
		Open("Shop");
		// Theme 2 costs 1,000 coins, so paying with exactly 1000 leaves 0, shown at once in the
		// coin counter.
		Do("tap BuyCoin_2");
		Assert.Contains("Text PurchasePrice: \"1,000\"", EngineHost.ScreenPrint());
		Do("tap PurchaseOK");
		Assert.False(Find<CShopManager>().m_objPurchaseDlg.activeSelf);
		Assert.Equal(0, CCoinManager.Instance.GetCoin());
		Assert.Contains("Text CoinCount: \"0\"", EngineHost.ScreenPrint());
		Assert.Equal(State.PURCHASED, PanelStates()[2]);

		// The owned theme and the spent coins both survive a restart.
		Boot();
		Open("Shop");
		Assert.Equal(State.PURCHASED, PanelStates()[2]);
		Assert.Equal(0, CCoinManager.Instance.GetCoin());
		Do("tap Apply_2");
		Assert.Equal(2, PlayerPrefs.GetInt("SkinId"));
	}

	[Fact]
	public void StoreAnswersUnpaidSoPurchaseAndRestoreChangeNothing()
	{
		Open("Shop");
		string strSaved = CPurchase.GetPurchaseInfo();
		// With no paid products set, the store answers unpaid. Loading hides after each tap, and
		// the saved info string stays as it was.
		Do("tap BuyIap_3");
		Assert.False(Find<CShopManager>().m_objLoading.activeSelf);
		Do("tap Restore");
		Assert.False(Find<CShopManager>().m_objLoading.activeSelf);
		Assert.Equal(new[] { State.PURCHASED, State.APPLYIED, State.NORMAL, State.NORMAL, State.NORMAL }, PanelStates());
		Assert.Equal(strSaved, CPurchase.GetPurchaseInfo());
	}

	[Fact]
	public void BackReturnsToTheTitle()
	{
		Open("Shop");
		Do("tap Back");
		Assert.Equal("Main", EngineHost.CurrentScene);
	}

	[Fact]
	public void CoinPurchaseNeedsEnoughCoinsAndTheConfirmation()
	{
		PlayerPrefs.SetInt("Coin", 999);
		Open("Shop");
		// 999 is one coin short of 1,000, so the alert shows instead of the confirmation.
		Do("tap BuyCoin_2");
		Assert.True(Find<CShopManager>().m_objAlertDlg.activeSelf);
		Assert.False(Find<CShopManager>().m_objPurchaseDlg.activeSelf);
		Assert.Contains("Text TextAlertDesc: \"Not enough coins.\"", EngineHost.ScreenPrint());
		Do("tap AlertOK");
		Assert.False(Find<CShopManager>().m_objAlertDlg.activeSelf);

		PlayerPrefs.SetInt("Coin", 1000);
		Do("tap BuyCoin_2");
		Do("tap PurchaseCancel");
		Assert.False(Find<CShopManager>().m_objPurchaseDlg.activeSelf);
		Assert.Equal(1000, CCoinManager.Instance.GetCoin());
		Assert.Equal(State.NORMAL, PanelStates()[2]);
		// Cancelling saves nothing: the purchase info string stays empty.
		Assert.Equal("", CPurchase.GetPurchaseInfo());
	}

	[Fact]
	public void PaidStoreAnswersMakeThemesOwnedAndSaved()
	{
		// The store answers paid only for the listed product ids. Here theme_paris ends up on
		// panel 4 and theme_egypt on panel 3.
		BillingStore.TestPaidProducts = new[] { "theme_paris" };
		Open("Shop");
		Do("tap BuyIap_4");
		Assert.False(Find<CShopManager>().m_objLoading.activeSelf);
		Assert.Equal(State.PURCHASED, PanelStates()[4]);
		Assert.Equal(State.PURCHASED, SavedState(4));

		BillingStore.TestPaidProducts = new[] { "theme_egypt" };
		Do("tap Restore");
		Assert.Equal(State.PURCHASED, PanelStates()[3]);
		Assert.Equal(State.PURCHASED, SavedState(3));
		// Store purchases and restores leave the coins at 0.
		Assert.Equal(0, CCoinManager.Instance.GetCoin());
	}

	[Fact]
	public void RandomThemeDrawsOnlyOwnedThemesForTheGame()
	{
		Own(3);
		Open("Shop");
		// With panel 0 applied, the game theme is drawn at random. Twenty draws give only the
		// owned real themes, 1 and 3.
		Do("tap Apply_0");
		HashSet<int> setDrawn = new HashSet<int>();
		for (int i = 0; i < 20; i++)
			setDrawn.Add(Find<CSkinManager>().GetGameSkinId(true));
		Assert.Equal(new[] { 1, 3 }, setDrawn.OrderBy(n => n));
	}
}
