/*
 * Writes the current and best scores into CLayerText children, skipping any that are not assigned.
 */
using UnityEngine;

public class CScoreBoard : MonoBehaviour {
	public GameObject	m_objScore;
	public GameObject	m_objBestScore;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateScore( int nBestScore, int nScore ) {
		if ( m_objScore != null ) {
			// N0 adds group separators and no decimals: 12345 shows as 12,345 where the culture
			// groups digits with commas.
			m_objScore.GetComponent<CLayerText>().SetText( string.Format("{0:N0}", nScore) );
		}
		if ( m_objBestScore != null ) {
			m_objBestScore.GetComponent<CLayerText>().SetText( string.Format("{0:N0}", nBestScore) );
		}
	}
}
