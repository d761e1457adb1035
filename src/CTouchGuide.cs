/*
 * Shows an animated hand image that points at a UI position as a touch hint, and reports taps on
 * it. ShowTouchGuide builds the hand under a given parent, hooks a pointer-click trigger to the
 * callback stored by SetTouchCallback, and starts LeanTween slide and pulse tweens. HideTouchGuide
 * destroys the hand that m_objFinger currently holds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CTouchGuide : MonoBehaviour {
	private GameObject m_objFinger;
	/// <summary>
	/// Read when the click happens, so it can be set after ShowTouchGuide.
	/// </summary>
	private System.Action m_touchCallback;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/* public functions */
	public void SetTouchCallback(System.Action callback){
		m_touchCallback = callback;
	}

	public void ShowTouchGuide(Vector3 vecTouchPosition, GameObject objParent, float fDelay = 0.0f){
		m_objFinger = new GameObject ();
		m_objFinger.AddComponent<UnityEngine.UI.Image> ();
		m_objFinger.GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("img_hand", typeof(Sprite)) as Sprite;
		m_objFinger.AddComponent<EventTrigger> ();

		EventTrigger eventTrigger = m_objFinger.GetComponent<EventTrigger> ();
		var pointerClick = new EventTrigger.Entry();	//Event Trigger Entry
		pointerClick.eventID = EventTriggerType.PointerClick;	//Event Trigger Type
		pointerClick.callback.AddListener( (eventData) => {	//Add new callback
			if(m_touchCallback != null){
				m_touchCallback();
			}
			return;
		});
		eventTrigger.delegates = new System.Collections.Generic.List<EventTrigger.Entry>();
		eventTrigger.delegates.Add(pointerClick);

		//target
		vecTouchPosition = new Vector3(vecTouchPosition.x, vecTouchPosition.y - 10.0f, vecTouchPosition.z);
		m_objFinger.transform.SetParent (objParent.transform);
		m_objFinger.transform.localPosition = new Vector3(vecTouchPosition.x, vecTouchPosition.y - 600.0f, vecTouchPosition.z);
		m_objFinger.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
		LeanTween.moveLocal(m_objFinger, vecTouchPosition, 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(fDelay);
		// Starts 0.6 s after the delay, once the 0.5 s slide has ended. From then on the hand bobs
		// 60 units down and back and pulses between scale 1.7 and 1.3 without end.
		LeanTween.moveLocal(m_objFinger, new Vector3(vecTouchPosition.x, vecTouchPosition.y - 60.0f, vecTouchPosition.z), 0.3f).setLoopPingPong().setEase(LeanTweenType.linear).setDelay(fDelay + 0.6f);
		LeanTween.scale (m_objFinger, new Vector3 (1.3f, 1.3f, 1.3f), 0.3f).setLoopPingPong().setEase(LeanTweenType.linear).setDelay(fDelay + 0.6f);
	}

	public void HideTouchGuide(){
		if (m_objFinger == null) {
			return;
		}
		// Deactivated first so the hand disappears at once, because Unity's Destroy takes effect
		// only at the end of the frame.
		m_objFinger.gameObject.SetActive (false);
		Destroy (m_objFinger);
		m_objFinger = null;
	}
}
