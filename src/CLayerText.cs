/*
 * Keeps two Text components in step, m_Text and the Text on this object: they share text and font,
 * and both switch to gray when disabled and back to their saved colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLayerText : MonoBehaviour {
	public Text	m_Text;

	private Color	m_colorOriginal;
	private Color	m_colorOriginalSubText;
	private bool	m_bDisableColor = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetText( string strText, Font font = null ) {
		// The early return also skips the font, so a font passed along with unchanged text is not
		// applied.
		if ( m_Text.text == strText ) {
			// 텍스트가 다를때만 폰트를 설정하자.
			// 폰트는 초기화 비용이 많이 드는듯 하다.
			return;
		}

		if ( font != null ) {
			SetFont( font );
		}

		GetComponent<Text>().text = strText;
		m_Text.text = strText;
	}

	public void SetFont( Font font ) {
		GetComponent<Text>().font = font;
		m_Text.font = font;
	}

	public void SetDisableColor(bool bDisable) {
		// The guard means colors are saved only on the switch into the disabled state. Repeated
		// calls never overwrite the saved colors with gray.
		if ( bDisable == m_bDisableColor ) {
			return;
		}
		
		if ( bDisable ) {
			m_colorOriginal = m_Text.color;
			m_colorOriginalSubText = GetComponent<Text>().color;
			m_Text.color = Color.gray;
			GetComponent<Text>().color = Color.gray;
		} else {
			m_Text.color = m_colorOriginal;
			GetComponent<Text>().color = m_colorOriginalSubText;
		}
		m_bDisableColor = bDisable;
	}
}
