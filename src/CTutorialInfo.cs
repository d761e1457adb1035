/*
 * Shows the tutorial panel in one of two layouts. Counts 2 to 4 use the hint layout: two sprites
 * of the previous block, one of the counted block and the hint text. Any other count shows a
 * single block image with the tutorial text. In both cases the tutorial text and font come from
 * CLocalizationManager, and the single block image is placed per language.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTutorialInfo : MonoBehaviour {
	public GameObject	m_objImageBackground;
	public Image		m_uiImageBlock;
	public Text			m_uiTextTutorial;
	public Image		m_uiImageHintBlock1;
	public Image		m_uiImageHintBlock2;
	public Image		m_uiImageHintBlock3;
	public Text			m_uiTextHint;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowTutorialInfo( int nBlockCount ) {
		m_objImageBackground.SetActive( true );
		switch( nBlockCount ) {
			case 2 : case 3 : case 4 :
				SetActiveHintObject( true );
				// "{0,2:D2}" pads to two digits, so count 3 loads Block_02, Block_02 and Block_03.
				m_uiImageHintBlock1.sprite = Resources.Load(string.Format("Blocks/Block_{0,2:D2}", nBlockCount-1), typeof(Sprite)) as Sprite;
				m_uiImageHintBlock2.sprite = Resources.Load(string.Format("Blocks/Block_{0,2:D2}", nBlockCount-1), typeof(Sprite)) as Sprite;
				m_uiImageHintBlock3.sprite = Resources.Load(string.Format("Blocks/Block_{0,2:D2}", nBlockCount), typeof(Sprite)) as Sprite;
				break;
			default :
				SetActiveHintObject( false );
				// Count 6, for example, loads "Blocks/Block_06".
				m_uiImageBlock.sprite = Resources.Load(string.Format("Blocks/Block_{0,2:D2}", nBlockCount), typeof(Sprite)) as Sprite;
				break;
		}
		// Text and font are set even in the hint layout, where this text object is hidden.
		m_uiTextTutorial.text = CLocalizationManager.Instance.GetLocString( "TEXT_TUTORIAL_TEXT" );
        m_uiTextTutorial.font = CLocalizationManager.Instance.GetFont();

        // Only the x position differs by language. Languages other than Korean and Japanese take
        // the English value of 41.
        if (CLocalizationManager.Instance.GetCurrentLanguage() == CLocalizationManager.Language.korean)
        {
            this.m_uiImageBlock.transform.localPosition = new Vector3(-360, 381, 0);
        }
        else if (CLocalizationManager.Instance.GetCurrentLanguage() == CLocalizationManager.Language.japanese)
        {
            this.m_uiImageBlock.transform.localPosition = new Vector3(-175, 381, 0);
        }
        else
        {
            this.m_uiImageBlock.transform.localPosition = new Vector3(41, 381, 0);
        }
	}

	/// <summary>
	/// Shows the hint pieces and hides the single block and tutorial text, or the reverse; the
	/// background is left as it is.
	/// </summary>
	void SetActiveHintObject( bool bActive ) {
		m_uiImageHintBlock1.gameObject.SetActive( bActive );
		m_uiImageHintBlock2.gameObject.SetActive( bActive );
		m_uiImageHintBlock3.gameObject.SetActive( bActive );
		m_uiTextHint.gameObject.SetActive( bActive );

		m_uiImageBlock.gameObject.SetActive( !bActive );
		m_uiTextTutorial.gameObject.SetActive( !bActive );
	}
}
