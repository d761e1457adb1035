/*
 * Fills one ranking entry: a localized population label with its font, the rank, the score board
 * and a badge picked by town level. It also loads a screenshot from the persistent data folder and
 * crops it to the panel's aspect, keeping the full height and centring the crop horizontally.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;

public class CScorePanel : MonoBehaviour {
	public Image		m_uiScoreImage;
	public Text			m_uiRankText;
	public GameObject	m_objScoreBoard;
	public Image		m_objTownIconImage;
	public GameObject	m_objTextPopulation;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetScoreInfo( int nRank, int nScore, int nTownLevel, string strFilename ) {
        m_objTextPopulation.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_POPULATION"), CLocalizationManager.Instance.GetFont() );
		m_uiRankText.text = nRank.ToString();
		// The same score fills both the best and current fields.
		m_objScoreBoard.GetComponent<CScoreBoard>().UpdateScore( nScore, nScore );
		// The badge index is one-based with three digits: level 0 loads "Badge/badge_001".
		m_objTownIconImage.sprite = Resources.Load(string.Format("Badge/badge_{0:D3}", (nTownLevel + 1)), typeof(Sprite)) as Sprite;

		// The panel is 1080x472 at a 1920-pixel reference height. A 960-pixel screen gives scale
		// 0.5 and a 540x236 panel. LoadImage then resizes the texture to the file's own size.
		float	fScreenScale = Screen.height / 1920.0f;
		int		nHeight = (int)(472.0f * fScreenScale);
		int		nWidth = (int)(1080.0f * fScreenScale);
		Texture2D	tex = new Texture2D( nWidth, nHeight, TextureFormat.ARGB32, false );

		// Only the last path segment is kept, so the file is always read from the persistent data
		// folder.
		if ( strFilename.Contains( "/" ) ) {
			string[] strRef = strFilename.Split( '/' );
			strFilename = strRef[ strRef.Length - 1 ];
		}
		byte[]	arrData = File.ReadAllBytes( Application.persistentDataPath + "/" + strFilename );
		tex.LoadImage( arrData );

		// The crop width is computed in integer arithmetic. With a 540x236 panel and a 2000x400
		// image, 540*400/236 = 915, and the crop starts at x = 542.5. A result wider than the
		// image is clamped to the image width.
		float	fBitmapWidth = nWidth * tex.height / nHeight;
		if ( fBitmapWidth > tex.width ) {
			fBitmapWidth = tex.width;
		}
		Sprite	sprite = Sprite.Create( tex, new Rect( (tex.width - fBitmapWidth)/2, 0, (int)fBitmapWidth, tex.height ), new Vector2( 0.5f, 0.5f ) );
		m_uiScoreImage.sprite = sprite;
	}
}
