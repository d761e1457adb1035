using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title screen's bonus airplane. It flies from off-screen left to off-screen right across
/// the top of the 1080-px canvas, pass after pass while repeating, towing the tail button that
/// collects the bonus. After the last pass it hides.
/// </summary>
public class CAirPlainCoinBonus : MonoBehaviour {
	public GameObject	m_objTail;
	public Text			m_uiTextCoin;
	public GameObject	m_objAdIcon;

	const float START_X = -800.0f;
	const float END_X = 800.0f;
	const float FLY_Y = 680.0f;
	const float FLY_TIME = 8.0f;
	const float REPEAT_DELAY = 3.0f;

	private bool m_bAdCoin = false;
	private bool m_bRepeat = false;
	private CMainManager m_clsMainManager;

	public void SetCoinBonus(bool bAd, CMainManager clsMainManager) {
		m_bAdCoin = bAd;
		m_clsMainManager = clsMainManager;
		m_uiTextCoin.text = CCoinManager.Instance.GetBonusCoinValue(bAd).ToString();
		m_objAdIcon.SetActive(bAd);
	}

	public bool IsAdCoin() {
		return m_bAdCoin;
	}

	public void ActionMoveCoinBonus(float fDelay, bool bRepeat, bool bShowTail) {
		m_bRepeat = bRepeat;
		gameObject.SetActive(true);
		ShowTailButton(bShowTail);
		MoveCoinBonus(fDelay);
	}

	void MoveCoinBonus(float fDelay) {
		transform.localPosition = new Vector3(START_X, FLY_Y, 0.0f);
		LeanTween.moveLocalX(gameObject, END_X, FLY_TIME).setDelay(fDelay).setOnComplete(OnCompleteMove);
	}

	void OnCompleteMove() {
		if (m_bRepeat) {
			MoveCoinBonus(REPEAT_DELAY);
		}
		else {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The current pass still ends; no other follows.
	/// </summary>
	public void StopRepeatMoveCoinBonus() {
		m_bRepeat = false;
	}

	public void ShowTailButton(bool bShow) {
		m_objTail.SetActive(bShow);
	}

	public void OnClickedTail() {
		if (m_clsMainManager != null) {
			m_clsMainManager.OnClickedBonusCoinButton();
		}
	}
}
