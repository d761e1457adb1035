/*
 * Shows one skin entry in a shop list: its title, icon, background, coin price and in-app price,
 * with buttons whose visibility follows the panel state. The owner fills it with SetPanel and sets
 * callbacks with SetDelegate. Each button click passes the stored panel id to the matching
 * callback, so one handler can tell which panel was pressed. Selection is shown only by hiding or
 * showing the dim image, and SetPanelState re-runs the same state layout that SetPanel applies.
 */
using UnityEngine;
using UnityEngine.UI;

public class CSkinPanel : MonoBehaviour {
	public delegate void ActionCallback(int nPanelId);

	public Button m_uiBtnCoinBuy;
	public Button m_uiBtnIapBuy;
	public Button m_uiBtnApply;
	public Button m_uiBtnSelect;

	public Image m_uiImagePreview;
	public Text m_uiTextTitle;
	public Image m_uiImageDim;
	public Image m_uiImageIcon;
	public Image m_uiImageBackground;


	private bool m_bSelected = false;
	/// <summary>
	/// Stays -1 until SetPanel or SetPanelId assigns an id, so a callback fired before then
	/// receives -1.
	/// </summary>
	private int m_nPanelId = -1;
	private ActionCallback m_actApply;
	private ActionCallback m_actCoinBuy;
	private ActionCallback m_actIapBuy;
	private ActionCallback m_actSelect;
	private PANEL_STATE m_nPanelState;


	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/* private functions */

	void SetButtonState(bool bCoin, bool bIap, bool bApply){
		// Only switches the buttons on or off; their labels and sprites are set by
		// ApplyPanelState.
		m_uiBtnCoinBuy.gameObject.SetActive(bCoin);
		m_uiBtnIapBuy.gameObject.SetActive(bIap);
		m_uiBtnApply.gameObject.SetActive(bApply);
	}

	public int GetPanelId(){
		return m_nPanelId;
	}

	public void SetPanelId(int nId){
		m_nPanelId = nId;
	}
	 
	/// <summary>
	/// Registered in SetPanel; if no callback was given, the click does nothing.
	/// </summary>
	void OnClicked_Apply(){
		if( m_actApply != null ){
			m_actApply(GetPanelId());
		}
	}

	void OnClicked_PurchaseCoin(){
		if( m_actCoinBuy != null ){
			m_actCoinBuy(GetPanelId());
		}
	}

	void OnClicked_PurchaseIap(){
		if( m_actIapBuy != null ){
			m_actIapBuy(GetPanelId());
		}
	}

	void OnClicked_Select(){
		if( m_actSelect != null ){
			m_actSelect(GetPanelId());
		}
		// Marks only this panel as selected after notifying the owner; other panels stay selected
		// until something calls SetSelected(false) on them.
		SetSelected (true);
	}

	/* public functions */

	public enum PANEL_STATE{
		NORMAL,
		PURCHASED,	//코인으로 구매된 상태
		APPLYIED,
	}

	public PANEL_STATE GetPanelState(){
		return m_nPanelState;
	}

	public void SetSelected(bool bSelected){
		m_bSelected = bSelected;

		// A selected panel hides the dim overlay and an unselected one shows it.
		if(m_bSelected){
			m_uiImageDim.gameObject.SetActive(false);
		}else{
			m_uiImageDim.gameObject.SetActive(true);
		}
	}

	public bool IsSelected(){
		return m_bSelected;
	}

	public void SetPanelState(PANEL_STATE nPanelState){
		m_nPanelState = nPanelState;
		ApplyPanelState (m_nPanelState);
	}

	public void SetDelegate(ActionCallback actApply, ActionCallback actCoinBuy, ActionCallback actIapBuy, ActionCallback actSelect){
		m_actApply = actApply;
		m_actCoinBuy = actCoinBuy;
		m_actIapBuy = actIapBuy;
		m_actSelect = actSelect;
	}

	private void ApplyPanelState(PANEL_STATE nPanelState){
		// NORMAL offers both purchase buttons. PURCHASED and APPLYIED show only the apply button,
		// and its label and sprite tell the two states apart.
		switch (nPanelState) {
		case PANEL_STATE.NORMAL:
			SetButtonState (true, true, false);
			m_uiImageDim.gameObject.SetActive (true);
			m_uiImageIcon.sprite = Resources.Load ("icon_onsale", typeof(Sprite)) as Sprite;
			break;
		case PANEL_STATE.PURCHASED:
			SetButtonState (false, false, true);
			m_uiBtnApply.gameObject.GetComponentInChildren<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_APPLY");
			m_uiBtnApply.gameObject.GetComponentInChildren<Text>().font = CLocalizationManager.Instance.GetFont();
			m_uiBtnApply.GetComponent<Image> ().sprite = Resources.Load ("btn_purchased", typeof(Sprite)) as Sprite;
			// Only panels with an id above 2 switch to the purchased icon; ids 0 to 2 keep the
			// icon loaded in SetPanel.
			if(m_nPanelId > 2){
				m_uiImageIcon.sprite = Resources.Load ("icon_purchased", typeof(Sprite)) as Sprite;
			}
			break;
		case PANEL_STATE.APPLYIED:
			SetButtonState (false, false, true);
			m_uiBtnApply.gameObject.GetComponentInChildren<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_APPLIED");
			m_uiBtnApply.gameObject.GetComponentInChildren<Text>().font = CLocalizationManager.Instance.GetFont();
			m_uiBtnApply.GetComponent<Image> ().sprite = Resources.Load ("btn_apply", typeof(Sprite)) as Sprite;
			break;
		}
	}

	public void SetPanel(int nId, PANEL_STATE nPanelState, string strTitle, string strIcon, double dCoinPrice, string strIapPrice) {
		SetPanelId (nId);

		/* set panel's data */
		m_nPanelState = nPanelState;
		m_uiTextTitle.text = strTitle;
		m_uiImageIcon.sprite = Resources.Load (strIcon, typeof(Sprite)) as Sprite;
		m_uiImageIcon.SetNativeSize ();

		// N0 rounds to a whole number with group separators for the current culture, e.g. 12500.0
		// becomes "12,500".
		m_uiBtnCoinBuy.gameObject.GetComponentInChildren<Text> ().text = string.Format ("{0:N0}", dCoinPrice);
		// D2 zero-pads the id, so id 3 loads "Skin/img_theme_03" and id 12 loads
		// "Skin/img_theme_12".
		m_uiImageBackground.sprite = Resources.Load(string.Format ("Skin/img_theme_{0:D2}",nId), typeof(Sprite)) as Sprite;
		// Runs before the in-app branch below, so that branch can override the in-app button
		// visibility that NORMAL switched on.
		ApplyPanelState (m_nPanelState);
		// With no in-app price, the coin button moves into the in-app button's place and the
		// in-app button is hidden, whatever the state.
		if (strIapPrice == string.Empty || strIapPrice == null) {
			m_uiBtnCoinBuy.transform.localPosition = m_uiBtnIapBuy.transform.localPosition;
			m_uiBtnIapBuy.gameObject.SetActive (false);
		} else {
			// An in-app price is shown only in NORMAL; other states keep the button hidden as
			// ApplyPanelState left it.
			if(m_nPanelState == PANEL_STATE.NORMAL){
				m_uiBtnIapBuy.gameObject.SetActive (true);
				m_uiBtnIapBuy.gameObject.GetComponentInChildren<Text> ().text = strIapPrice;
			}
		}

		/* register events */
		m_uiBtnApply.onClick.AddListener (OnClicked_Apply);
		m_uiBtnCoinBuy.onClick.AddListener (OnClicked_PurchaseCoin);
		m_uiBtnIapBuy.onClick.AddListener (OnClicked_PurchaseIap);
		m_uiBtnSelect.onClick.AddListener (OnClicked_Select);
	}
}
