/*
 * Covers the renderer bounds of a target object with copies of one sprite loaded from Resources.
 * The copies form a plain grid, a zigzag grid with half-offset rows, or a small randomly scattered
 * set. Start loads the sprite named by strSprite and passes it to Initialize. Initialize measures
 * the sprite through a hidden helper renderer, creates one child SpriteRenderer per tile, and then
 * places the tiles starting from the top-left corner of the target's bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTileSprite : MonoBehaviour {
	public GameObject m_objTarget;
	/// <summary>
	/// If both flags are set, the tile counts come from the spread rule and the positions from the
	/// zigzag rule.
	/// </summary>
	public bool m_bZigZag = false;
	public bool m_bSpread = false;
	public int m_nSortingOrder = 21;
	/// <summary>
	/// Added to x and subtracted from y for every grid tile, so it shifts the whole grid right and
	/// down rather than spacing the tiles apart.
	/// </summary>
	public int m_nGap = 0;

	private SpriteRenderer m_sprImage;
	private Vector2 m_vecSprite;
	private Vector2 m_vecTarget;
	private List<GameObject> m_listTile;

	public string strSprite;

	// Use this for initialization
	void Start () {
		Sprite sprite = Resources.Load (strSprite, typeof(Sprite)) as Sprite;
		Initialize (sprite);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void Initialize(Sprite sprite){
		if (m_listTile == null) {
			m_listTile = new List<GameObject> ();
		}

		// get target image's size
		GameObject objNewImage = new GameObject ();
		// Used only to measure the sprite; it is deactivated below and never placed as a tile.
		m_sprImage = objNewImage.AddComponent<SpriteRenderer> ();
		m_sprImage.transform.SetParent (transform.parent);
		m_sprImage.sprite = sprite;
		m_vecSprite = m_sprImage.renderer.bounds.size;

		m_vecTarget = m_objTarget.transform.renderer.bounds.size;

		// make tiles seamless
		int nSpriteCount = (int)(m_vecTarget.x / m_vecSprite.x) + 1;
		int nSpriteCount2 = (int)(m_vecTarget.y / m_vecSprite.y) + 1;
		if (m_bZigZag) {
			// Zigzag rows step by half a sprite height, so twice as many rows are needed: a target
			// 6 high with a sprite 2 high gives 6 rows.
			nSpriteCount2 = (int)(m_vecTarget.y / m_vecSprite.y) * 2;
		}
		if (m_bSpread) {
			// The integer Range excludes its maximum, so each count is 3 or 4.
			nSpriteCount = Random.Range(3, 5);
			nSpriteCount2 = Random.Range(3, 5);
		}
		m_sprImage.sortingOrder = 23;
		m_sprImage.gameObject.SetActive (false);
		//tile
		for (int i = 0; i < nSpriteCount * nSpriteCount2; ++i) {
			GameObject obj = new GameObject ();
			SpriteRenderer spr = obj.AddComponent<SpriteRenderer> ();
			obj.transform.SetParent (transform);
			spr.sprite = sprite;
			spr.sortingOrder = m_nSortingOrder;
			m_listTile.Add (obj);
		}
		//top-left align
		Vector2 vecOffset = new Vector2 (-m_vecTarget.x / 2 + m_vecSprite.x / 2, m_vecTarget.y / 2 - m_vecSprite.y / 2);
		m_sprImage.transform.localPosition = vecOffset;

		//position setting
		for (int i = 0; i < nSpriteCount2; ++i) {
			for (int j = 0; j < nSpriteCount; ++j) {

				if (m_bZigZag) {
					//zigzag
					if (i % 2 == 0) {
						m_listTile [i * nSpriteCount + j].transform.localPosition = new Vector2 (vecOffset.x + (m_vecSprite.x) * j + m_nGap, vecOffset.y - (m_vecSprite.y) * i * 0.5f - m_nGap);
					} else {
						// Odd rows are shifted right by half a sprite width to form the zigzag.
						m_listTile [i * nSpriteCount + j].transform.localPosition = new Vector2 (vecOffset.x + (m_vecSprite.x) * j + m_nGap + m_vecSprite.x / 2, vecOffset.y - (m_vecSprite.y) * i * 0.5f - m_nGap);
					}

				} else if (m_bSpread) {
					// Splits the target into equal cells and moves each tile randomly by up to one
					// sprite size in each direction.
					float xWidth = m_vecTarget.x / nSpriteCount;
					float yHeight = m_vecTarget.y / nSpriteCount2;
					m_listTile [i * nSpriteCount + j].transform.localPosition = new Vector2 (vecOffset.x + (xWidth * j) + Random.Range(-m_vecSprite.x, m_vecSprite.x), vecOffset.y - (yHeight * i + Random.Range(-m_vecSprite.y, m_vecSprite.y)));
				}else
				{
					m_listTile[i * nSpriteCount + j].transform.localPosition = new Vector2 (vecOffset.x + (m_vecSprite.x) * j + m_nGap, vecOffset.y - (m_vecSprite.y) * i - m_nGap);
				}
			}
		}

	}
}
