/*
 * Shows a localized shuffle tutorial image and closes through the game manager passed to
 * Initialize, which must be set before the close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CShuffleTutorialDialog : MonoBehaviour {

	CGameManager m_clsGameManager;

	public Button m_uiButtonClose;
	public Image m_uiImgTutorialImage;

	// Use this for initialization
	void Start () {
		// The localized string is a Resources path, so each language loads its own image.
		m_uiImgTutorialImage.sprite = (Sprite)Resources.Load(CLocalizationManager.Instance.GetLocString("FILENAME_SHUFFLE_TUTO"), typeof(Sprite));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Initialize(CGameManager clsGameManager)
	{
		m_clsGameManager = clsGameManager;
	}

	public void ClickedCloseButton()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/button_down");
		m_clsGameManager.CloseShuffleTutorial();
	}
}
