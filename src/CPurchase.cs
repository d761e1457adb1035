using UnityEngine;
using JSON;

/// <summary>
/// The theme catalogue and the saved theme states. The catalogue is JSON keyed "0".."4" by skin id,
/// each with "pr" (coin price), "st" (CSkinPanel.PANEL_STATE), "ic" (icon sprite) and "ti"
/// (title); the saved states are kept in PlayerPrefs as "PurchaseInfo".
/// </summary>
public static class CPurchase {
	private static readonly int[] m_arrPrice = { 0, 0, 1000, 3000, 3000 };
	private static readonly CSkinPanel.PANEL_STATE[] m_arrState = {
		CSkinPanel.PANEL_STATE.PURCHASED,
		CSkinPanel.PANEL_STATE.PURCHASED,
		CSkinPanel.PANEL_STATE.NORMAL,
		CSkinPanel.PANEL_STATE.NORMAL,
		CSkinPanel.PANEL_STATE.NORMAL,
	};
	private static readonly string[] m_arrIcon = { "icon_purchased", "icon_purchased", "icon_onsale", "icon_onsale", "icon_onsale" };
	private static readonly string[] m_arrTitle = { "RANDOM", "DEFAULT", "CHRISTMAS", "EGYPT", "PARIS" };

	private static string m_strBaseInfo;

	public static void Initialize() {
		if(m_strBaseInfo != null) {
			return;
		}

		JSONObject baseObj = new JSONObject();
		for(int i = 0 ; i < m_arrTitle.Length ; i++) {
			JSONObject obj = new JSONObject();
			obj.Add("pr", m_arrPrice[i]);
			obj.Add("st", (int)m_arrState[i]);
			obj.Add("ic", m_arrIcon[i]);
			obj.Add("ti", m_arrTitle[i]);
			baseObj.Add(i.ToString(), obj);
		}
		m_strBaseInfo = baseObj.ToString();
	}

	public static string GetBaseInfo() {
		Initialize();
		return m_strBaseInfo;
	}

	/// <summary>
	/// Empty when nothing was saved.
	/// </summary>
	public static string GetPurchaseInfo() {
		return PlayerPrefs.GetString("PurchaseInfo");
	}

	public static void UpdatePurchaseInfo(string strJson) {
		PlayerPrefs.SetString("PurchaseInfo", strJson);
	}
}
