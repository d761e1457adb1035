using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;

/// <summary>
/// Shows video and interstitial ads. Callers start ProcessAd as a coroutine, then poll IsEndShowAd
/// and read IsSkipAd: anything but a finished ad (skipped, failed, never ready) counts as skipped.
/// </summary>
public class CAdManager : CSingleton<CAdManager> {
	public enum AD_TYPE {
		VIDEO_AD,
		INTERSTITIAL_AD,
	}

	const string GAME_ID = "1000000";
	const string PLACEMENT_VIDEO = "rewardedVideo";
	const string PLACEMENT_INTERSTITIAL = "video";
	// Seconds to wait for an ad to get ready before giving up.
	const float READY_TIMEOUT = 5.0f;

	private bool m_bInitialized = false;
	private bool m_bEndShowAd = true;
	private bool m_bSkipAd = false;

	public void Initialize() {
		if (m_bInitialized) {
			return;
		}
		m_bInitialized = true;
		Advertisement.Initialize(GAME_ID);
	}

	public IEnumerator ProcessAd(AD_TYPE type) {
		m_bEndShowAd = false;
		m_bSkipAd = false;

		// The title screen shows ads without having initialized.
		Initialize();

		string strPlacement = (type == AD_TYPE.VIDEO_AD) ? PLACEMENT_VIDEO : PLACEMENT_INTERSTITIAL;

		float fWait = 0.0f;
		while (Advertisement.IsReady(strPlacement) == false) {
			if (fWait >= READY_TIMEOUT) {
				m_bSkipAd = true;
				m_bEndShowAd = true;
				yield break;
			}
			fWait += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}

		ShowOptions options = new ShowOptions();
		options.resultCallback = OnAdResult;
		Advertisement.Show(strPlacement, options);
	}

	void OnAdResult(ShowResult result) {
		m_bSkipAd = (result != ShowResult.Finished);
		m_bEndShowAd = true;
	}

	public bool IsEndShowAd() {
		return m_bEndShowAd;
	}

	public bool IsSkipAd() {
		return m_bSkipAd;
	}
}
