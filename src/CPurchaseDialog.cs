using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirms a coin purchase of a theme: OK hides the dialog and calls back with the panel id,
/// cancel only hides it.
/// </summary>
public class CPurchaseDialog : MonoBehaviour {
	public Text m_uiTextTitle;
	public Text m_uiTextDesc;
	public Text m_uiTextPrice;

	private int m_nPanelId;
	private CSkinPanel.ActionCallback m_actOK;

	public void SetInfo(string strTitle, string strDesc, string strPrice, int nPanelId, CSkinPanel.ActionCallback actOK) {
		m_uiTextTitle.text = strTitle;
		m_uiTextTitle.font = CLocalizationManager.Instance.GetFont();
		m_uiTextDesc.text = strDesc;
		m_uiTextDesc.font = CLocalizationManager.Instance.GetFont();
		m_uiTextPrice.text = strPrice;

		m_nPanelId = nPanelId;
		m_actOK = actOK;
	}

	public void OnClicked_OK() {
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		gameObject.SetActive(false);
		if(m_actOK != null) {
			m_actOK(m_nPanelId);
		}
	}

	public void OnClicked_Cancel() {
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		gameObject.SetActive(false);
	}
}
