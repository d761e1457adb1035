using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// Store purchases of themes through the native plug-in's billing store.
/// </summary>
public class CBilling : CSingleton<CBilling> {
	public delegate void RequestCallback(bool bResult);
	public delegate void PurchaseCallback(int nPanelId, bool bResult);

	// The project's store products and their prices.
	private string[] m_arrProductId = { "theme_egypt", "theme_paris" };
	private string[] m_arrPrice = { "$0.99", "$0.99" };

	public string GetPriceString(string strProductId) {
		return m_arrPrice[System.Array.IndexOf(m_arrProductId, strProductId)];
	}

	public void RequestForBillingProducts(RequestCallback callback) {
		NPBinding.Billing.RequestForBillingProducts(m_arrProductId, (string[] arrProduct, string strError) => {
			callback(strError == null);
		});
	}

	public void Purchase(int nPanelId, string strProductId, PurchaseCallback callback) {
		NPBinding.Billing.BuyProduct(strProductId, (string strBoughtId, bool bPaid) => {
			callback(nPanelId, bPaid);
		});
	}

	/// <summary>
	/// Calls back once per restored theme, or once with panel -1 and false when none is found.
	/// </summary>
	public void RestorePurchase(PurchaseCallback callback) {
		NPBinding.Billing.RestorePurchases((string[] arrProductId) => {
			int nRestored = 0;
			foreach(string strProductId in arrProductId) {
				for(int i = 0 ; i < CSkinManager.MAX_SKIN_COUNT ; i++) {
					if(CSkinManager.Instance.GetProductId(i) == strProductId) {
						callback(i, true);
						nRestored++;
					}
				}
			}
			if(nRestored == 0) {
				callback(-1, false);
			}
		});
	}
}
