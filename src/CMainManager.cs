/*
 * Runs the title screen. Start sets up the icons, localized texts, the saved high-score picture,
 * the coin view and coin bonus, the review prompt, the option-button layout, the touch guide and
 * the skin-shop badge, and most of these choices depend on the "PlayCount" preference. Update
 * pulses the play button every three seconds and handles the back key. The button handlers toggle
 * sound and notifications, load other scenes, open download links, and show the share sheet or the
 * web view. The premium button slides in through the ShowPremiumButton coroutine and slides out
 * through HidePremiumButton, and the two share the wobble tween id m_nPremiumBtnTweenId.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Internal;
 
public class CMainManager : MonoBehaviour 
{
	//Title
	public Image m_uiBtnSound;
	public Image m_uiBtnCGP;
    public Image m_uiBtnAlarm;
    public Image m_uiImgLocalTitle;

    public SpriteRenderer m_sprHighScore;
    public Image m_uiIconShare;

	public GameObject m_objLoading;					//Loading Image
	public GameObject m_objPadImage;				//PadImage
	public GameObject m_objReviewDialog;			//리뷰 대화상자
	public GameObject m_objCanvasParent;			//캔버스의 부모. 캔버스 해상도 조정시에 사용함
	public GameObject m_objPlayButton;				//Play 버튼. Touch Guide 표시에 사용함.
	public GameObject m_objPremiumVersion;
	public GameObject m_objPremiumVersionDialog;

	public GameObject m_objOptionPanel;				//옵션
	public GameObject[] m_objOptionButtons;

    public GameObject m_objMountain;                //산 이미지

    public GameObject m_objButtonGroup;             //타이틀 메뉴 버튼들.
    public GameObject m_objNewImage;				//스킨상점에 New자막

	public GameObject m_objCityTempImg;
	public GameObject m_objCityTempText;

	/// <summary>
	/// Created from a prefab on first use by InitCoinInfo and stays null until then; m_objCoinBonus
	/// is created the same way by CheckShowCoinBonus, and OnClickedBonusCoinButton does nothing
	/// while it is null.
	/// </summary>
	private GameObject m_objCoinView;
	private GameObject m_objCoinBonus;
	public GameObject m_objTextBuild;         //즉시 실행 텍스트들.
	public GameObject m_objTextYourTown;
	public GameObject m_objTextHighscore;
	public GameObject m_objTextTheme;
	public GameObject m_objTextReview;
	public GameObject m_objTextShare;
	public GameObject m_objTextNotification;
	public GameObject m_objTextSound;
	public GameObject m_objTextReviewTitle;      //Review Dialog Text
	public GameObject m_objTextReviewDesc;
	public GameObject m_objTextNotNow;
	public GameObject m_objTextOk;

	#region ENTRY
	/// <summary>
	/// The steps run once per scene load in this order. ShowHighScore has to run before the
	/// empty-city texts are chosen, because only its false result shows them.
	/// </summary>
	void Start()
	{
		//1. Share 아이콘 설정
		m_uiIconShare.sprite = Resources.Load ("UI/icon_share_aos", typeof(Sprite)) as Sprite;

		//3. 텍스트들 현지화
		InitLocalizationText ();

		//4. cgp 버튼 표시
        ShowCGPButton();

		//5. HighScore
		if (ShowHighScore () == false) {
			m_objCityTempImg.SetActive (true);
			m_objCityTempText.SetActive (true);
			// A PlayCount of 0 means no game has been played yet, so the second empty-building
			// text is shown; any later count without a stored picture gets the first text.
			if (PlayerPrefs.GetInt("PlayCount") == 0) {
				m_objCityTempText.GetComponent<CLayerText> ().SetText (CLocalizationManager.Instance.GetLocString ("TEXT_MAIN_EMPTY_BUILDING_TEXT_2"), CLocalizationManager.Instance.GetFont ());
			} else {
				m_objCityTempText.GetComponent<CLayerText> ().SetText (CLocalizationManager.Instance.GetLocString ("TEXT_MAIN_EMPTY_BUILDING_TEXT_1"), CLocalizationManager.Instance.GetFont ());
			}
		}

		//6. Sound Button에 이미지 표시
		if(CMusicManager.Instance.IsSoundOn )
		{
            m_uiBtnSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
		}
		else {
            m_uiBtnSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
		}

		//7. Local NotiIcon아 Sprite 표시
		if(CLocalNotification.Instance.IsNotificationOn)
		{
            m_uiBtnAlarm.GetComponent<Image>().sprite = Resources.Load("UI/icon_noti_on", typeof(Sprite)) as Sprite;
		}
		else {
            m_uiBtnAlarm.GetComponent<Image>().sprite = Resources.Load("UI/icon_noti_off", typeof(Sprite)) as Sprite;
		}

		//11. 코인 정보 업데이트
		InitCoinInfo ();

		//12. Show Review Dialog
		CheckShowReview();

		//13. Show CoinBonus
		if (CTypeDef.Instance.m_bUseCoin) {
			CheckShowCoinBonus ();
		}

		//14. Show Option 버튼들
		AlignOptionButtons ();
		//Action For Analytics
		if (PlayerPrefs.GetInt("PlayCount") == 0) {
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.playStep, "showMain", 1);
		}

		//15. Show Touch Guide (for tutorial)
		if(PlayerPrefs.GetInt("PlayCount") < 3)
		{
			// For example, PlayCount 0 gives a 2 second delay, PlayCount 1 or 2 gives 10 seconds,
			// and 3 or more shows no guide.
			float fShowTouchGuideDelay = 2.0f;
			if(PlayerPrefs.GetInt("PlayCount") > 0)
			{
				fShowTouchGuideDelay = 10.0f;
			}
			ShowTouchGuide(fShowTouchGuideDelay);
		}

		//16. 스킨상점에 "New"자막 표시
		ShowNewImage();
	}

	void Update()
	{
		// Subtracting 3 instead of resetting to 0 carries the leftover time forward: at 3.02 s the
		// pulse fires and 0.02 s remains toward the next one.
		m_fEventTime += Time.deltaTime;
		if (m_fEventTime > 3.0f) {
			ActionPlayButton ();
			m_fEventTime -= 3.0f;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// When the review dialog is open, the back key closes it the way "not now" does,
			// including the analytics event, instead of quitting.
			if(m_objReviewDialog.activeSelf)
			{
				OnClicked_ReviewNo();
				return;
			}

			Application.Quit();
		}
	}

	/// <summary>
	/// 텍스트 현지화
	/// </summary>
	void InitLocalizationText()
	{
		// An empty title filename hides the localized title image; otherwise the string is used as
		// a Resources path for the sprite.
		if (CLocalizationManager.Instance.GetLocString ("FILENAME_GAMETITLE").Equals(string.Empty)) {
			m_uiImgLocalTitle.gameObject.SetActive (false);
		} else {
            m_uiImgLocalTitle.sprite = Resources.Load(CLocalizationManager.Instance.GetLocString("FILENAME_GAMETITLE"), typeof(Sprite)) as Sprite;
		}


		m_objTextBuild.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_BUILD"), CLocalizationManager.Instance.GetFont () );
		m_objTextYourTown.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_YOUR_TOWN"), CLocalizationManager.Instance.GetFont () );
		m_objTextHighscore.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_HIGHSCORE"), CLocalizationManager.Instance.GetFont () );
		m_objTextTheme.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_THEME"), CLocalizationManager.Instance.GetFont () );
		m_objTextReview.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_REVIEW"), CLocalizationManager.Instance.GetFont () );
		m_objTextShare.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_SHARE"), CLocalizationManager.Instance.GetFont () );
		m_objTextNotification.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_NOTIFICATION"), CLocalizationManager.Instance.GetFont () );
		m_objTextSound.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_SOUND"), CLocalizationManager.Instance.GetFont () );

		m_objTextReviewTitle.GetComponent<CLayerText>().SetText( CLocalizationManager.Instance.GetLocString("TEXT_REVIEW_TITLE"), CLocalizationManager.Instance.GetFont () );
		// The review description uses a plain Text component, so its text and font are set
		// separately instead of through CLayerText.
		m_objTextReviewDesc.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_REVIEW_DESC");
		m_objTextReviewDesc.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();
		m_objTextNotNow.GetComponent<CLayerText> ().SetText (CLocalizationManager.Instance.GetLocString ("TEXT_NOT_NOW"), CLocalizationManager.Instance.GetFont ());
		m_objTextOk.GetComponent<CLayerText> ().SetText (CLocalizationManager.Instance.GetLocString ("TEXT_OK"), CLocalizationManager.Instance.GetFont ());
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Unity calls this on both pause and resume; only on resume (pauseStatus false) is a
		// notification created.
		if (!pauseStatus)
		{
			CLocalNotification.Instance.CreateNotification();
		}
	}
	#endregion

	#region UI & Coin
	/// <summary>
	/// 코인 정보를 초기화 함
	/// </summary>
	private void InitCoinInfo()
	{
		// In builds without coins this returns at once, so m_objCoinView stays null.
		if (!CTypeDef.Instance.m_bUseCoin) {
			return;
		}

		// The prefab is instantiated only once per screen; later calls just reactivate it and hand
		// it to the coin manager again.
		if (m_objCoinView == null) {
			GameObject coinView = Resources.Load ("Prefabs/CoinView") as GameObject;
			m_objCoinView = Instantiate (coinView) as GameObject;
			m_objCoinView.transform.SetParent (m_objCanvasParent.transform);
			m_objCoinView.transform.localPosition = new Vector3 (380.0f, 880.0f, 0.0f);
			// The scale is reset to 1 because SetParent keeps the world transform and can leave a
			// different local scale under the canvas.
			m_objCoinView.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}
		m_objCoinView.SetActive (true);

		CCoinManager.Instance.SetCoinView (m_objCoinView);
	}

	/// <summary>
	/// Sound, Notificaiton, MoreGame 버튼의 표시 형태를 결정한다.
	/// PlayCount에 따라 버튼을 다르게 표시한다.
	/// </summary>
	void AlignOptionButtons()
	{
		bool bShowPremiumButton = false;
		// The premium button appears once PlayCount reaches 10.
		if (PlayerPrefs.GetInt ("PlayCount") >= 10) {
			bShowPremiumButton = true;
		}

		//초기화
		m_objOptionPanel.transform.localPosition = GetOptionPanelPosition(false);
		m_objPremiumVersion.SetActive (false);

		if (bShowPremiumButton) {
			StartCoroutine(ShowPremiumButton(0.1f));
		} else {
			// Centres the buttons 200 apart. With 4 buttons fAlign is -1.5, giving x -300, -100,
			// 100 and 300; with 3 buttons it gives -200, 0 and 200. In the premium branch the
			// buttons keep their scene positions.
			m_objOptionPanel.GetComponent<Image>().rectTransform.sizeDelta = new Vector2 (860.0f, 212.0f);
			int nButtonCount = m_objOptionButtons.Length;
			int nPitch = 200;
			float fAlign = -((float)nButtonCount * 0.5f - 0.5f);
			for (int nCnt = 0; nCnt < nButtonCount; nCnt++) {
				m_objOptionButtons [nCnt].transform.localPosition = new Vector3 ((fAlign + nCnt) * (float)nPitch, 19.0f, 0.0f);
			}
		}
	}

	Vector3 GetOptionPanelPosition(bool bShowPremiumButton)
	{
		// With the premium button shown, the panel moves 170 to the left to make room for the
		// button at x 355.
		if (bShowPremiumButton) {
			return new Vector3 (-170.0f, -782.0f, 0.0f);
		}
		return new Vector3 (0.0f, -782.0f, 0.0f);
	}

	Vector3 GetPremiumButtonPosition(bool bShowPremiumButton)
	{
		if (bShowPremiumButton) {
			return new Vector3 (355.0f, -782.0f, 0.0f);
		}
		// x 900 is the resting position while hidden; the slide-in starts there and the slide-out
		// ends there.
		return new Vector3 (900.0f, -782.0f, 0.0f);
	}

	/// <summary>
	/// Id of the looping wobble tween, which HidePremiumButton cancels by this id; it stays 0 until
	/// the first wobble starts.
	/// </summary>
	int m_nPremiumBtnTweenId = 0;

	/// <summary>
	/// After the delay, the panel and button slide for 0.5 s, then a 0.5 s wait follows before the
	/// wobble. The wobble ping-pongs between x 351, where the slide ends, and 359, around the
	/// resting x 355.
	/// </summary>
	IEnumerator ShowPremiumButton(float fDelay)
	{
		yield return new WaitForSeconds (fDelay);

		m_objPremiumVersion.SetActive (true);
		LeanTween.moveLocalX (m_objOptionPanel, GetOptionPanelPosition (true).x, 0.5f);

		// The button jumps to its hidden x before every slide-in, so reopening after the dialog
		// closes also starts from the right.
		m_objPremiumVersion.transform.localPosition = GetPremiumButtonPosition(false);
		LeanTween.moveLocalX (m_objPremiumVersion, GetPremiumButtonPosition (true).x - 4.0f, 0.5f);

		yield return new WaitForSeconds (0.5f);
		// The dialog opened during the slide-in has hidden the button: no wobble then.
		if (m_objPremiumVersionDialog.activeSelf) {
			yield break;
		}
		m_nPremiumBtnTweenId = LeanTween.moveLocalX (m_objPremiumVersion, GetPremiumButtonPosition (true).x + 4.0f, 0.75f).id;
		LeanTween.description (m_nPremiumBtnTweenId).setLoopPingPong ().setEase (LeanTweenType.easeInOutCubic);
	}

	void HidePremiumButton()
	{
		// Stops a slide-in that is still running, so it can't pull the button back.
		LeanTween.cancel (m_objOptionPanel);
		LeanTween.cancel (m_objPremiumVersion);
		LeanTween.moveLocalX (m_objOptionPanel, GetOptionPanelPosition(false).x, 0.3f);

		LTDescr ltGoal = LeanTween.description (m_nPremiumBtnTweenId);
		if(ltGoal != null)
		{
			ltGoal.cancel ();
		}
		// Both slide out over 0.3 s: the button to x 900 while the panel recentres to x 0.
		LeanTween.moveLocalX (m_objPremiumVersion, GetPremiumButtonPosition (false).x, 0.3f);
	}

	/// <summary>
	/// 광고보고 코인 가져가라~
	/// </summary>
	void CheckShowCoinBonus()
	{
		//조건 체크
		bool bAdCoinBonus = false;
		// The plain bonus (argument false) is checked first and wins. The ad bonus (true) is
		// checked only when the plain one is not due, and with neither due nothing is shown.
		if (CCoinManager.Instance.IsNeedShowBonusCoin (false)) {
			bAdCoinBonus = false;
		}
		else if (CCoinManager.Instance.IsNeedShowBonusCoin (true)) {
			bAdCoinBonus = true;
		}
		else {
			return;
		}
		//표시

		if (m_objCoinBonus == null) {
			GameObject coinBonus = Resources.Load ("Prefabs/AirPlainCoinBonus") as GameObject;
			m_objCoinBonus = Instantiate (coinBonus) as GameObject;
			m_objCoinBonus.transform.SetParent (m_objCanvasParent.transform);
			m_objCoinBonus.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
			m_objCoinBonus.SetActive (true);
		}


		CAirPlainCoinBonus bonus = m_objCoinBonus.GetComponent<CAirPlainCoinBonus> ();
		bonus.SetCoinBonus (bAdCoinBonus, this);
		bonus.ActionMoveCoinBonus (0.0f, true, true);
	}

	/// <summary>
	/// 보너스 코인 버튼 눌림
	/// </summary>
	public void OnClickedBonusCoinButton()
	{
		if (m_objCoinBonus == null) {
			return;
		}

		StartCoroutine (ProcessBonusCoin ());
	}

	public IEnumerator ProcessBonusCoin()
	{
		// An ad coin needs a watched video before it pays out; a plain coin pays out at once.
		bool bAdCoin = m_objCoinBonus.GetComponent<CAirPlainCoinBonus> ().IsAdCoin ();
		bool bPaidVersion = false;
		bool bNeedShowAd = bAdCoin;

		//버튼 감추기
		m_objCoinBonus.GetComponent<CAirPlainCoinBonus> ().ShowTailButton (false);

		if (bNeedShowAd) {
			// The ad runs in its own coroutine. This one polls every 0.1 s until the ad manager
			// reports the end, then keeps the loading image up for 2 more seconds.
			StartCoroutine (CAdManager.Instance.ProcessAd (CAdManager.AD_TYPE.VIDEO_AD));

			//광고가 끝나기를 대기
			m_objLoading.SetActive (true);
			while (CAdManager.Instance.IsEndShowAd () == false) {
				yield return new WaitForSeconds (0.1f);
			}

			yield return new WaitForSeconds (2.0f);
			m_objLoading.SetActive (false);
		}

		// Pays out when no ad was needed or when the ad was not skipped; a skipped ad brings the
		// button back for another try.
		if (bNeedShowAd == false || CAdManager.Instance.IsSkipAd () == false) {
			//코인 수집됨
			//정지하자.
			m_objCoinBonus.GetComponent<CAirPlainCoinBonus> ().StopRepeatMoveCoinBonus ();

			//코인을 수집
			CCoinManager.Instance.CollectedBonusCoin (bAdCoin);

			//효과음 출력
			CMusicManager.Instance.PlayerEffect ("Sounds/AddCoin");

			//코인 플레이
			CCoinManager.Instance.AddCoin (CCoinManager.Instance.GetBonusCoinValue (bAdCoin), false, true, 1.5f);
			// The same bonus value is added to the balance and animated from the bonus object's
			// position.
			CCoinManager.Instance.ActionEarnCoin (m_objCoinBonus.transform.localPosition, CCoinManager.Instance.GetBonusCoinValue (bAdCoin));
			//Analytics
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.adImpressions, "mainBonusCoin", 1);
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.receiveCoins, "mainAdCoin", CCoinManager.Instance.GetBonusCoinValue (bAdCoin));
		} 
		else {//건너 뛰었다. 버튼을 다시 살려주자.
			m_objCoinBonus.GetComponent<CAirPlainCoinBonus> ().ShowTailButton (true);
		}
	}

	#endregion

	#region Review Dialog
	/// <summary>
	/// 리뷰 보여줘야 하는지 체크
	/// </summary>
	public void CheckShowReview()
	{
		// Stops after three requests, or once the player said yes, which stores -1. Otherwise it
		// asks once PlayCount is ten past the last request: with nothing stored (GetInt returns 0)
		// the first prompt comes at the first main-screen visit with PlayCount 10 or more.
		int nRequestReviewCount = PlayerPrefs.GetInt ("RequestReviewCount");
		if (nRequestReviewCount >= 3 || nRequestReviewCount == -1) {
			return;
		}

		int nPrevRequestReviewPlayCount = PlayerPrefs.GetInt ("PlayCountAtPrevRequestReview");
		int nPlayCount = PlayerPrefs.GetInt ("PlayCount");
		if (nPlayCount >= nPrevRequestReviewPlayCount + 10) {
			ShowReviewDialog ();
		}
	}

	public void ShowReviewDialog()
	{
		m_objReviewDialog.SetActive (true);

		// The play count and the request counter are updated when the dialog is shown, so a "not
		// now" still uses up one of the three requests.
		PlayerPrefs.SetInt ("PlayCountAtPrevRequestReview", PlayerPrefs.GetInt ("PlayCount"));
		PlayerPrefs.SetInt ("RequestReviewCount", PlayerPrefs.GetInt ("RequestReviewCount") + 1);
	}

	////Review No, Review Yes
	public void OnClicked_ReviewYes()
	{
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		m_objReviewDialog.SetActive (false);

		bool bPaidVersion = false;
        // false selects the download URL of the non-premium version, unlike the premium download
        // handler.
        Application.OpenURL(CCommon.Instance.GetAppDownloadUrl(bPaidVersion));
		
		//리뷰 요청을 안할꺼다.
		PlayerPrefs.SetInt("RequestReviewCount", -1);
		//Analytics
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData ( CAnalyticsManager.review, "yes", 1 );
	}

	public void OnClicked_ReviewNo()
	{
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		m_objReviewDialog.SetActive (false);
		//Analytics
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData ( CAnalyticsManager.review, "no", 1 );
	}
	#endregion
	#region Premium Version

	public void OnClicked_OpenPremiumVersionDialog()
	{
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		// Slides the button out and cancels its tweens before the dialog opens.
		HidePremiumButton ();
		m_objPremiumVersionDialog.SetActive (true);
	}

	public void OnClicked_ClosePremiumVersionDialog()
	{
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		// Slides the button back in with no delay, starting again from the hidden x.
		StartCoroutine (ShowPremiumButton (0.0f));
		m_objPremiumVersionDialog.SetActive (false);
	}

	public void OnClicked_DownloadPremiumVersion()
	{
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		Application.OpenURL(CCommon.Instance.GetAppDownloadUrl(true));

		//Analytics
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.etc, "getPremium", 1);
	}
	#endregion

	/// <summary>
	/// 스킨상점에 "New"자막이 표시 되어야 하는지 판단함.
	/// </summary>
	void ShowNewImage()
	{
		// The badge shows with a looping elastic pulse until the "IsShowThemeShop" preference
		// reads 1.
		if (PlayerPrefs.GetInt ("IsShowThemeShop") == 1) {
			m_objNewImage.gameObject.SetActive (false);
		} else {
			m_objNewImage.gameObject.SetActive (true);
			LeanTween.scale( m_objNewImage, new Vector3(1.1f, 1.1f, 1f), 1.0f).setLoopPingPong().setEase(LeanTweenType.easeInElastic);
		}
	}

	/// <summary>
	/// [튜토리얼] 터치 가이드 표시하기
	/// </summary>
	void ShowTouchGuide(float fDelay)
	{
		// Builds a new guide object on each call, placed at the play button's local position under
		// the canvas parent; touching it starts the game just like the play button.
		GameObject touchGuide = new GameObject();
		touchGuide.name = "Touch Guide";

		CTouchGuide script = touchGuide.AddComponent<CTouchGuide>();
		script.ShowTouchGuide(m_objPlayButton.transform.localPosition, m_objCanvasParent, fDelay);
		script.SetTouchCallback(OnClicked_Play);
	}
		
	float m_fEventTime = 0.0f;
	/// <summary>
	/// 참 쉬운 액션 방법이군.ㅎ
	/// </summary>
	void ActionPlayButton()
	{
		// Three 0.25 s tweens alternate up and down with shrinking amplitude: scales 1.05, about
		// 0.9667 and about 1.0167 at delays 0, 0.25 and 0.5. A fourth tween settles at 1.0 from
		// 0.75 s, so one pulse lasts 1 s of the 3 s period.
		int nTweenCount = 3;
		float fDuration = 0.75f;
		float fMaxScale = 1.05f;
		float fMinScale = 1.0f;
		float fNextDelay = 0.0f;
		float fDuraionPart = fDuration / (float)nTweenCount;

		bool bAction = true;
		for (int nCnt = 0; nCnt < nTweenCount; nCnt++) {
			float fScaleTerm = ((fMaxScale - fMinScale) / (float)nTweenCount) * ((float)(nTweenCount - nCnt));
			float fTargetScale = fMinScale;
			if (bAction) {
				fTargetScale += fScaleTerm;
			}
			else {
				fTargetScale -= fScaleTerm;
			}
			iTween.ScaleTo(m_objPlayButton, iTween.Hash("scale", new Vector3(fTargetScale, fTargetScale, 1.0f),
				"delay", fNextDelay, "time", fDuraionPart));

			fNextDelay += fDuraionPart;
			bAction = !bAction;
		}

		iTween.ScaleTo(m_objPlayButton, iTween.Hash("scale", new Vector3(fMinScale, fMinScale, 1.0f),
			"delay", fNextDelay, "time", fDuraionPart));
	}

	//공유 완료 CallBack
	void FinishedSharing (eShareResult _result)
	{
	}

	#region CGP Button
	/// <summary>
	/// CGP 버튼 표시 - 랜덤하게 표시
	/// </summary>
	public void ShowCGPButton()
	{
		string strSpritePath = "CGP/icon_birzzle";	//Birzzle
		// The int overload of Random.Range excludes the upper bound, so nType is 0, 1 or 2, and
		// the default branch handles 2.
		int nType = UnityEngine.Random.Range(0, 3);
		switch (nType) {
		case 0:
			strSpritePath = "CGP/icon_birzzle";
			break;
		case 1:
			strSpritePath = "CGP/icon_greenplanet";
			break;
		default:
			strSpritePath = "CGP/icon_fever";
			break;
		}

        m_uiBtnCGP.GetComponent<Image>().sprite = Resources.Load(strSpritePath, typeof(Sprite)) as Sprite;
	}
	#endregion

    #region HighScore
    /// <summary>
    /// 최고점수 화면 표시
    /// </summary>
    public bool ShowHighScore()
    {
        // Returns false and shows the mountain when there is no history, when no entry matches the
        // current skin, when the matching entry's skin id is -1, or when its saved picture file is
        // missing.
        List<CHistoryManager.History> historyList = CHistoryManager.Instance.GetHistoryList();
        
        if ( historyList == null || historyList.Count == 0 )
        {
            m_objMountain.SetActive(true);
            return false;
        }

        CHistoryManager.History history = null;
        // Only the first entry whose skin id matches the current game skin is used.
        foreach (CHistoryManager.History tempHistory in historyList)
        {
			if(tempHistory.nSkinId != CSingletonGameObj<CSkinManager>.Instance.GetGameSkinId(false))
			{
				continue;
			}

			history = tempHistory;
			break;
        }

        if ((history == null) || (history.nSkinId == -1))
        {
            m_objMountain.SetActive(true);
            return false;
        }
        //텍스쳐를 생성한다
        string strMainFilename = history.GetMainFilename();

        // The texture size follows the screen height against a 1920 reference. For example, a
        // 1280-high screen gives a scale of about 0.667 and a 720 × 314 texture.
        float fScreenScaleValue = Screen.height / 1920.0f;
        int nTextureHeight = (int)(472.0f * fScreenScaleValue);
        int nTextureWidth = (int)(1080.0f * fScreenScaleValue);

        Texture2D texture = new Texture2D(nTextureWidth, nTextureHeight, TextureFormat.ARGB32, false);

		// Keeps only the last path segment and looks the file up under persistentDataPath.
		if (strMainFilename.Contains ("/")) {
			string[] tokens = strMainFilename.Split (new char[] { '/' });
			strMainFilename = tokens [tokens.Length - 1];
		}
        string strFilePath = Application.persistentDataPath + "/" + strMainFilename;
        //해당 파일이 존재하지 않으면.
        if (System.IO.File.Exists(strFilePath) == false)
        {
            m_objMountain.SetActive(true);
            return false;
        }
        //해당 파일을 읽어들인다.
        byte[] bytes = System.IO.File.ReadAllBytes(strFilePath);

        // Create a sprite from the new image
        texture.LoadImage(bytes);
        Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        Sprite oldSprite = m_sprHighScore.sprite;
        m_sprHighScore.sprite = newSprite;

        // Scales the new sprite so its height matches the old sprite's: if the old one is 4 units
        // tall and the new one 2, the scale is 2.
        float fScaleValue = oldSprite.bounds.size.y / newSprite.bounds.size.y;
        m_sprHighScore.transform.localScale = new Vector3(fScaleValue, fScaleValue, 1.0f);
		m_objMountain.SetActive (false);

        return true;
    }
    #endregion

    #region Button Event

    /// <summary>
    /// 랭킹버튼을 누를 시
    /// </summary>
    public void OnClicked_Ranking()
    {
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		Application.LoadLevel ("Ranking");
    }

    /// <summary>
    /// PLAY버튼을 누를 시
    /// </summary>
    public void OnClicked_Play()
    {
		CMusicManager.Instance.PlayerEffect ("Sounds/button_down");

		StartCoroutine(LoadGame());
    }

	/// <summary>
	/// Shows the loading image and waits for the end of the frame so it can be drawn. The Game
	/// scene then loads asynchronously while this coroutine waits on it.
	/// </summary>
	IEnumerator LoadGame()
	{
		m_objLoading.SetActive(true);
		yield return new WaitForEndOfFrame();
		AsyncOperation async = Application.LoadLevelAsync("Game");
		yield return new WaitForEndOfFrame();
		yield return async;
	}

    /// <summary>
    /// 알림 버튼을 누를 시
    /// </summary>
    public void OnClicekd_Alarm()
    {
        // Toggles both the stored notification state and the icon; SetNativeSize then resizes the
        // button to the new sprite.
        if (CLocalNotification.Instance.IsNotificationOn)
        {
            m_uiBtnAlarm.GetComponent<Image>().sprite = Resources.Load("UI/icon_noti_off", typeof(Sprite)) as Sprite;
            CLocalNotification.Instance.NotificationOnOff(false);
		} else {
            m_uiBtnAlarm.GetComponent<Image>().sprite = Resources.Load("UI/icon_noti_on", typeof(Sprite)) as Sprite;
            CLocalNotification.Instance.NotificationOnOff(true);
        }

		m_uiBtnAlarm.GetComponent<Image>().SetNativeSize();
    }

    public void OnClicked_Sound()
    {
        // SetSoundOnOff stores the new state, so IsSoundOn reads the flipped value afterwards.
        bool bOnOff = !CMusicManager.Instance.IsSoundOn;
        if (bOnOff)
        {
            m_uiBtnSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
            CMusicManager.Instance.SetSoundOnOff(true);
        }
        else
        {
            m_uiBtnSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
            CMusicManager.Instance.SetSoundOnOff(false);
            CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        }

        m_uiBtnSound.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// 테마선택 버튼을 누를 시
    /// </summary>
    public void OnClicked_Theme()
    {
		CMusicManager.Instance.PlayerEffect ("Sounds/ButtonClicked");

		Application.LoadLevel("Shop");
    }

    /// <summary>
    /// 친구들과 공유하기
    /// </summary>
    public void OnClicked_Share()
    {
        //네이티브 플러그인 페이스북 공유하기 시전
		if(NPBinding.Sharing.IsMessagingServiceAvailable())
		{
			SocialShareSheet shareSheet = new SocialShareSheet();
			shareSheet.Text 	= string.Format("My Little Town!! Download NOW for FREE and experience a whole new kind of puzzle game!");
			shareSheet.URL 		= "http://share.example/MLT/FB/MLT_fb.html";

			NPBinding.UI.SetPopoverPointAtLastTouchPosition();
			NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
		}

		//Analytics
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData ( CAnalyticsManager.share, "shareGame", 1 );
    }
		
    /// <summary>
    /// 웹 뷰를 표시한다.
    /// </summary>
	public void ShowOtherGame()
	{
		// Each call makes a new web view object, so the one of the previous call goes.
		WebView webViewPrev = FindObjectOfType<WebView>();
		if (webViewPrev != null) {
			Destroy (webViewPrev.gameObject);
		}
		// Each call gets a fresh full-screen web view with a black background and a close button;
		// the URL carries the system language as a query value.
		GameObject gameWebView = new GameObject ();
		WebView webView = gameWebView.AddComponent<WebView>();
		gameWebView.SetActive (true);

		webView.BackgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		webView.SetFullScreenFrame();

		Debug.Log ("WebView Size" + Screen.width + " " + Screen.height);

		string strURL = string.Format("http://cdn.example/MLT/CGP/cgp.html?lang={0}&game={1}", Application.systemLanguage.ToString(), "mylittletown");
		Debug.Log ("URL : " + strURL);
		webView.LoadRequest (strURL);
		webView.ControlType = eWebviewControlType.CLOSE_BUTTON;
		webView.Show ();

		//Analytics
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData ( CAnalyticsManager.etc, "showCgp", 1 );
	}
    #endregion
}
