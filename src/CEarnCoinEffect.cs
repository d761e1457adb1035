/*
 * Pops a coin-count label over a parent object. SetSprite plays the coin sound and puts the large
 * coin sprite at the head of the number label. It then attaches itself at the parent's origin and
 * rises 1.1 units in 0.5 s. After 1.5 s it fades out over 0.5 s and destroys itself at 2 s.
 */
using UnityEngine;

public class CEarnCoinEffect : MonoBehaviour {
	public GameObject	m_objNumberLabel;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetSprite( GameObject objParent, int nCoin ) {
		CMusicManager.Instance.PlayerEffect( "Sounds/AddCoin" );

		Sprite	sprite = Resources.Load( "UI/img_coin_large", typeof(Sprite) ) as Sprite;

		m_objNumberLabel.GetComponent<CNumberLabel>().SetHeadSprite( sprite, 0.3f );
		m_objNumberLabel.GetComponent<CNumberLabel>().SetNumber( nCoin );
		// Order 100 draws the label over anything sorted lower.
		m_objNumberLabel.GetComponent<CNumberLabel>().m_nSortingOrder = 100;

		gameObject.transform.SetParent( objParent.transform );
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

		Vector3	vecMoveTo = new Vector3( 0.0f, 1.1f, 0.0f );

		// Clears leftover tweens so a reused object does not run old moves alongside the new ones.
		iTween.Stop( gameObject );		//iTween을 중지 합니다.
		iTween.MoveTo(this.gameObject, iTween.Hash("time",0.5f,
				                                   "position", vecMoveTo, 
				                                   "islocal", true,
				                                   "easeType", iTween.Defaults.easeType));
		iTween.FadeTo(this.gameObject, iTween.Hash("delay",1.5f,       
                								   "time",0.5f,       
                								   "alpha", 0f, 
                								   "easeType", iTween.Defaults.easeType));

		// 2.0 s is the 1.5 s delay plus the 0.5 s fade, so the object goes right as it turns fully
		// transparent.
		Destroy( gameObject, 2.0f );
	}
}
