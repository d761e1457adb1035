using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The theme shop scene "Shop" (CShopManager, CSkinManager, CBuildingManager, CPurchaseDialog) and its prefab SkinPanel.
	/// </summary>
	public static class ShopScene
	{
		public static void Register()
		{
			EngineHost.RegisterScene("Shop", BuildScene);
			EngineHost.RegisterPrefab("SkinPanel", BuildSkinPanel);
		}

		static void BuildScene()
		{
			MainScene.Camera();

			// Preview: sky and land of the theme, its decoration, a row of six buildings.
			GameObject town = Build.Obj("Town");
			CSkinManager clsSkin = Build.Add<CSkinManager>("SkinManager", null);
			clsSkin.m_objSkyPattern = Build.At(Build.Add<SpriteRenderer>("Sky", town).gameObject, 0.0f, 1.5f);
			clsSkin.m_objLandPattern = Build.At(Build.Add<SpriteRenderer>("Land", town).gameObject, 0.0f, -0.5f);
			clsSkin.m_listSkinObject = MainScene.SkinDecorations(town);
			CBuildingManager clsBuilding = Build.Add<CBuildingManager>("BuildingManager", town);
			Build.At(clsBuilding.gameObject, -2.5f, 0.0f);
			Build.At(town, 0.0f, 5.0f);

			GameObject canvas = Build.Obj("Canvas");
			CShopManager clsShop = Build.Add<CShopManager>("ShopManager", null);
			clsShop.m_objCanvasParent = canvas;
			clsShop.m_clsBuildingManager = clsBuilding;

			clsShop.m_objTextTitle = Build.At(Build.LayerText("TextTitle", canvas), 0.0f, 880.0f);
			clsShop.m_objTextHome = MainScene.LabelledButton("Back", canvas, clsShop.OnClicked_Back, "TextHome", -430.0f, 880.0f);
			clsShop.m_objTextRestorePurchases = MainScene.LabelledButton("Restore", canvas, clsShop.OnClicked_RestorePurchase, "TextRestorePurchases", 0.0f, -880.0f);
			clsShop.m_objRandomSkinText = Build.At(Build.Obj("RandomTheme", canvas), 0.0f, 500.0f);
			clsShop.m_objTextRandomDesc = Build.At(Build.LayerText("TextRandomDesc", clsShop.m_objRandomSkinText), 0.0f, 0.0f);

			// The panels' list: CShopManager sizes the group by the panel count against its starting height.
			clsShop.m_objScrollView = Build.At(Build.Obj("ScrollView", canvas), 0.0f, -300.0f);
			clsShop.m_objSkinGroup = Build.At(Build.Obj("SkinGroup", clsShop.m_objScrollView), 0.0f, 0.0f);
			clsShop.m_objSkinGroup.AddComponent<RectTransform>().sizeDelta = new Vector2(1080.0f, 1000.0f);

			GameObject purchaseDlg = Build.Image("PurchaseDialog", canvas, "UI/bg_dialog").gameObject;
			CPurchaseDialog clsPurchase = purchaseDlg.AddComponent<CPurchaseDialog>();
			clsPurchase.m_uiTextTitle = Build.At(Build.Text("PurchaseTitle", purchaseDlg).gameObject, 0.0f, 200.0f).GetComponent<Text>();
			clsPurchase.m_uiTextDesc = Build.Text("PurchaseDesc", purchaseDlg);
			clsPurchase.m_uiTextPrice = Build.At(Build.Text("PurchasePrice", purchaseDlg).gameObject, 0.0f, -100.0f).GetComponent<Text>();
			MainScene.Btn("PurchaseCancel", purchaseDlg, clsPurchase.OnClicked_Cancel, -200.0f, -220.0f);
			MainScene.Btn("PurchaseOK", purchaseDlg, clsPurchase.OnClicked_OK, 200.0f, -220.0f);
			purchaseDlg.SetActive(false);
			clsShop.m_objPurchaseDlg = purchaseDlg;

			// Not-enough-coins alert: its button only closes it.
			GameObject alertDlg = Build.Image("AlertDialog", canvas, "UI/bg_dialog").gameObject;
			clsShop.m_objTextAlertDlgTitle = Build.At(Build.LayerText("TextAlertTitle", alertDlg), 0.0f, 200.0f);
			clsShop.m_objTextAlertDlgDesc = Build.Text("TextAlertDesc", alertDlg).gameObject;
			clsShop.m_objTextAlertDlgOk = MainScene.LabelledButton("AlertOK", alertDlg, () => alertDlg.SetActive(false), "TextAlertOk", 0.0f, -220.0f);
			alertDlg.SetActive(false);
			clsShop.m_objAlertDlg = alertDlg;

			clsShop.m_objLoading = Build.Image("Loading", canvas, "UI/img_loading").gameObject;
			clsShop.m_objLoading.SetActive(false);
		}

		// CSkinPanel.SetPanel adds its own click handlers to these buttons, so they are left unwired here.
		static GameObject BuildSkinPanel()
		{
			GameObject root = Build.Obj("SkinPanel");
			CSkinPanel clsPanel = root.AddComponent<CSkinPanel>();
			clsPanel.m_uiImageBackground = root.AddComponent<Image>();
			root.AddComponent<PanelNames>();
			clsPanel.m_uiBtnSelect = SkinButton("Select", root, 0.0f, 0.0f, "UI/btn_select");
			clsPanel.m_uiImagePreview = Build.At(Build.Image("Preview", root).gameObject, -300.0f, 0.0f).GetComponent<Image>();
			clsPanel.m_uiTextTitle = Build.At(Build.Text("Title", root).gameObject, 0.0f, 60.0f).GetComponent<Text>();
			clsPanel.m_uiImageIcon = Build.At(Build.Image("Icon", root).gameObject, -450.0f, 80.0f).GetComponent<Image>();
			clsPanel.m_uiImageDim = Build.Image("Dim", root, "UI/img_dim");
			clsPanel.m_uiBtnCoinBuy = SkinButton("BuyCoin", root, 150.0f, -50.0f, "UI/btn_coin");
			clsPanel.m_uiBtnIapBuy = SkinButton("BuyIap", root, 350.0f, -50.0f, "UI/btn_iap");
			clsPanel.m_uiBtnApply = SkinButton("Apply", root, 350.0f, -50.0f, "btn_apply");
			return root;
		}

		// A button with its label Text as a child (the panel finds it with GetComponentInChildren); Select has none.
		static Button SkinButton(string name, GameObject parent, float x, float y, string strSprite)
		{
			GameObject obj = Build.Obj(name, parent);
			obj.AddComponent<Image>().sprite = Resources.Load(strSprite, typeof(Sprite)) as Sprite;
			if (name != "Select")
				Build.Text(name + "Text", obj);
			Build.At(obj, x, y);
			return obj.AddComponent<Button>();
		}
	}

	/// <summary>
	/// Names a theme panel and its buttons by panel id ("Theme_2", "Select_2", "BuyCoin_2", "BuyIap_2", "Apply_2"),
	/// so that each can be tapped by name: every copy of the prefab has the same names.
	/// </summary>
	public class PanelNames : MonoBehaviour
	{
		int m_nNamedId = -1;

		void Update()
		{
			CSkinPanel clsPanel = GetComponent<CSkinPanel>();
			int nId = clsPanel.GetPanelId();
			if (nId == m_nNamedId)
				return;
			m_nNamedId = nId;
			gameObject.name = "Theme_" + nId;
			clsPanel.m_uiBtnSelect.gameObject.name = "Select_" + nId;
			clsPanel.m_uiBtnCoinBuy.gameObject.name = "BuyCoin_" + nId;
			clsPanel.m_uiBtnIapBuy.gameObject.name = "BuyIap_" + nId;
			clsPanel.m_uiBtnApply.gameObject.name = "Apply_" + nId;
		}
	}
}
