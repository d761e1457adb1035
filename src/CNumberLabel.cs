/*
 * Renders an integer as a row of digit sprites, each loaded as "Number/num_" plus the digit
 * character, with an optional head sprite placed before them. SetNumber and SetHeadSprite change
 * the content and then call Arrange, which sums the sprite widths and centres the row. Digit
 * renderers are created on demand and kept; spare ones are hidden for reuse. The sorting order is
 * reapplied every frame, so a changed m_nSortingOrder takes effect without setting a new number.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a number as digit sprites, centred on this object, with an optional icon before them.
/// The digits and the icon are child SpriteRenderers drawn at m_nSortingOrder.
/// </summary>
public class CNumberLabel : MonoBehaviour {
	public int m_nSortingOrder;

	private List<SpriteRenderer> m_listDigit = new List<SpriteRenderer>();
	/// <summary>
	/// Digits in use. List entries past this index are hidden, and Arrange skips them.
	/// </summary>
	private int m_nDigitCount = 0;
	private SpriteRenderer m_srHead;
	private float m_fHeadGap = 0.0f;

	void Update () {
		ApplySortingOrder();
	}

	public void SetNumber(int nNumber) {
		// The sign is dropped, so -42 shows as 42.
		string strNumber = Mathf.Abs(nNumber).ToString();
		m_nDigitCount = strNumber.Length;

		for (int nCnt = 0; nCnt < m_nDigitCount; nCnt++) {
			// The list only grows: after showing 1234 and then 7, it keeps four renderers with the
			// last three hidden.
			if (nCnt >= m_listDigit.Count) {
				GameObject objDigit = new GameObject("Digit");
				objDigit.transform.SetParent(transform);
				objDigit.transform.localScale = Vector3.one;
				m_listDigit.Add(objDigit.AddComponent<SpriteRenderer>());
			}
			m_listDigit[nCnt].gameObject.SetActive(true);
			m_listDigit[nCnt].sprite = Resources.Load("Number/num_" + strNumber[nCnt], typeof(Sprite)) as Sprite;
		}
		for (int nCnt = m_nDigitCount; nCnt < m_listDigit.Count; nCnt++) {
			m_listDigit[nCnt].gameObject.SetActive(false);
		}

		Arrange();
	}

	public void SetHeadSprite(Sprite sprite, float fGap) {
		if (m_srHead == null) {
			GameObject objHead = new GameObject("Head");
			objHead.transform.SetParent(transform);
			objHead.transform.localScale = Vector3.one;
			m_srHead = objHead.AddComponent<SpriteRenderer>();
		}
		m_srHead.sprite = sprite;
		m_fHeadGap = fGap;

		Arrange();
	}

	/// <summary>
	/// Lays the icon and digits side by side in local units, the whole row centred on x = 0.
	/// </summary>
	void Arrange() {
		float fWidth = 0.0f;
		if (m_srHead != null) {
			fWidth += GetWidth(m_srHead) + m_fHeadGap;
		}
		for (int nCnt = 0; nCnt < m_nDigitCount; nCnt++) {
			fWidth += GetWidth(m_listDigit[nCnt]);
		}

		// For example, a head of width 1 with gap 0.2 and the number 12 with digits 0.5 wide gives
		// a total width of 2.2. x starts at -1.1, the head is centred at -0.6, and the digits at
		// 0.35 and 0.85.
		float fX = -fWidth * 0.5f;
		if (m_srHead != null) {
			m_srHead.transform.localPosition = new Vector3(fX + GetWidth(m_srHead) * 0.5f, 0.0f, 0.0f);
			fX += GetWidth(m_srHead) + m_fHeadGap;
		}
		for (int nCnt = 0; nCnt < m_nDigitCount; nCnt++) {
			float fDigitWidth = GetWidth(m_listDigit[nCnt]);
			m_listDigit[nCnt].transform.localPosition = new Vector3(fX + fDigitWidth * 0.5f, 0.0f, 0.0f);
			fX += fDigitWidth;
		}

		ApplySortingOrder();
	}

	float GetWidth(SpriteRenderer sr) {
		// A renderer whose sprite failed to load adds no width.
		if (sr.sprite == null) {
			return 0.0f;
		}
		return sr.sprite.bounds.size.x;
	}

	void ApplySortingOrder() {
		if (m_srHead != null) {
			m_srHead.sortingOrder = m_nSortingOrder;
		}
		foreach (SpriteRenderer sr in m_listDigit) {
			sr.sortingOrder = m_nSortingOrder;
		}
	}
}
