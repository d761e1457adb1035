using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game over dialog: best, population, town name and badge, rank, and the captured town
/// picture once the shutter animation has pasted it.
/// </summary>
public class CGameOverDialog : MonoBehaviour {
	public Text m_uiTextBest;
	public Text m_uiTextScore;
	public Text m_uiTextTownName;
	public Text m_uiTextRank;
	public Image m_uiImgBadge;
	public Image m_uiImgCapture;

	/// <summary>
	/// The rank is hidden when the score is outside the history. The picture stays hidden until
	/// CapturePasted, so a round without a capture shows none.
	/// </summary>
	public void ShowResult(int nBest, int nScore, int nTownLevel, int nRank, Sprite sprCapture, bool bTutorial) {
		m_uiTextBest.text = string.Format("{0:N0}", nBest);
		m_uiTextScore.text = string.Format("{0:N0}", nScore);

		m_uiTextTownName.text = CLocalizationManager.Instance.GetLocString(string.Format("TEXT_TOWN_NAME_LV{0}", nTownLevel));
		m_uiTextTownName.font = CLocalizationManager.Instance.GetFont();
		m_uiImgBadge.sprite = Resources.Load(string.Format("Badge/badge_{0:D3}", nTownLevel + 1), typeof(Sprite)) as Sprite;

		m_uiTextRank.text = string.Format("{0} {1}", CLocalizationManager.Instance.GetLocString("TEXT_RANK"), nRank);
		m_uiTextRank.font = CLocalizationManager.Instance.GetFont();
		m_uiTextRank.gameObject.SetActive(nRank <= CHistoryManager.MAX_HISTORY_COUNT);

		m_uiImgCapture.gameObject.SetActive(false);
	}

	public void CapturePasted(Sprite sprCapture) {
		m_uiImgCapture.sprite = sprCapture;
		m_uiImgCapture.gameObject.SetActive(true);
	}
}
