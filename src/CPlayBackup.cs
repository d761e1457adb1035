/*
 * Saves an unfinished round to PlayerPrefs and reads it back. SaveBackup and SaveGroupBackup write
 * the board and each queued group, LoadBackup and LoadGroupBackup read them, and ClearBackup
 * deletes them. ToText and FromText are the shared codec: each BlockInfo becomes one
 * comma-separated cell, and cells are joined by ';'. A missing or empty string decodes to an empty
 * list, which each Load method reports as false, so a board without cells counts as no saved
 * round.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The running round in PlayerPrefs: the board under "Backup" with "BackupTownLevel",
/// "BackupShuffleCount" and "BackupWatchAd", and the queued groups under "BackupGroup1"/"BackupGroup2"
/// with their "BackupGroup1Type"/"BackupGroup2Type". Cells are "X,Y,enable,level,property,coin"
/// joined by ';'.
/// </summary>
public class CPlayBackup : CSingleton<CPlayBackup> {

	/// <summary>
	/// Leaves the group keys untouched, so queued groups must be saved through SaveGroupBackup. An
	/// empty list is stored as an empty string and later loads as false.
	/// </summary>
	public void SaveBackup(int nTownLevel, int nShuffleCount, bool bWatchAd, List<BlockInfo> listBlockInfo) {
		PlayerPrefs.SetInt("BackupTownLevel", nTownLevel);
		PlayerPrefs.SetInt("BackupShuffleCount", nShuffleCount);
		PlayerPrefs.SetInt("BackupWatchAd", bWatchAd ? 1 : 0);
		PlayerPrefs.SetString("Backup", ToText(listBlockInfo));
	}

	/// <summary>
	/// False when no round is saved. With bClear the backup is cleared once read.
	/// </summary>
	public bool LoadBackup(bool bClear, out List<BlockInfo> listBlockInfo, out int nTownLevel, out int nShuffleCount, out bool bWatchAd) {
		listBlockInfo = FromText(PlayerPrefs.GetString("Backup"));
		nTownLevel = PlayerPrefs.GetInt("BackupTownLevel");
		nShuffleCount = PlayerPrefs.GetInt("BackupShuffleCount");
		bWatchAd = PlayerPrefs.GetInt("BackupWatchAd") == 1;

		// Clearing runs only after every read, so the out values still hold the saved round.
		// Absent keys read as 0 and false through GetInt's default.
		if(bClear) {
			ClearBackup();
		}
		return listBlockInfo.Count > 0;
	}

	public void SaveGroupBackup(int nGroup, CBlockGroup.BlockType type, List<BlockInfo> listBlockInfo) {
		// With nGroup 2 this writes "BackupGroup2Type" and "BackupGroup2". ClearBackup removes
		// only groups 1 and 2.
		PlayerPrefs.SetInt(string.Format("BackupGroup{0}Type", nGroup), (int)type);
		PlayerPrefs.SetString(string.Format("BackupGroup{0}", nGroup), ToText(listBlockInfo));
	}

	public bool LoadGroupBackup(int nGroup, out CBlockGroup.BlockType type, out List<BlockInfo> listBlockInfo) {
		type = (CBlockGroup.BlockType)PlayerPrefs.GetInt(string.Format("BackupGroup{0}Type", nGroup));
		listBlockInfo = FromText(PlayerPrefs.GetString(string.Format("BackupGroup{0}", nGroup)));
		return listBlockInfo.Count > 0;
	}

	public void ClearBackup() {
		PlayerPrefs.DeleteKey("Backup");
		PlayerPrefs.DeleteKey("BackupTownLevel");
		PlayerPrefs.DeleteKey("BackupShuffleCount");
		PlayerPrefs.DeleteKey("BackupWatchAd");
		for(int nGroup = 1 ; nGroup <= 2 ; nGroup++) {
			PlayerPrefs.DeleteKey(string.Format("BackupGroup{0}", nGroup));
			PlayerPrefs.DeleteKey(string.Format("BackupGroup{0}Type", nGroup));
		}
	}

	string ToText(List<BlockInfo> listBlockInfo) {
		List<string> listText = new List<string>();
		foreach(BlockInfo info in listBlockInfo) {
			// For example, an enabled level 2 block of property 1 at (3,5) without a coin becomes
			// "3,5,1,2,1,0".
			listText.Add(string.Format("{0},{1},{2},{3},{4},{5}", info.axis.X, info.axis.Y, info.bEnable ? 1 : 0, info.nLevel, (int)info.nProperty, info.bCoinBlock ? 1 : 0));
		}
		return string.Join(";", listText);
	}

	List<BlockInfo> FromText(string strText) {
		List<BlockInfo> listBlockInfo = new List<BlockInfo>();
		if(string.IsNullOrEmpty(strText)) {
			return listBlockInfo;
		}
		foreach(string strCell in strText.Split(';')) {
			// Each cell needs six fields. A shorter cell throws IndexOutOfRangeException, and a
			// field that is not a number throws FormatException from int.Parse. Only "1" reads as
			// true.
			string[] arrField = strCell.Split(',');
			listBlockInfo.Add(new BlockInfo(new AXIS(int.Parse(arrField[0]), int.Parse(arrField[1])), arrField[2] == "1", int.Parse(arrField[3]), (CBlock.Property)int.Parse(arrField[4]), arrField[5] == "1"));
		}
		return listBlockInfo;
	}
}
