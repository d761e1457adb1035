using UnityEngine;

/// <summary>
/// Level-jump items, held in PlayerPrefs as "LevelJumpItemCount" and "LevelJumpItemUnlimited" (1
/// for unlimited).
/// </summary>
public class CItemManager : CSingleton<CItemManager> {

	public bool IsUnlimitedItem() {
		return PlayerPrefs.GetInt("LevelJumpItemUnlimited") == 1;
	}

	public int GetItemCount() {
		return PlayerPrefs.GetInt("LevelJumpItemCount");
	}

	public bool IsHaveItem() {
		return IsUnlimitedItem() || GetItemCount() > 0;
	}

	public void UseItem() {
		if(IsUnlimitedItem() == false) {
			PlayerPrefs.SetInt("LevelJumpItemCount", GetItemCount() - 1);
		}
	}
}
