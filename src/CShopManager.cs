/*
 * Builds the theme shop screen. On start it requests billing products, creates one SkinPanel
 * prefab per skin from CSkinManager's shared skin list, stacks the panels in a scrollable group,
 * shows the coin view and previews the saved skin on rebuilt buildings. Panel callbacks send
 * clicks back here: selecting previews a skin, setting saves it as the chosen skin, and buying
 * goes through a coin confirmation dialog or an in-app purchase through CBilling. A purchase
 * rewrites the matching SKIN_INFO entry in CSkinManager's list, saves it and updates that panel's
 * state. Choosing the random skin starts a coroutine that cycles through purchased skins every
 * five seconds while its panel stays selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CShopManager : MonoBehaviour {
	public GameObject m_objScrollView;
	public GameObject m_objSkinGroup;
	/// <summary>
	/// Filled by CreateSkinPanel, and panel i is given id i in PrepareSkinList. OnPurchase,
	/// SetPanelStateToPurchase and SwichingRandomSkin depend on this when they index the list
	/// directly by panel or skin id.
	/// </summary>
	public List<GameObject> m_listSkinPanel;
	public CBuildingManager m_clsBuildingManager;
	public GameObject m_objPurchaseDlg;
	public GameObject m_objAlertDlg;
	public GameObject m_objRandomSkinText;
	public GameObject m_objTextTitle;
	public GameObject m_objTextHome;
	public GameObject m_objTextRestorePurchases;
	public GameObject m_objTextAlertDlgTitle;
	public GameObject m_objTextAlertDlgDesc;
	public GameObject m_objTextAlertDlgOk;
	public GameObject m_objTextRandomDesc;
	public GameObject m_objLoading;
	public GameObject m_objCanvasParent;

	private GameObject m_objCoinView;

	private float m_fBuildingUpdateInterval;

	/// <summary>
	/// True while SwichingRandomSkin is running, so a second start returns at once and skins are
	/// not cycled twice.
	/// </summary>
	private bool m_bSwichingRandomSkin = false;
//======================================================================================================
	private void Awake()
	{
		// Replaces any list assigned in the inspector, so creation starts from an empty list and
		// list indexes match skin ids.
		m_listSkinPanel = new List<GameObject>();
	}
	
	//======================================================================================================
	
	private void Start()
	{
		// Stores a flag in PlayerPrefs that this screen has been shown.
		PlayerPrefs.SetInt("IsShowThemeShop",1);
		CBilling.Instance.RequestForBillingProducts(OnRequestForBillingProductsComplete);

		// Panels must exist before ApplySkin runs, because the random-skin coroutine reads panel 0
		// from m_listSkinPanel.
		PrepareSkinList();
		InitCoinInfo();

		ApplySkin(CSkinManager.Instance.SkinId);
		
		InitLocalizationText();
	}
	
	//======================================================================================================
	
	// Update is called once per frame
	private void Update ()
	{
	}
	//======================================================================================================
	private void OnRequestForBillingProductsComplete(bool bResult)
	{
		// Only logs the result. Neither outcome changes the shop.
		Debug.Log("OnRequestForBillingProductsComplete " + bResult);
		
		if(bResult == false)
			return;
	}
	//======================================================================================================
	private void InitLocalizationText()
	{
		m_objTextTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SELECT_THEME"), CLocalizationManager.Instance.GetFont());
		m_objTextHome.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HOME"), CLocalizationManager.Instance.GetFont());
		m_objTextRestorePurchases.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RESTORE_PURCHASES"), CLocalizationManager.Instance.GetFont());
		m_objTextAlertDlgTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_PURCHASE"), CLocalizationManager.Instance.GetFont());

		m_objTextAlertDlgDesc.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_NOT_ENOUGH_COIN");
		m_objTextAlertDlgDesc.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
		
		m_objTextAlertDlgOk.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_END_TUTORIAL_OK"), CLocalizationManager.Instance.GetFont());
		m_objTextRandomDesc.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RANDOM_THEME_DESC"), CLocalizationManager.Instance.GetFont());
		
		// For Korean, the random theme description moves 8 units down in local space and its z is
		// set to 0. Other languages keep the prefab position.
		Vector3 vecPos;
		if(CLocalizationManager.Instance.GetCurrentLanguage() == CLocalizationManager.Language.korean)
		{
			vecPos = m_objTextRandomDesc.gameObject.transform.localPosition;
			m_objTextRandomDesc.gameObject.transform.localPosition = new Vector3(vecPos.x, vecPos.y - 8, 0);
		}
	}
	
	//======================================================================================================
	
	private void PrepareSkinList()
	{
		// Each panel gets its skin's state, title, icon, coin price and store price string, plus
		// all four click callbacks.
		CreateSkinPanel(CSkinManager.MAX_SKIN_COUNT);
		
		CSkinPanel clsSkinPanel = null;
		for(int i=0; i<CSkinManager.MAX_SKIN_COUNT; i++)
		{
			clsSkinPanel = m_listSkinPanel[i].GetComponent<CSkinPanel>();
			clsSkinPanel.SetPanel(i, CSkinManager.Instance.GetSkinInfo()[i].nState, CSkinManager.Instance.GetSkinInfo()[i].strTitle, CSkinManager.Instance.GetSkinInfo()[i].strIcon, CSkinManager.Instance.GetSkinInfo()[i].dValue, CSkinManager.Instance.GetSkinInfo()[i].strIap);
			
			clsSkinPanel.SetDelegate(OnClicked_SetSkin, OnClicked_PurchaseWithCoin, OnClicked_PurchaseWithIap, OnClicked_Select);
		}
		
		// Marks the saved skin's panel APPLYIED and selected, and deselects every other panel.
		UpdateAppliedSkinPanel(CSkinManager.Instance.SkinId);
		
		foreach(GameObject objClone in m_listSkinPanel)
		{
			clsSkinPanel = objClone.GetComponent<CSkinPanel>();
			clsSkinPanel.SetSelected(clsSkinPanel.GetPanelId() == CSkinManager.Instance.SkinId);
		}
	}
	
	//======================================================================================================

	private void CreateSkinPanel(int nCount)
	{
		GameObject objSkinPanelPrefab = Resources.Load("SkinPanel") as GameObject;
		
		for(int i=0;i<nCount;i++)
		{
			GameObject objSkinPanel = Instantiate(objSkinPanelPrefab) as GameObject;
			m_listSkinPanel.Add(objSkinPanel);
		}
		
		// Reads the group's height before it is resized, truncated to a whole number.
		float fSliderHeight = (int)m_objSkinGroup.GetComponent<RectTransform>().sizeDelta.y;
		int offsetpos = 230;
		// The content is 230 per panel plus 40. With 5 skins that gives 1190.
		int nHeight = offsetpos * nCount + 40;
		m_objSkinGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(m_objSkinGroup.GetComponent<RectTransform>().sizeDelta.x,nHeight);
		// Moves the group's center down by half of the added height. For example, 1190 against an
		// original 1000 gives y = -95.
		m_objSkinGroup.GetComponent<RectTransform>().position = new Vector3(0,-(nHeight - fSliderHeight)/2.0f,0);

		// The first panel sits at 366 unless the content is taller than the original group. In
		// that case it sits at half the content minus half a row: 595 - 115 = 480, using integer
		// division.
		float fFirstPos = 366f;

		if(nHeight > fSliderHeight)
		{
			fFirstPos = nHeight / 2 - offsetpos / 2;
		}


		for(int i=0; i<nCount; i++)
		{
			GameObject objMon = m_listSkinPanel[i];
			
			// SetParent keeps the world transform by default, so local position and scale are set
			// again afterward.
			objMon.transform.SetParent(m_objSkinGroup.transform);
			// Each following panel sits 230 lower, so with a first position of 480, panel 4 sits
			// at 480 - 920 = -440.
			objMon.transform.localPosition = new Vector3(0, fFirstPos -offsetpos * i);
			objMon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			objMon.SetActive(true);
		}

		Vector3 pos = m_objSkinGroup.transform.position;
		// Applies the same y offset again, keeps the current x and sets z to -100.
		m_objSkinGroup.transform.position = new Vector3(pos.x, -(nHeight - fSliderHeight)/2.0f, -100);
	}
	
	//======================================================================================================
	
	private void UpdateAppliedSkinPanel(int nAppliedPanelId)
	{
		// Only the applied panel ends up APPLYIED and selected. Any other panel that was APPLYIED
		// falls back to PURCHASED, and all other panels keep their state but are deselected.
		foreach(GameObject objClone in m_listSkinPanel)
		{
			CSkinPanel clsSkinPanel = objClone.GetComponent<CSkinPanel>();
			if(clsSkinPanel.GetPanelId() == nAppliedPanelId)
			{
				clsSkinPanel.SetPanelState(CSkinPanel.PANEL_STATE.APPLYIED);
				clsSkinPanel.SetSelected(true);
			}
			else
			{
				if(clsSkinPanel.GetPanelState() == CSkinPanel.PANEL_STATE.APPLYIED)
					clsSkinPanel.SetPanelState(CSkinPanel.PANEL_STATE.PURCHASED);
				
				clsSkinPanel.SetSelected(false);
			}
		}
	}
	
	//======================================================================================================
	
	private void ApplySkin(int nSkinId)
	{
		// Random skin id 0 shows the random text and starts cycling. Any other id is applied
		// directly and the preview buildings are rebuilt with it.
		if(nSkinId == (int)CSkinManager.SKIN_ID.RandomSkin)
		{
			m_objRandomSkinText.SetActive(true);
			
			StartCoroutine(SwichingRandomSkin());
		}
		else
		{
			m_objRandomSkinText.SetActive(false);
			
			CSkinManager.Instance.ApplySkin(nSkinId);
			UpdateBuilding(nSkinId);
		}
	}
	
	//======================================================================================================
	
	private IEnumerator SwichingRandomSkin()
	{
		if(m_bSwichingRandomSkin == true)
			yield break;
		
		// Panel index equals skin id, so this is the random skin's panel.
		CSkinPanel clsRandomSkinPanel = m_listSkinPanel[(int)CSkinManager.SKIN_ID.RandomSkin].GetComponent<CSkinPanel>();
		List<CSkinManager.SKIN_INFO> avaliableSkinInfos = CSkinManager.Instance.AvaliableSkinInfos();
		
		Debug.Log ("SwichingRandomSkin " + clsRandomSkinPanel.IsSelected() + " / " + avaliableSkinInfos.Count);
		
		m_bSwichingRandomSkin = true;
		
		// Cycling starts at a random purchased skin.
		int nIndex = Random.Range(0, avaliableSkinInfos.Count);
		
		// The loop continues only while the random panel stays selected. Selecting another panel
		// ends it after the current 5-second wait.
		while(clsRandomSkinPanel.IsSelected() == true)
		{
			// Wraps around the list. For example, with 3 purchased skins and a start at index 2,
			// the order is 2, 0, 1, 2, and so on.
			if(nIndex >= avaliableSkinInfos.Count)
				nIndex = 0;
			
			int nSkinId = avaliableSkinInfos[nIndex].nSkinId;
			CSkinManager.Instance.ApplySkin(nSkinId);
			UpdateBuilding(nSkinId);
			
			nIndex++;
			
			yield return new WaitForSeconds(5f);			
		}
		
		m_bSwichingRandomSkin = false;
	}
	
	//======================================================================================================
	
	public void OnClicked_SetSkin(int nPanelId)
	{
		Debug.Log ("OnClicked_SetSkin " + nPanelId);
		
		// Choosing the random skin (id 0) also picks a new RandomSkinId. SaveSkin then stores
		// SkinId in PlayerPrefs together with the skin list.
		CSkinManager.Instance.SkinId = nPanelId;
		if(CSkinManager.Instance.SkinId == 0)
		{
			CSkinManager.Instance.ChangeRandomSkinId();
		}

		CSkinManager.Instance.SaveSkin();
		
		UpdateAppliedSkinPanel(nPanelId);
		ApplySkin(nPanelId);
	}
	
	//======================================================================================================
	
	public void OnPurchase(int nPanelId)
	{
		// Runs as the purchase dialog's confirm callback. The price is truncated to an int before
		// it is taken from the coins.
		int nValue = (int)CSkinManager.Instance.GetSkinInfo()[nPanelId].dValue;

		CCoinManager.Instance.AddCoin(-nValue);

		// SKIN_INFO is a struct, so this copy is edited and then put back at the same index with
		// RemoveAt and Insert.
		CSkinManager.SKIN_INFO sInfo = CSkinManager.Instance.GetSkinInfo()[nPanelId];
		sInfo.nState = CSkinPanel.PANEL_STATE.PURCHASED;
		sInfo.strIcon = "icon_purchased";

		int nFind = CSkinManager.Instance.GetSkinInfo().FindIndex(x => x.nSkinId == sInfo.nSkinId);

		CSkinManager.Instance.GetSkinInfo().RemoveAt(nFind);
		CSkinManager.Instance.GetSkinInfo().Insert(nFind, sInfo);

		CSkinManager.Instance.SaveSkin();
		
		m_listSkinPanel[nPanelId].GetComponent<CSkinPanel>().SetPanelState(CSkinPanel.PANEL_STATE.PURCHASED);

		CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.spendCoins, string.Format("buySkin_{0}", nPanelId), nValue);
	}
	
	//======================================================================================================
	
	public void OnClicked_PurchaseWithCoin(int nPanelId)
	{		
		Debug.Log("OnClicked_PurchaseCoin " + nPanelId);

		// With the test free-buy flag set, the coin check is skipped and the dialog opens whatever
		// the balance.
		if(!CTypeDef.Instance.m_bTestFreeBuyTheme)
		{
			double nValue = CSkinManager.Instance.GetSkinInfo()[nPanelId].dValue;
			if(nValue > CCoinManager.Instance.GetCoin())
			{
				Debug.Log("Not Enough Coin");
				
				m_objAlertDlg.SetActive(true);
				
				return;
			}
		}

		// Passes the title, a description built from the theme title and price, the price with
		// group separators and no decimals (1500 shows as "1,500" in English), the panel id, and
		// OnPurchase as the confirm callback.
		m_objPurchaseDlg.GetComponent<CPurchaseDialog>().SetInfo(
			CLocalizationManager.Instance.GetLocString("TEXT_PURCHASE"),
			string.Format(CLocalizationManager.Instance.GetLocString("TEXT_BUY_THEME_DESC"), CSkinManager.Instance.GetSkinInfo()[nPanelId].strTitle, CSkinManager.Instance.GetSkinInfo()[nPanelId].dValue),
			string.Format("{0:N0}", CSkinManager.Instance.GetSkinInfo()[nPanelId].dValue), 
			nPanelId, 
			OnPurchase);

		m_objPurchaseDlg.SetActive(true);
	}
	
	//======================================================================================================

	void SetPanelStateToPurchase(int nPanelId)
	{
		// Ids below 1, meaning the random skin, are ignored.
		if(nPanelId < 1) return;

		// Same struct copy-and-replace as OnPurchase, but no coins are taken and the analytics
		// event is a purchase with count 1.
		CSkinManager.SKIN_INFO sInfo = CSkinManager.Instance.GetSkinInfo()[nPanelId];
		sInfo.nState = CSkinPanel.PANEL_STATE.PURCHASED;
		sInfo.strIcon = "icon_purchased";

		int nFind = CSkinManager.Instance.GetSkinInfo().FindIndex(x => x.nSkinId == sInfo.nSkinId);

		CSkinManager.Instance.GetSkinInfo().RemoveAt(nFind);
		CSkinManager.Instance.GetSkinInfo().Insert(nFind, sInfo);
		
		CSkinManager.Instance.SaveSkin();
		
		m_listSkinPanel[nPanelId].GetComponent<CSkinPanel>().SetPanelState(CSkinPanel.PANEL_STATE.PURCHASED);

		CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.purchase, string.Format("buySkin_{0}", nPanelId), 1);
	}

	/// <summary>
	/// Shared by IAP purchases and restores. It hides the loading overlay on either outcome and
	/// marks the panel purchased only on success.
	/// </summary>
	void OnPurchaseComplete(int nPanelId, bool bResult)
	{
		Debug.Log("OnPurchaseComplete " + nPanelId + " " + bResult);

		m_objLoading.SetActive(false);

		if(bResult == false)
			return;
		
		SetPanelStateToPurchase(nPanelId);
	}
	
	public void OnClicked_PurchaseWithIap(int nPanelId)
	{		
		Debug.Log ("OnClicked_PurchaseIap " + nPanelId);

		m_objLoading.SetActive(true);

		// GetProductId returns an id only for Egypt and Paris. Other skins pass an empty string.
		CBilling.Instance.Purchase(nPanelId, CSkinManager.Instance.GetProductId(nPanelId), OnPurchaseComplete);
	}

	
	//======================================================================================================
	
	public void OnClicked_Select(int nPanelId)
	{
		Debug.Log ("OnClicked_Select : " + nPanelId);

		foreach(GameObject objClone in m_listSkinPanel)
		{
			CSkinPanel clsSkinPanel = objClone.GetComponent<CSkinPanel>();
			if(clsSkinPanel.GetPanelId() == nPanelId)
			{
				clsSkinPanel.SetSelected(true);
			}
			else
			{
				clsSkinPanel.SetSelected(false);
			}
		}
		
		ApplySkin(nPanelId);
	}
	
	//==================================================================================================

	IEnumerator TimeOutRestorePurchase()
	{
		// Hides the loading overlay 10 seconds after a restore starts, whether or not
		// OnPurchaseComplete has already run.
		yield return new WaitForSeconds(10);

		m_objLoading.SetActive(false);
	}
	
	public void OnClicked_RestorePurchase()
	{
		m_objLoading.SetActive(true);

		CBilling.Instance.RestorePurchase(OnPurchaseComplete);

		StartCoroutine(TimeOutRestorePurchase());
	}
	
	//==================================================================================================
	
	private void UpdateBuilding(int nSkinId)
	{
		// Clears all buildings and places six new ones at columns 0 to 5, length 0. Each gets a
		// different random building id from 0 to 14, drawn without replacement.
		m_clsBuildingManager.DestructBuildingAll();

		List<int> listBuildID = new List<int>();
		for(int i=0;i<15;i++)
		{
			listBuildID.Add(i);
		}

		for(int i=0;i<6;i++)
		{
			int nLength = 0;

			int nRandom = UnityEngine.Random.Range(0, listBuildID.Count);

			m_clsBuildingManager.ConstructBuilding(0, listBuildID[nRandom], new AXIS(i, nLength), nSkinId);
			// Removing the drawn id keeps the six ids distinct.
			listBuildID.RemoveAt(nRandom);
		}
	}

	public void OnClicked_Back()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

		// Loads the scene named Main.
		Application.LoadLevel("Main");
	}

	//==================================================================================================

	void InitCoinInfo()
	{
		// Does nothing when coins are disabled. Otherwise it creates the coin view once under the
		// canvas at (380, 880) and registers it with CCoinManager.
		if(!CTypeDef.Instance.m_bUseCoin)
			return;
		
		if(m_objCoinView == null)
		{
			GameObject prefab = Resources.Load("Prefabs/CoinView") as GameObject;
			m_objCoinView = GameObject.Instantiate(prefab) as GameObject;
			
			m_objCoinView.transform.SetParent(m_objCanvasParent.transform);
			m_objCoinView.transform.localPosition = new Vector3(380, 880, 0);
			m_objCoinView.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		m_objCoinView.SetActive(true);
		
		CCoinManager.Instance.SetCoinView(m_objCoinView);
	}
}
