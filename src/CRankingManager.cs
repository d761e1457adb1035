/*
 * Builds the ranking list when the scene starts. It loads the ScorePanel prefab, clones one row
 * for each entry of the history list in the order the list gives, and stacks the rows downward
 * under m_objListParent. Escape or the back button plays a click and loads the Main scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ranking screen: one ScorePanel row per saved town, best first, and back to the title.
/// </summary>
public class CRankingManager : MonoBehaviour {
	public GameObject m_objListParent;

	/// <summary>
	/// Row i sits at y = -520 * i, so the third row (i = 2) is placed at -1040.
	/// </summary>
	private float m_fRowHeight = 520f;

	void Start() {
		GameObject objScorePanelPrefab = Resources.Load("ScorePanel") as GameObject;
		List<CHistoryManager.History> listHistory = CHistoryManager.Instance.GetHistoryList();

		for(int i = 0 ; i < listHistory.Count ; i++) {
			CHistoryManager.History history = listHistory[i];
			GameObject objRow = Instantiate(objScorePanelPrefab) as GameObject;
			objRow.transform.SetParent(m_objListParent.transform);
			objRow.transform.localPosition = new Vector3(0f, -m_fRowHeight * i, 0f);
			// Reset after SetParent so the row keeps its prefab size under the parent.
			objRow.transform.localScale = new Vector3(1f, 1f, 1f);
			objRow.SetActive(true);
			// The rank shown is i + 1, so the first row reads 1.
			objRow.GetComponent<CScorePanel>().SetScoreInfo(i + 1, history.nScore, history.nTownLevel, history.strFilename);
		}
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			OnClicked_Back();
		}
	}

	public void OnClicked_Back() {
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		Application.LoadLevel("Main");
	}
}
