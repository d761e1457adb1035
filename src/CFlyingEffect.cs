/*
 * Shows a sprite that pops out of a parent object. It starts at 0.2 scale at the parent's origin
 * and grows to 1.2 over 0.3 s. It squashes to 0.9 by 0.4 s and settles at 1.0 by 0.5 s while
 * rising 1.1 units. It fades from 0.8 s to 1.3 s and is destroyed at 1.5 s.
 */
using UnityEngine;

public class CFlyingEffect : MonoBehaviour {
	public SpriteRenderer	m_sprRenderer;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetSprite( GameObject objParent, Sprite sprite ) {
		m_sprRenderer.sprite = sprite;
		gameObject.transform.SetParent( objParent.transform );
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = new Vector3( 0.2f, 0.2f, 0.2f );

		Vector3	vecMoveTo = new Vector3( 0.0f, 1.1f, 0.0f );

		iTween.Stop( gameObject );		//iTween을 중지 합니다.
		iTween.ScaleTo(this.gameObject, iTween.Hash("time",0.3f, "scale", new Vector3(1.2f,1.2f,1.2f)));
		// The delays chain the scale tweens: this one starts as the first ends (0.3 s), and the
		// next starts at 0.4 s as this one ends.
		iTween.ScaleTo(this.gameObject, iTween.Hash("delay",0.3f, "time",0.1f, "scale", new Vector3(0.9f,0.9f,1.0f)));
		iTween.ScaleTo(this.gameObject, iTween.Hash("delay",0.4f, "time",0.1f, "scale", new Vector3(1.0f,1.0f,1.0f)));

		iTween.MoveTo(this.gameObject, iTween.Hash("time",0.5f,
				                                   "position", vecMoveTo, 
				                                   "islocal", true,
				                                   "easeType", iTween.Defaults.easeType));
		iTween.FadeTo(this.gameObject, iTween.Hash("delay",0.8f,       
                							       "time",0.5f,       
                							       "alpha", 0f, 
                							       "easeType", iTween.Defaults.easeType));

		// Removal comes 0.2 s after the fade finishes at 1.3 s.
		Destroy( gameObject, 1.5f );
	}
}
