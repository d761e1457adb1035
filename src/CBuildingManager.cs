using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The town view: one building sprite per cell, a child "Building_X_Y" at local (X, Y).
/// </summary>
public class CBuildingManager : MonoBehaviour {
	private Dictionary<AXIS, GameObject> m_dicBuilding = new Dictionary<AXIS, GameObject>();

	/// <summary>
	/// Puts the building of nLevel on the cell, replacing the one there. Sprites are numbered from
	/// one above the level: level 0 loads "building_01", from the skin's folder when it has one,
	/// else from "Building/". A skin id of -1 means the game's skin.
	/// </summary>
	public void ConstructBuilding(int nPrevLevel, int nLevel, AXIS axis, int nSkinId) {
		DestructBuilding(axis);

		string strPath = CSkinManager.Instance.GetSkinImagePath("Building/", string.Format("building_{0:D2}", nLevel + 1), nSkinId);

		GameObject objBuilding = new GameObject(string.Format("Building_{0}_{1}", axis.X, axis.Y));
		objBuilding.transform.SetParent(transform);
		objBuilding.transform.localPosition = new Vector3(axis.X * 1.0f, axis.Y * 1.0f, 0f);
		objBuilding.transform.localScale = new Vector3(1f, 1f, 1f);

		SpriteRenderer clsSpriteRenderer = objBuilding.AddComponent<SpriteRenderer>();
		clsSpriteRenderer.sprite = Resources.Load(strPath, typeof(Sprite)) as Sprite;
		// Higher rows stand further back.
		clsSpriteRenderer.sortingOrder = 10 - axis.Y;

		m_dicBuilding[axis] = objBuilding;
	}

	public void DestructBuilding(AXIS axis) {
		GameObject objBuilding;
		if(m_dicBuilding.TryGetValue(axis, out objBuilding)) {
			Destroy(objBuilding);
			m_dicBuilding.Remove(axis);
		}
	}

	public void DestructBuildingAll() {
		foreach(GameObject objBuilding in m_dicBuilding.Values) {
			Destroy(objBuilding);
		}
		m_dicBuilding.Clear();
	}
}
