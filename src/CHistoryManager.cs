using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ten best finished towns, best first, kept in PlayerPrefs as "HistoryCount" and one
/// "History_N" string per entry ("score|townLevel|skinId|filename").
/// </summary>
public class CHistoryManager : CSingleton<CHistoryManager> {
	public const int MAX_HISTORY_COUNT = 10;

	public class History {
		public int nScore;
		public int nTownLevel;
		public string strFilename;
		public int nSkinId;

		public History(int nScore, int nTownLevel, string strFilename, int nSkinId) {
			this.nScore = nScore;
			this.nTownLevel = nTownLevel;
			this.strFilename = strFilename;
			this.nSkinId = nSkinId;
		}

		/// <summary>
		/// The picture taken without the floating objects.
		/// </summary>
		public string GetMainFilename() {
			return "Main_" + strFilename;
		}
	}

	public List<History> GetHistoryList() {
		List<History> listHistory = new List<History>();
		int nCount = PlayerPrefs.GetInt("HistoryCount");
		for(int i = 0 ; i < nCount ; i++) {
			string[] arrField = PlayerPrefs.GetString(string.Format("History_{0}", i)).Split(new char[] { '|' }, 4);
			listHistory.Add(new History(int.Parse(arrField[0]), int.Parse(arrField[1]), arrField[3], int.Parse(arrField[2])));
		}
		return listHistory;
	}

	public int GetBestScore() {
		List<History> listHistory = GetHistoryList();
		if(listHistory.Count == 0) {
			return 0;
		}
		return listHistory[0].nScore;
	}

	/// <summary>
	/// 1-based place the score takes: ahead of equal scores, so right after SetHistory it is the
	/// new entry's own place. A score outside the ten gets MAX_HISTORY_COUNT + 1 or more.
	/// </summary>
	public int GetRank(int nScore) {
		int nRank = 1;
		foreach(History history in GetHistoryList()) {
			if(history.nScore > nScore) {
				nRank++;
			}
		}
		return nRank;
	}

	public bool IsTopScore(int nScore) {
		return GetRank(nScore) <= MAX_HISTORY_COUNT;
	}

	/// <summary>
	/// The nearest entry with a higher score; rank -1 and score 0 when none is higher.
	/// </summary>
	public void GetUpperRankInfo(int nScore, out int nRank, out int nUpperScore) {
		nRank = -1;
		nUpperScore = 0;
		List<History> listHistory = GetHistoryList();
		for(int i = 0 ; i < listHistory.Count ; i++) {
			if(listHistory[i].nScore <= nScore) {
				break;
			}
			nRank = i + 1;
			nUpperScore = listHistory[i].nScore;
		}
	}

	public void SetHistory(int nScore, int nTownLevel, string strFilename, int nSkinId) {
		List<History> listHistory = GetHistoryList();
		listHistory.Insert(GetRank(nScore) - 1, new History(nScore, nTownLevel, strFilename, nSkinId));
		if(listHistory.Count > MAX_HISTORY_COUNT) {
			listHistory.RemoveRange(MAX_HISTORY_COUNT, listHistory.Count - MAX_HISTORY_COUNT);
		}

		for(int i = 0 ; i < listHistory.Count ; i++) {
			History history = listHistory[i];
			PlayerPrefs.SetString(string.Format("History_{0}", i), string.Format("{0}|{1}|{2}|{3}", history.nScore, history.nTownLevel, history.nSkinId, history.strFilename));
		}
		PlayerPrefs.SetInt("HistoryCount", listHistory.Count);
	}
}
