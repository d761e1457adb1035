/*
 * Builds the title scene "Main" and two prefabs out of code, storing each new object in a field of
 * CMainManager or CSkinManager so those scripts find their parts as if the scene had been
 * authored. Register only binds names to builder delegates, and nothing is built until EngineHost
 * asks for one. The camera, skin-decoration, button, labelled-button and parent helpers are public
 * because GameScene's builder uses them too. Objects are made under their parent first and the
 * parent is placed afterwards, since SetParent keeps world positions. Dialogs are built and then
 * deactivated, leaving the managers to show them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Example
{
	/// <summary>
	/// The title scene "Main" (CMainManager, CSkinManager) and the prefabs it loads: Prefabs/CoinView, Prefabs/AirPlainCoinBonus.
	/// </summary>
	public static class MainScene
	{
		/// <summary>
		/// Passing the methods as delegates builds nothing here, so registering costs nothing until
		/// a scene or prefab of that name is requested.
		/// </summary>
		public static void Register()
		{
			EngineHost.RegisterScene("Main", BuildScene);
			EngineHost.RegisterPrefab("Prefabs/CoinView", BuildCoinView);
			EngineHost.RegisterPrefab("Prefabs/AirPlainCoinBonus", BuildCoinBonus);
		}

		/// <summary>
		/// Both scenes make their own camera through this, and GameScene takes its Camera component
		/// from the returned object.
		/// </summary>
		public static GameObject Camera()
		{
			Camera cam = Build.Add<Camera>("Main Camera", null);
			// The "MainCamera" tag is what lets Camera.main find this camera.
			cam.tag = "MainCamera";
			// At z -10, looking along +z, the camera sees the sprites that the builders leave at z
			// 0.
			cam.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
			return cam.gameObject;
		}

		// One decoration object per theme (skin ids 1..4), as CSkinManager.m_listSkinObject needs.
		public static List<GameObject> SkinDecorations(GameObject parent)
		{
			List<GameObject> list = new List<GameObject>();
			// The count starts at 1 and stops before MAX_SKIN_COUNT, so list index 0 holds skin 1;
			// with a MAX_SKIN_COUNT of 5 the list has four entries, for skins 1 to 4.
			for (int nSkin = 1; nSkin < CSkinManager.MAX_SKIN_COUNT; nSkin++)
			{
				SpriteRenderer spr = Build.Add<SpriteRenderer>("Decoration_" + nSkin, parent);
				// For skin 2 the path is "Skin/2/img_decoration"; if no such sprite exists,
				// Resources.Load gives null and the decoration has no picture.
				spr.sprite = Resources.Load("Skin/" + nSkin + "/img_decoration", typeof(Sprite)) as Sprite;
				list.Add(spr.gameObject);
			}
			return list;
		}

		// A button with a placeholder picture named after it ("UI/btn_play"), so the screen print shows its name.
		public static GameObject Btn(string name, GameObject parent, UnityEngine.Events.UnityAction onClick, float x, float y)
		{
			GameObject obj = Build.At(Build.Button(name, parent, onClick), x, y);
			// The name is lowercased with the invariant culture, so "MoreGames" loads
			// "UI/btn_moregames" on any device locale.
			obj.GetComponent<Image>().sprite = Resources.Load("UI/btn_" + name.ToLowerInvariant(), typeof(Sprite)) as Sprite;
			return obj;
		}

		// A button with its CLayerText label below it; gives the label.
		public static GameObject LabelledButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick, string label, float x, float y)
		{
			// The label is made a child of the button, 90 units below it, and the label is what
			// gets returned; callers reach the button itself through Parent.
			return Build.At(Build.LayerText(label, Btn(name, parent, onClick, x, y)), 0.0f, -90.0f);
		}

		public static GameObject Parent(GameObject obj)
		{
			// The object must have a parent, because on a root object transform.parent is null and
			// this line throws.
			return obj.transform.parent.gameObject;
		}

		static void BuildScene()
		{
			// The camera is made first, and its returned object is not kept, since nothing in this
			// scene is handed it.
			Camera();

			// Town view in world space: the skin's upper background, the mountain, the best town picture.
			// (SetParent keeps world positions: parents are placed after their children are made.)
			GameObject town = Build.Obj("Town");
			SpriteRenderer sprUpper = Build.Add<SpriteRenderer>("MainUpper", town);
			SpriteRenderer sprMountain = Build.Add<SpriteRenderer>("Mountain", town);
			SpriteRenderer sprHighScore = Build.Add<SpriteRenderer>("HighScore", town);
			// The picture's frame: CMainManager scales the town picture to this sprite's height (472 px, 1080 wide).
			sprHighScore.sprite = Sprite.Create(new Texture2D(1080, 472), new Rect(0, 0, 1080, 472), new Vector2(0.5f, 0.5f));
			sprHighScore.sprite.name = "HighScoreFrame";

			CSkinManager clsSkin = Build.Add<CSkinManager>("SkinManager", null);
			clsSkin.m_objMainUpper = sprUpper.gameObject;
			clsSkin.m_objMountain = sprMountain.gameObject;
			clsSkin.m_listSkinObject = SkinDecorations(town);
			Build.At(town, 0.0f, 3.0f);

			GameObject canvas = Build.Obj("Canvas");
			CMainManager clsMain = Build.Add<CMainManager>("MainManager", null);
			clsMain.m_objCanvasParent = canvas;
			clsMain.m_sprHighScore = sprHighScore;
			clsMain.m_objMountain = sprMountain.gameObject;

			clsMain.m_uiImgLocalTitle = Build.Image("Title", canvas);
			Build.At(clsMain.m_uiImgLocalTitle.gameObject, 0.0f, 650.0f);
			clsMain.m_objTextYourTown = Build.At(Build.LayerText("TextYourTown", canvas), 0.0f, 420.0f);
			clsMain.m_objCityTempImg = Build.At(Build.Image("CityTempImg", canvas, "UI/img_city_temp").gameObject, 0.0f, 300.0f);
			clsMain.m_objCityTempText = Build.At(Build.LayerText("CityTempText", canvas), 0.0f, 300.0f);
			// The temporary image and text share one spot and both start hidden.
			clsMain.m_objCityTempImg.SetActive(false);
			clsMain.m_objCityTempText.SetActive(false);

			// The manager is given the button's Image, not its GameObject.
			clsMain.m_uiBtnCGP = Btn("MoreGames", canvas, clsMain.ShowOtherGame, -430.0f, 880.0f).GetComponent<Image>();

			// Title menu
			GameObject group = Build.Obj("ButtonGroup", canvas);
			clsMain.m_objButtonGroup = group;
			clsMain.m_objTextBuild = LabelledButton("Play", group, clsMain.OnClicked_Play, "TextBuild", 0.0f, -300.0f);
			// The Play button is reached through its label, because LabelledButton returns the
			// label.
			clsMain.m_objPlayButton = Parent(clsMain.m_objTextBuild);
			clsMain.m_objTextHighscore = LabelledButton("Ranking", group, clsMain.OnClicked_Ranking, "TextHighscore", -270.0f, -560.0f);
			clsMain.m_objTextTheme = LabelledButton("Theme", group, clsMain.OnClicked_Theme, "TextTheme", 270.0f, -560.0f);
			// The "New" badge is a child of the Theme button, so it moves and hides with that
			// button, 80 right and 60 up from it.
			clsMain.m_objNewImage = Build.At(Build.Image("New", Parent(clsMain.m_objTextTheme), "UI/img_new").gameObject, 80.0f, 60.0f);

			// Option panel: the buttons stand as in the premium layout; without the premium button CMainManager
			// lays them out again.
			GameObject panel = Build.Image("OptionPanel", canvas, "UI/bg_option").gameObject;
			clsMain.m_objOptionPanel = panel;
			clsMain.m_objTextSound = LabelledButton("Sound", panel, clsMain.OnClicked_Sound, "TextSound", -240.0f, 19.0f);
			clsMain.m_objTextNotification = LabelledButton("Alarm", panel, clsMain.OnClicekd_Alarm, "TextNotification", -80.0f, 19.0f);
			clsMain.m_objTextShare = LabelledButton("Share", panel, clsMain.OnClicked_Share, "TextShare", 80.0f, 19.0f);
			// The review option goes to the store page, as the prompt's yes does.
			clsMain.m_objTextReview = LabelledButton("Review", panel, clsMain.OnClicked_ReviewYes, "TextReview", 240.0f, 19.0f);
			// The order here is fixed: indexes 0, 1 and 2 are read just below as Sound, Alarm and
			// Share, so reordering the array would mix up those fields.
			clsMain.m_objOptionButtons = new GameObject[] { Parent(clsMain.m_objTextSound), Parent(clsMain.m_objTextNotification), Parent(clsMain.m_objTextShare), Parent(clsMain.m_objTextReview) };
			clsMain.m_uiBtnSound = clsMain.m_objOptionButtons[0].GetComponent<Image>();
			clsMain.m_uiBtnAlarm = clsMain.m_objOptionButtons[1].GetComponent<Image>();
			clsMain.m_uiIconShare = clsMain.m_objOptionButtons[2].GetComponent<Image>();

			clsMain.m_objPremiumVersion = Btn("Premium", canvas, clsMain.OnClicked_OpenPremiumVersionDialog, 900.0f, -782.0f);
			// The Premium button starts hidden.
			clsMain.m_objPremiumVersion.SetActive(false);
			GameObject premiumDlg = Build.Image("PremiumDialog", canvas, "UI/img_premium_dialog").gameObject;
			Btn("PremiumDownload", premiumDlg, clsMain.OnClicked_DownloadPremiumVersion, 0.0f, -250.0f);
			Btn("PremiumClose", premiumDlg, clsMain.OnClicked_ClosePremiumVersionDialog, 380.0f, 380.0f);
			premiumDlg.SetActive(false);
			clsMain.m_objPremiumVersionDialog = premiumDlg;

			// Review prompt
			GameObject reviewDlg = Build.Image("ReviewDialog", canvas, "UI/bg_dialog").gameObject;
			clsMain.m_objReviewDialog = reviewDlg;
			clsMain.m_objTextReviewTitle = Build.At(Build.LayerText("TextReviewTitle", reviewDlg), 0.0f, 200.0f);
			clsMain.m_objTextReviewDesc = Build.Text("TextReviewDesc", reviewDlg).gameObject;
			clsMain.m_objTextNotNow = LabelledButton("ReviewNo", reviewDlg, clsMain.OnClicked_ReviewNo, "TextNotNow", -200.0f, -220.0f);
			clsMain.m_objTextOk = LabelledButton("ReviewYes", reviewDlg, clsMain.OnClicked_ReviewYes, "TextOk", 200.0f, -220.0f);
			reviewDlg.SetActive(false);

			clsMain.m_objLoading = Build.Image("Loading", canvas, "UI/img_loading").gameObject;
			// The loading image and the pad image both start hidden.
			clsMain.m_objLoading.SetActive(false);
			clsMain.m_objPadImage = Build.Image("PadImage", canvas).gameObject;
			clsMain.m_objPadImage.SetActive(false);
		}

		static GameObject BuildCoinView()
		{
			GameObject root = Build.Obj("CoinView");
			root.AddComponent<Image>().sprite = Resources.Load("UI/img_coin", typeof(Sprite)) as Sprite;
			// The coin count sits 90 units left of the coin picture.
			Build.At(Build.Text("CoinCount", root).gameObject, -90.0f, 0.0f);
			return root;
		}

		static GameObject BuildCoinBonus()
		{
			GameObject root = Build.Obj("AirPlainCoinBonus");
			root.AddComponent<RectTransform>();
			root.AddComponent<Image>().sprite = Resources.Load("UI/img_airplane", typeof(Sprite)) as Sprite;
			CAirPlainCoinBonus clsBonus = root.AddComponent<CAirPlainCoinBonus>();
			// The click goes to a method of this prefab's own CAirPlainCoinBonus, so each copy's
			// tail calls that copy's bonus, as Build.Button asks.
			clsBonus.m_objTail = Build.At(Build.Button("BonusTail", root, clsBonus.OnClickedTail), -250.0f, 0.0f);
			// This replaces the empty Image that Build.Button gave the tail.
			clsBonus.m_objTail.GetComponent<Image>().sprite = Resources.Load("UI/img_bonus_tail", typeof(Sprite)) as Sprite;
			clsBonus.m_uiTextCoin = Build.Text("BonusCoinValue", root);
			clsBonus.m_objAdIcon = Build.At(Build.Image("BonusAdIcon", root, "UI/icon_ad").gameObject, -80.0f, 0.0f);
			return root;
		}
	}
}
