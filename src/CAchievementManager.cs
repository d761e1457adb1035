using UnityEngine;

/// <summary>
/// Reports the best score and achievement progress to the game service. Each achievement is
/// reached at a target value (plays, town level, block level counted from 1, merges in one
/// combo); a combo one also needs the combo to start at or above its block level, counted from 0
/// as CBlock does.
/// </summary>
public class CAchievementManager : CSingleton<CAchievementManager> {
	public enum AchievementType {
		PlayCount,
		TownLevel,
		BlockLevel,
		Combo,
	}

	struct AchievementInfo {
		public AchievementType type;
		public string strId;
		public int nLevel;
		public int nTarget;

		public AchievementInfo(AchievementType type, string strId, int nLevel, int nTarget) {
			this.type = type;
			this.strId = strId;
			this.nLevel = nLevel;
			this.nTarget = nTarget;
		}
	}

	const string LEADERBOARD_ID = "leaderboard_best_town";

	static readonly AchievementInfo[] m_achievements = new AchievementInfo[] {
		new AchievementInfo(AchievementType.PlayCount, "achievement_play_1", 0, 1),
		new AchievementInfo(AchievementType.PlayCount, "achievement_play_10", 0, 10),
		new AchievementInfo(AchievementType.PlayCount, "achievement_play_100", 0, 100),
		new AchievementInfo(AchievementType.TownLevel, "achievement_town_level_3", 0, 3),
		new AchievementInfo(AchievementType.TownLevel, "achievement_town_level_6", 0, 6),
		new AchievementInfo(AchievementType.TownLevel, "achievement_town_level_10", 0, 10),
		new AchievementInfo(AchievementType.BlockLevel, "achievement_block_level_5", 0, 5),
		new AchievementInfo(AchievementType.BlockLevel, "achievement_block_level_10", 0, 10),
		new AchievementInfo(AchievementType.BlockLevel, "achievement_block_level_15", 0, 15),
		new AchievementInfo(AchievementType.Combo, "achievement_combo_3", 0, 3),
		new AchievementInfo(AchievementType.Combo, "achievement_combo_5", 0, 5),
		new AchievementInfo(AchievementType.Combo, "achievement_combo_3_level_8", 8, 3),
	};

	public void ReportScore(int nScore) {
		Social.ReportScore(nScore, LEADERBOARD_ID, null);
	}

	public void ReportAchievementProgress(AchievementType type, int nValue) {
		ReportAchievementProgress(type, 0, nValue);
	}

	public void ReportAchievementProgress(AchievementType type, int nLevel, int nCount) {
		foreach (AchievementInfo info in m_achievements) {
			if (info.type != type || nLevel < info.nLevel || nCount <= 0) {
				continue;
			}
			double dProgress = System.Math.Min(100.0, nCount * 100.0 / info.nTarget);
			Social.ReportProgress(info.strId, dProgress, null);
		}
	}
}
