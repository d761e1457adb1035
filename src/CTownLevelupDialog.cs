/*
 * Presents the reward dialog for a town level-up or a new town: badge, name, description, field,
 * shuffle or population rewards, and an optional ad bonus. The dialog slides in from the left and
 * out to the right. The owner calls SetTownInfo to fill and show it, OnPlusBonus around a bonus
 * effect, and CloseDialog on each tap. CloseDialog refuses to close until enough time has passed
 * and no guard is active; when it accepts, it tweens the dialog away and deactivates the object.
 * Update drives the timer that gates closing and blinks the tap-to-continue label.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CTownLevelupDialog : MonoBehaviour {
	public Text m_uiTextTownName;
	public Text m_uiTextTownDesc;
	public Text m_uiTextFieldCount;
	public Text m_uiTextShuffleCount;
	public Text m_uiTextPopulationCount;		//20161027 신도시

	public GameObject m_objField;
	public GameObject m_objShuffle;
	public GameObject m_objPopulation;			//20161027 신도시
	public GameObject m_objTapToContinue;
	public Image m_uiImageIcon;
	public Image m_uiImageDim;

	/// <summary>
	/// Alpha step applied each frame; its sign flips when the label reaches 0 or 1.
	/// </summary>
	private float m_fTapToContinueAlpha;
	/// <summary>
	/// Seconds since the dialog was shown or since the last OnPlusBonus call. OnPlusBonus and
	/// OnHideComplete reset it; OnEnable does not.
	/// </summary>
	private float m_fShowTime;
	/// <summary>
	/// Set by CloseDialog so that Update stops changing the label while the dialog hides.
	/// </summary>
	private bool m_bOnClose;

	/* 파티클 20160921 */
	public ParticleSystem m_ptsCelebrate1;
	public ParticleSystem m_ptsCelebrate2;

	/* 20160927 광고보너스 */
	private int m_nTownLevel;
	private int m_nBonusShuffleCount;
	private CTypeDef.BonusType m_nAdBonusType = CTypeDef.BonusType.None;
	private int m_nAdBonusCount;
	public GameObject m_objAdButton;
	public GameObject m_objBonusInfo;
	public GameObject m_objBonusTitleText;
	public Text m_uiTextAdBounsText;
	public Text m_uiTextAdBounsCount;
	public GameObject m_uiBounsIcon;
	public GameObject m_objDialog;
	public GameObject m_objTextReward1;
	public GameObject m_objTextReward2;
	public GameObject m_objTextPopulation;
	public GameObject m_objTextBonusTitle;
	/// <summary>
	/// Stays -1 until the first StartAdButtonAlert, which lets StopAdButtonAlert return early.
	/// </summary>
	private int m_nAdButtonTweenId = -1;
	private bool m_bEnableClosing = true;	//아이템 찾기 모드일때 false. 계속하기 버튼 누르기 전까지 false

	/* 20161027 */
	public GameObject m_objItemCount;
	public Text m_uiTextItemCount;
	public Image m_uiImageItemUnlimited;
	private bool m_bOnPlusBonus = false;
	private int m_nTouchIgnoreCount = 0;		//보너스 연출 중에는 클릭 무시 20161104

	// Use this for initialization
	void Start () {
		m_objTapToContinue.SetActive (false);
		InitLocalizationText ();
	}

	void InitLocalizationText(){
		m_objTextReward1.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_FIELD");
		m_objTextReward1.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

		m_objTextReward2.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_SHUFFLE");
		m_objTextReward2.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

		m_objTextPopulation.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString ("TEXT_POPULATION");
		m_objTextPopulation.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

		m_objTextBonusTitle.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_BONUS_TITLE");
		m_objTextBonusTitle.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

		m_objTapToContinue.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString ("TEXT_TAPTOCONTINUE");
		m_objTapToContinue.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
	}

	/// <summary>
	/// Fades the dim image from clear to opaque over 1 s whenever the object is activated;
	/// SetTownInfo starts the same fade again.
	/// </summary>
	void OnEnable() {
		m_bOnClose = false;
		m_uiImageDim.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		m_uiImageDim.gameObject.SetActive (true);
		LeanTween.value (gameObject, new Color (1.0f, 1.0f, 1.0f, 0.0f), new Color (1.0f, 1.0f, 1.0f, 1.0f), 1.0f).setOnUpdate ((Color val) => {
			m_uiImageDim.color = val;
		});
	}

	void OnDisable() {
	}

	/// <summary>
	/// Runs when the 0.6 s fade-out started by CloseDialog finishes.
	/// </summary>
	void OnDisableCompleted() {
		m_uiImageDim.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update () {
		// Advances even while the dialog is closing.
		m_fShowTime += Time.deltaTime;

		if (m_bOnClose) {
			return;
		}

		if (m_objTapToContinue.activeSelf) {
			Text text = m_objTapToContinue.GetComponent<Text> ();
			// A step of 0.02 per frame takes about 50 frames each way, so the blink speed depends
			// on the frame rate.
			if (text.color.a >= 1.0f) {
				m_fTapToContinueAlpha = -0.02f;
			} else if( text.color.a <= 0.0f) {
				m_fTapToContinueAlpha = 0.02f;
			}
			text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a + m_fTapToContinueAlpha);
		} else {
			// The label appears 1.5 s after showing, although CloseDialog already accepts taps
			// from 1.0 s.
			if (m_fShowTime >= 1.5f) {
				m_objTapToContinue.SetActive (true);
				Text text = m_objTapToContinue.GetComponent<Text> ();
				text.color = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
			} else {
				m_objTapToContinue.SetActive (false);
			}
		}
	}

	/* public functions */

	/* 20160927 */
	public void SetAdBonusInfo(CTypeDef.BonusType bonusType, int nCount = 0){
		m_nAdBonusType = bonusType;
		m_nAdBonusCount = nCount;
		// A zero count hides the bonus panel and the ad button of an earlier showing.
		if (nCount == 0) {
			m_objBonusInfo.SetActive (false);
			m_objAdButton.SetActive (false);
			return;
		}

		// Puts the icon back at a fixed spot because HideAdButton moves it.
		m_uiBounsIcon.transform.localPosition = new Vector3 (-176.0f, -21, 0.0f);
		switch (bonusType) {
		case CTypeDef.BonusType.Field:
			m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/bonus_field", typeof(Sprite)) as Sprite;

			m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_FIELD");
			m_uiTextAdBounsText.font = CLocalizationManager.Instance.GetFont();
			break;

		case CTypeDef.BonusType.Shuffle:
			m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/bonus_shuffle", typeof(Sprite)) as Sprite;

			m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_SHUFFLE");
			m_uiTextAdBounsText.font = CLocalizationManager.Instance.GetFont();
			break;

		case CTypeDef.BonusType.Coin:
			m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/img_coin_large", typeof(Sprite)) as Sprite;

			m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_COIN");
			m_uiTextAdBounsText.font = CLocalizationManager.Instance.GetFont();
			break;
		}
		// A count of 3 shows "+3". A nonzero count with BonusType.None matches no case above and
		// keeps the previous icon and text.
		m_uiTextAdBounsCount.text = string.Format ("+{0}", nCount);
		m_objBonusInfo.SetActive (true);
		m_objAdButton.SetActive (true);
		// The button pulses until CloseDialog calls StopAdButtonAlert.
		StartAdButtonAlert ();
	}

	public int GetBonusSuffleCount(){
		return m_nBonusShuffleCount;
	}

	public CTypeDef.BonusType GetAdBonusType(){
		return m_nAdBonusType;
	}

	public int GetAdBonusCount(){
		return m_nAdBonusCount;
	}

	public int GetTownLevel(){
		return m_nTownLevel;
	}

	public void SetTownInfo(int nTownLevel, int nPopulation, int nBonusBlock, int nBonusShuffle, 
		CTypeDef.BonusType bonusType = CTypeDef.BonusType.None, int nBonusCount = 0)
	{
		bool bNewTown = false;
		m_nBonusShuffleCount = nBonusShuffle;
		m_nTownLevel = nTownLevel;
		// A level of -1 means a new town: badge 1, fixed English texts, and a population reward in
		// place of the field and shuffle rewards.
		if (nTownLevel == -1) {
			bNewTown = true;
		}

		if (bNewTown) {
			m_uiImageIcon.sprite = Resources.Load (string.Format ("Badge/badge_{0:D3}", 1), typeof(Sprite)) as Sprite;
			m_uiTextTownName.text = "PLANNED CITY";
			m_uiTextTownDesc.text = string.Format("Will be added to the population {0:N0} people", nPopulation);
 		} else {
			// The badge number is the level plus one, zero-padded to three digits, while the name
			// key uses the level as is: level 4 loads "Badge/badge_005" and "TEXT_TOWN_NAME_LV4".
			m_uiImageIcon.sprite = Resources.Load (string.Format ("Badge/badge_{0:D3}", nTownLevel + 1), typeof(Sprite)) as Sprite;
			m_uiTextTownName.text = string.Format (CLocalizationManager.Instance.GetLocString (string.Format ("TEXT_TOWN_NAME_LV{0}", nTownLevel)));
			// The localized template receives the population as its {0} argument.
			m_uiTextTownDesc.text = string.Format (CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_DESC"), nPopulation);
		}
		m_uiTextTownName.font = CLocalizationManager.Instance.GetFont();
		m_uiTextTownDesc.font = CLocalizationManager.Instance.GetFont();

		m_uiTextFieldCount.text = string.Format("+{0}", nBonusBlock);
		m_uiTextShuffleCount.text = string.Format("+{0}", nBonusShuffle);

		if (bNewTown) {
			m_objItemCount.SetActive(true);
			m_objPopulation.SetActive (true);
			m_objShuffle.SetActive (false);
			m_objField.SetActive (false);
			m_uiTextPopulationCount.text = string.Format ("+{0:N0}", nPopulation);		//20161027
		} else {
			m_objItemCount.SetActive(false);
			m_objField.SetActive (true);
			m_objPopulation.SetActive (false);
			// Without a shuffle reward the field item sits alone at x -82; otherwise the two items
			// sit side by side at -292.8 and 92.4.
			if (nBonusShuffle == 0) {
				m_objShuffle.SetActive (false);
				m_objField.transform.localPosition = new Vector3 (-82.0f, -148.0f, 0.0f);
			} else {
				m_objShuffle.SetActive (true);
				m_objShuffle.transform.localPosition = new Vector3 (92.4f, -148.0f, 0.0f);
				m_objField.transform.localPosition = new Vector3 (-292.8f, -148.0f, 0.0f);
			}
		}


		SetAdBonusInfo (bonusType, nBonusCount);

		//show with animation
		m_objDialog.transform.localPosition = new Vector3(-1300.0f, 0.0f, 0.0f);
		LeanTween.moveLocalX (m_objDialog, 0.0f, 1.5f).setEase (LeanTweenType.easeOutElastic);
		m_uiImageDim.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		m_uiImageDim.gameObject.SetActive (true);
		LeanTween.value (gameObject, new Color (1.0f, 1.0f, 1.0f, 0.0f), new Color (1.0f, 1.0f, 1.0f, 1.0f), 1.0f).setOnUpdate ((Color val) => {
			m_uiImageDim.color = val;
		});

		//아이템갯수 표시영역. 마을보상탭일 경우. 마을 생성탭 20161027
		if (bNewTown) {
			// With unlimited items an icon is shown instead of a number.
			if (CItemManager.Instance.IsUnlimitedItem()) {
				m_uiImageItemUnlimited.gameObject.SetActive (true);
				m_uiTextItemCount.gameObject.SetActive (false);
			} else {
				int nCurrentCount = CItemManager.Instance.GetItemCount ();

				m_uiImageItemUnlimited.gameObject.SetActive (false);
				m_uiTextItemCount.gameObject.SetActive (true);
				// Shows the current count, then drops it by one after 1.5 s, matching the 1.5 s
				// slide-in.
				StartCoroutine (ActionMinusItemCount (nCurrentCount, 1.5f));
			}
		}
	}



	/// <summary>
	/// Changes only the displayed number: it shows nItemCount, grows the counter to 1.25, switches
	/// the text to nItemCount - 1 at full size, then springs back to 1.
	/// </summary>
	IEnumerator ActionMinusItemCount(int nItemCount, float fDelay){
		m_uiTextItemCount.text = string.Format ("{0}", nItemCount);
		yield return new WaitForSeconds (fDelay);
		LeanTween.scale (m_objItemCount, new Vector3(1.25f, 1.25f, 1.0f), 0.2f);
		yield return new WaitForSeconds (0.2f);
		m_uiTextItemCount.text = string.Format ("{0}", nItemCount - 1);
		yield return new WaitForSeconds (0.1f);
		LeanTween.scale (m_objItemCount, new Vector3(1, 1, 1.0f), 0.3f).setEase(LeanTweenType.easeSpring);
	}

	public void SetEnableClosing(bool bEnable){
		m_bEnableClosing = bEnable;
	}

	public void HideAdButton(){
		m_objAdButton.SetActive (false);
		// iTween moves in world space here, sliding the icon 1.6 world units right after 0.2 s
		// into the space the hidden ad button leaves.
		iTween.MoveTo (m_uiBounsIcon, iTween.Hash ("position", new Vector3 (m_uiBounsIcon.transform.position.x + 1.6f, m_uiBounsIcon.transform.position.y, 0.0f), "delay", 0.2f, "time", 0.5f, "easeType", iTween.Defaults.easeType));
	}


	/// <summary>
	/// Turning the bonus off sets the touch-ignore count to 2 and resets the timer, so the next two
	/// CloseDialog calls are refused and then another full second must pass.
	/// </summary>
	public void OnPlusBonus(bool bOn){
		m_bOnPlusBonus = bOn;
		m_fShowTime = 0.0f;
		if (bOn == false) {
			m_nTouchIgnoreCount = 2;
		}
	}

	public bool CloseDialog(){
		if (m_bOnPlusBonus) {
			return false;
		}
		// The post-decrement refuses while the count is 1 or more: a count of 2 refuses two taps
		// (2 to 1, then 1 to 0) and lets the third through. The count keeps decreasing below zero
		// on every call that reaches this check.
		if (m_nTouchIgnoreCount-- >= 1) {
			return false;
		}

		// Also refuses taps within the first second after showing or after OnPlusBonus.
		if (m_fShowTime < 1.0f) {
			return false;
		}

		if (m_bEnableClosing == false) {
			return false;
		}

		// Reached only after every guard above passed; a refused tap changes nothing except the
		// ignore counter.
		m_bOnClose = true;

		if (m_objTapToContinue.activeSelf) {
			Text text = m_objTapToContinue.GetComponent<Text> ();;
			text.color = new Color(text.color.r, text.color.g, text.color.b, 0.0f);
			m_objTapToContinue.SetActive(false);
		}
		// Both tweens last 0.6 s. OnHideComplete deactivates the object and resets the timer, and
		// OnDisableCompleted hides the dim image.
		LeanTween.moveLocalX (m_objDialog, 1300.0f, 0.6f).setEase (LeanTweenType.easeInCubic).setOnComplete (OnHideComplete);
		LeanTween.value (gameObject, new Color (1.0f, 1.0f, 1.0f, 1.0f), new Color (1.0f, 1.0f, 1.0f, 0.0f), 0.6f).setOnUpdate ((Color val) => {
			m_uiImageDim.color = val;
		}).setOnComplete(OnDisableCompleted);

		StopAdButtonAlert ();
		return true;
	}

	void OnHideComplete(){
		gameObject.SetActive (false);
		m_fShowTime = 0.0f;
	}
	
	private void StartAdButtonAlert(){
		Vector3 vecScale = new Vector3 (0.9f, 0.9f, 1.0f);

		m_objAdButton.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		// Scales the button from 1 to 0.9 over 0.5 s and ping-pongs without end until
		// StopAdButtonAlert cancels it.
		m_nAdButtonTweenId = LeanTween.scale (m_objAdButton, vecScale, 0.5f).id;
		LeanTween.description (m_nAdButtonTweenId).setLoopPingPong ().setEase (LeanTweenType.easeInOutCubic);
	}

	private void StopAdButtonAlert(){
		if (m_nAdButtonTweenId == -1) {
			return;
		}

		LTDescr descr = LeanTween.description (m_nAdButtonTweenId);
		// A missing description is skipped, and the scale is reset to 1 in either case.
		if (descr != null) {
			descr.cancel ();
		}
		m_objAdButton.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
	}
}
