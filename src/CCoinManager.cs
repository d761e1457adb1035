using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Coin balance, kept in PlayerPrefs "Coin", and the title screen's two coin bonuses. Each bonus
/// keeps its next due time in PlayerPrefs ("BonusFreeCoinTime", "BonusAdCoinTime") in
/// CCommon.GetShortCurrentTime minutes; a missing key reads as 0, so a new player's bonuses are
/// due at once.
/// </summary>
public class CCoinManager : CSingleton<CCoinManager> {
	const int BONUS_FREE_COIN_VALUE = 30;
	const int BONUS_AD_COIN_VALUE = 50;
	const int BONUS_FREE_COIN_INTERVAL = 180;	// minutes
	const int BONUS_AD_COIN_INTERVAL = 30;		// minutes
	const int EARN_COIN_PER_BLOCK_LEVEL = 2;
	const float EARN_COIN_FLY_TIME = 1.2f;

	private int m_nGameCoin = 0;				// coins earned on coin cells this round
	private GameObject m_objCoinView;
	private Text m_uiTextCoin;

	public int GetCoin() {
		return PlayerPrefs.GetInt("Coin");
	}

	/// <summary>
	/// With bAnimation the view shows the balance only after fDelay, when the flying coin arrives.
	/// </summary>
	public void AddCoin(int nCoin, bool bGameCoin = false, bool bAnimation = false, float fDelay = 0) {
		PlayerPrefs.SetInt("Coin", GetCoin() + nCoin);
		if (bGameCoin) {
			m_nGameCoin += nCoin;
		}

		if (bAnimation && fDelay > 0 && m_uiTextCoin != null && m_uiTextCoin.gameObject.activeInHierarchy) {
			m_uiTextCoin.StartCoroutine(DelayedUpdateCoinView(fDelay));
		}
		else {
			UpdateCoinView();
		}
	}

	public void ResetGameCoin() {
		m_nGameCoin = 0;
	}

	public void SetCoinView(GameObject objCoinView) {
		m_objCoinView = objCoinView;
		m_uiTextCoin = objCoinView.GetComponentInChildren<Text>();
		UpdateCoinView();
	}

	void UpdateCoinView() {
		if (m_uiTextCoin == null) {
			return;
		}
		m_uiTextCoin.text = GetCoin().ToString();
	}

	IEnumerator DelayedUpdateCoinView(float fDelay) {
		yield return new WaitForSeconds(fDelay);
		UpdateCoinView();
	}

	/// <summary>
	/// A coin flies from vecPosition, in the coin view's parent space, to the coin view.
	/// </summary>
	public void ActionEarnCoin(Vector3 vecPosition, int nCoin) {
		if (m_objCoinView == null) {
			return;
		}

		GameObject objCoin = new GameObject("EarnCoin");
		Image uiImage = objCoin.AddComponent<Image>();
		uiImage.sprite = Resources.Load("UI/img_coin", typeof(Sprite)) as Sprite;
		uiImage.SetNativeSize();
		objCoin.transform.SetParent(m_objCoinView.transform.parent);
		objCoin.transform.localPosition = vecPosition;
		objCoin.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		LeanTween.moveLocal(objCoin, m_objCoinView.transform.localPosition, EARN_COIN_FLY_TIME)
			.setEase(LeanTweenType.easeInCubic)
			.setOnComplete(() => {
				GameObject.Destroy(objCoin);
			});
	}

	public int GetEarnCoinValueFromBlock(int nLevel) {
		return (nLevel + 1) * EARN_COIN_PER_BLOCK_LEVEL;
	}

	string GetBonusTimeKey(bool bAd) {
		return bAd ? "BonusAdCoinTime" : "BonusFreeCoinTime";
	}

	public bool IsNeedShowBonusCoin(bool bAd) {
		return PlayerPrefs.GetInt(GetBonusTimeKey(bAd)) <= CCommon.Instance.GetShortCurrentTime();
	}

	/// <summary>
	/// Minutes until the free bonus is due, 0 when it is due.
	/// </summary>
	public int GetRemainBonusFreeCoinTime() {
		int nRemain = PlayerPrefs.GetInt(GetBonusTimeKey(false)) - CCommon.Instance.GetShortCurrentTime();
		return Mathf.Max(nRemain, 0);
	}

	public void CollectedBonusCoin(bool bAd) {
		int nInterval = bAd ? BONUS_AD_COIN_INTERVAL : BONUS_FREE_COIN_INTERVAL;
		PlayerPrefs.SetInt(GetBonusTimeKey(bAd), CCommon.Instance.GetShortCurrentTime() + nInterval);
	}

	public void DecreaseNeedShowBonusCoinTiming(bool bAd, int nMinutes) {
		string strKey = GetBonusTimeKey(bAd);
		PlayerPrefs.SetInt(strKey, PlayerPrefs.GetInt(strKey) - nMinutes);
	}

	public int GetBonusCoinValue(bool bAd) {
		return bAd ? BONUS_AD_COIN_VALUE : BONUS_FREE_COIN_VALUE;
	}
}
