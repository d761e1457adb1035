/*
 * Runs one round of a Unity grid-merge game. It builds a 6x6 grid of base cells, enables a small
 * central area, and then enlarges the playable area as the score (shown as population) crosses
 * town-level thresholds. Blocks come from two CBlockGroup trays. Each level change reported
 * through SetBlockLevel flows into UpdateGameStatus, which recounts cells and score, checks the
 * town level, syncs buildings and saves a CPlayBackup snapshot. Update polls CheckGameOver every
 * frame, and m_bOnProcessing holds that check off while a stage is being built, restored or
 * finished. Start either restores a saved board (CheckBackup, ApplyBackup) or runs RestartStage.
 * Ads, shuffles, coin blocks, result screenshots and sharing also hang off this class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using System.IO;

using UnityEngine.UI;

using VoxelBusters.NativePlugins;

/// <summary>
/// Scene controller that owns the grid cells, the score and town level, the per-round tuning
/// values, and the dialogs shown during and after a round.
/// </summary>
public class CGameManager : MonoBehaviour {
    // max grid setting
    public const int MAX_WIDTH = 6; 
    public const int MAX_HEIGHT = 6;

    /// <summary>
    /// Dimensions passed to PrepareBlocks. Many loops below hard-code 6, and
    /// SetMapSizeToCurrentTownLevel caps at 36, so these cannot be changed on their own.
    /// </summary>
    const int m_nMaxWidth = 6;
    const int m_nMaxHeight = 6;

    /// <summary>
    /// Size of the first enabled central area. SetDefaultStageInfo overwrites both values every
    /// stage: 4x4 in tutorial rounds, and 1x1 or 2x2 afterwards.
    /// </summary>
    public int m_nBasicWidth = 4; // default 4
    public int m_nBasicHeight = 4; // default 4, max 6
    /// <summary>
    /// Creation rates for normal and item tray blocks. SetDefaultStageInfo resets them each stage:
    /// 100/0 in the first round, 88/12 afterwards.
    /// </summary>
    public int m_nBlockCreateTypeNormalRate = 80;
    public int m_nBlockCreateTypeItemRate = 20;
    /// <summary>
    /// Shape level handed to block generation. SetDefaultStageInfo sets it to 1, 2 or 3 by play
    /// count.
    /// </summary>
    public int m_nBlockCreateShapeLevel = 3; // default 3

    /// <summary>
    /// Rounds with m_nPlayCount below this value (0 and 1) are tutorial rounds; IsTutorialRound and
    /// the handicap and popup logic all count from it.
    /// </summary>
    const int m_nTutorialStageCount = 2;
    /// <summary>
    /// Reloaded from CTypeDef in InitializeFactor each round, then nudged by a random roll; exposed
    /// through GetHighLevelBlockCreateRate.
    /// </summary>
    int m_nHighLevelBlockCreateRate = 40;

	// Objects
    public Camera m_camMain;
	public CBlockGroup m_clsBlockGroupFirst;
	public CBlockGroup m_clsBlockGroupSecond;
	public CBlock m_clsBlockBase;
	public GameObject m_objParent;
	public GameObject m_objFirstGroup;
	public GameObject m_objSecondGroup;
	public GameObject m_objScoreBoard;
	public GameObject m_objStageClear;
	public GameObject m_objShuffleButton;
	public GameObject m_objShuffleCount;
	public GameObject m_objOptionDialog;
	public GameObject m_objGameOverDialog;
	public GameObject m_objEndTutorialDialog;
	public GameObject m_objShuffleText;

	public GameObject m_objTownLevelUp;
	public GameObject m_objBestScore;
	public GameObject m_objOptionButton;
	/// <summary>
	/// Created lazily by InitCoinInfo, only when coins are enabled; other code null-checks it.
	/// </summary>
	GameObject m_objCoinView;
	public AudioSource m_asTownLevelUp;
	public GameObject m_objSound;
	public GameObject m_objGameResultScoreGroup;
	public GameObject m_objTutorialParent;
	public GameObject m_uiBestText;
	public GameObject m_objPadImage;
	public CBuildingManager m_clsBuildingManager;
    public GameObject m_objLoadingDialog;
    public GameObject m_objCaptureResult;
    public GameObject m_objCaptureBack;
    public GameObject m_objCapture;
    public AudioSource m_asCaptureSound;

    public GameObject m_objBtnShare;

    // Floating objects
    public List<GameObject> m_listFloatingObj;

    // Localization texts
    public GameObject m_objTextScorePopulation;

    public GameObject m_objTextPauseTitle;
    public GameObject m_objTextPauseHome;
    public GameObject m_objTextPauseRetry;
    public GameObject m_objTextPauseSound;

    public GameObject m_objTextEndTutorialTitle;
    public GameObject m_objTextEndTutorialDesc;
    public GameObject m_objTextEndTutorialOk;

    /// <summary>
    /// The two lists are parallel and row-major: index = x + y * m_nWidth. PrepareBlocks fills
    /// both, and GetBlockObject relies on that order.
    /// </summary>
    List<GameObject> m_objListBaseBlock;
	List<CBlock> m_clsListBaseBlock;
	/// <summary>
	/// Reused buffer returned by GetTargetedBlock.
	/// </summary>
	List<GameObject> m_objListTarget;
	GameObject m_objTutorial;
    GameObject m_objShuffleTutorialDialog;

	int m_nTotalCount;
	/// <summary>
	/// m_nWidth and m_nHeight are set by PrepareBlocks; m_nTotalCount is their product and bounds
	/// the loop in UpdateBlockStatus.
	/// </summary>
	int m_nWidth;
	int m_nHeight;
	/// <summary>
	/// Highest level reached per CBlock.Property, indexed by the property cast to int. It is
	/// allocated in Start and zeroed by ResetMaxLevel.
	/// </summary>
	int[] m_nMaxLevel;
    
	/// <summary>
	/// Set when a shuffle ad starts and cleared only if that ad is skipped. With zero shuffles left
	/// it switches the shuffle button to its disabled state.
	/// </summary>
	bool m_bWatchShuffleAd;
	bool m_bWatchBonusItemAd;
	int m_nTotalScore;
    /// <summary>
    /// Cached counts from UpdateBlockStatus, also bumped directly by PlusBlock. GetEmptyBlockCount
    /// and CheckGameOver read these caches, not the grid.
    /// </summary>
    int m_nEnableBlockCount;
    int m_nEmptyBlockCount;
	int m_nShuffleCount;
	/// <summary>
	/// Read from PlayerPrefs "PrevUsedShuffle" in InitializeFactor: 0 gives false. SaveGameResult
	/// writes 0 when a round ended with shuffles left or was a tutorial, and 1 otherwise.
	/// </summary>
	bool m_bPrevUsedShuffle;
    /// <summary>
    /// Limits the shuffle tutorial dialog to one showing per round.
    /// </summary>
    bool m_bShowShuffleTutorial;
    
    public int m_nBlockCreateTypeRareRate;
    /// <summary>
    /// Path of the share image from the last capture. It is empty when the round did not reach a
    /// top score.
    /// </summary>
    string m_strLastFilePath = string.Empty;
    public string m_strClearInfo;
    public int m_nPlayCount = 0;
	/// <summary>
	/// Handicap budgets rolled in InitializeFactor and spent one at a time by SetUseHandicap.
	/// </summary>
	int m_nNewbieHandicapCount = 0;
	int m_nForturnHandicapCount = 0;
	int m_nTutorialStep = 0;
	int m_nPlayTurn = 0;
	/// <summary>
	/// Turns left before PlusPlayTurn places a coin block. m_bExistCoinBlock stops a second coin
	/// block while one is on the board.
	/// </summary>
	int m_nRemainCoinCreateTurn = 0;
	bool m_bExistCoinBlock = false;
    int m_nMyBestScore = 0;
	/// <summary>
	/// LeanTween id of the shuffle-button pulse; -1 means no pulse has been started yet.
	/// </summary>
	int m_nShuffleTweenId = -1;

	int m_nTownLevel = 0;
	bool m_bIsTutorialRound = false;
	bool m_bShuffleAlert = false;

	/// <summary>
	/// True from the moment a town level-up or level-jump dialog is scheduled until
	/// CloseTownLevelUp succeeds. While set, CheckTownLevel does nothing unless forced.
	/// </summary>
	bool m_bWaitTownLevelUp = false;

	/// <summary>
	/// Town table keyed by level 0 to 13, filled by InitTownInfos. The lookup helpers index it
	/// directly, so a level outside that range throws KeyNotFoundException.
	/// </summary>
	Dictionary<int, TownInfo> m_townInfos;
	/// <summary>
	/// Ad-earned extra cells. They add to the table map size in SetMapSizeToCurrentTownLevel and
	/// reset each round.
	/// </summary>
	int m_nBonusFieldCount = 0;
	int m_nBonusCoinCount = 0;

	/// <summary>
	/// Guard so that only one CheckBlockGroup coroutine loops at a time, although SetBlockLevel
	/// starts one on every call.
	/// </summary>
	bool m_bCheckingBlockGroup = false;
	/// <summary>
	/// True while a stage is being built, restored, retried or ended. CheckGameOver returns early
	/// and IsGamePaused reports true while it is set.
	/// </summary>
	bool m_bOnProcessing = false;

	public bool IsOnMoving { get; set; }

	/// <summary>
	/// Cell pitch (cell size plus a 0.16 gap), computed in PrepareBlocks from the template cell.
	/// </summary>
	Vector2 m_vecBlock = Vector2.zero;
	/// <summary>
	/// Static cache for GetBlockSize; Vector2.zero means not measured yet.
	/// </summary>
	static Vector2 m_vecBlockSize = Vector2.zero;


	/// <summary>
	/// The lists are created here, before Start, so PrepareBlocks and every loop over them see
	/// non-null lists.
	/// </summary>
	void Awake(){
		m_objListBaseBlock = new List<GameObject>();
		m_clsListBaseBlock = new List<CBlock>();
		m_objListTarget = new List<GameObject>();
	}

    /// <summary>
    /// Applies the current language's strings and font to the fixed labels. The end-tutorial
    /// description is a plain UI Text, so its text and font are set separately.
    /// </summary>
    void InitLocalizationText() {

        m_objTextScorePopulation.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_POPULATION"), CLocalizationManager.Instance.GetFont());

        m_objTextPauseTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_PAUSED"), CLocalizationManager.Instance.GetFont());
        m_objTextPauseHome.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HOME"), CLocalizationManager.Instance.GetFont());
        m_objTextPauseRetry.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RETRY"), CLocalizationManager.Instance.GetFont());
        m_objTextPauseSound.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SOUND"), CLocalizationManager.Instance.GetFont());

        m_objTextEndTutorialTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_END_TUTORIAL_TITLE"), CLocalizationManager.Instance.GetFont());

        m_objTextEndTutorialDesc.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_END_TUTORIAL_DESC");
        m_objTextEndTutorialDesc.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();

        m_objTextEndTutorialOk.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_END_TUTORIAL_OK"), CLocalizationManager.Instance.GetFont());
    }

    /// <summary>
    /// Called with false when the app returns to the foreground; only then does it ask
    /// CLocalNotification to create a notification.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        Debug.Log("OnApplicationPause " + pauseStatus);
        if(pauseStatus == false) {
            // Resume
            CLocalNotification.Instance.CreateNotification();
        }
    }

    /// <summary>
    /// Matches the sound icon to the saved sound state. Skin id 2 also starts its own looping
    /// background track.
    /// </summary>
    void InitSound() {
        if(CMusicManager.Instance.IsSoundOn == true) {
            m_objSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
            m_objSound.GetComponent<Image>().SetNativeSize();
        }
        else {
            m_objSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
            m_objSound.GetComponent<Image>().SetNativeSize();
        }

        if(CSingletonGameObj<CSkinManager>.Instance.GetGameSkinId(false) == 2) {
            CMusicManager.Instance.PlayerBGM("Sounds/JingleBell", true);
        }
    }

	// Use this for initialization
	void Start () {
        // Set-up order matters: the town table must exist before CheckBackup or RestartStage read
        // town levels, and the play count must be loaded before either decides whether this is a
        // tutorial round.
        CAdManager.Instance.Initialize();
        InitTownInfos();
        InitCoinInfo();
		m_nPlayCount = PlayerPrefs.GetInt("PlayCount");
        if(m_nPlayCount == 0) {
            CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.playStep, "showGame");
        }
		// Nothing is on the board yet, so this only initialises the score board and best-score
		// label.
		UpdateScorePoint();

		m_objStageClear.SetActive(false);
        m_objGameOverDialog.SetActive(false);
		m_objTownLevelUp.SetActive(false);

		// Allocated before Update starts polling CheckGameOver, which reads it through
		// IsLevelExist.
		m_nMaxLevel = new int[6];
		
		// A restored board skips RestartStage entirely. A new stage starts with bStart true, so no
		// one-second wait.
		if(CheckBackup() == false) {
			StartCoroutine(RestartStage(true));
        }

        InitLocalizationText();
        InitSound();
	}

	public int GetHighLevelBlockCreateRate() {
		return m_nHighLevelBlockCreateRate;
	}

	/// <summary>
	/// Builds the coin counter once under the tutorial parent and hands it to CCoinManager; does
	/// nothing when coins are disabled.
	/// </summary>
	void InitCoinInfo(){
		if(CTypeDef.Instance.m_bUseCoin == false) {
			return;
		}
		if(m_objCoinView == null) {
			GameObject objPrefab = Resources.Load("Prefabs/CoinView") as GameObject;
			m_objCoinView = Instantiate(objPrefab) as GameObject;
			m_objCoinView.transform.SetParent(m_objTutorialParent.transform);
			m_objCoinView.transform.localPosition = new Vector3(270, 871, 0);
			m_objCoinView.transform.localScale = new Vector3(1, 1, 1);
		}
		m_objCoinView.SetActive(true);
		CCoinManager.Instance.SetCoinView(m_objCoinView);
	}

	/// <summary>
	/// Arguments are level, name, minimum population, free shuffles, map size in cells, ad field
	/// bonus and ad shuffle bonus. For example, reaching 2500 population gives level 3 with 16
	/// cells and one free shuffle. In this table every ad field bonus is 0, and levels 4, 6, 8, 10
	/// and 12 offer one shuffle for an ad, so GetTownAdBonusTypeAtLevel yields only Shuffle or None
	/// here.
	/// </summary>
	void InitTownInfos(){
		if(m_townInfos != null) {
			m_townInfos.Clear();
		}
		else {
			m_townInfos = new Dictionary<int, TownInfo>();
		}
		m_townInfos.Add(0, new TownInfo(0, "WILDLAND", 0, 0, 12, 0, 0));
		m_townInfos.Add(1, new TownInfo(1, "TINY VILLAGE", 250, 0, 13, 0, 0));
		m_townInfos.Add(2, new TownInfo(2, "LITTLE VILLAGE", 1000, 0, 15, 0, 0));
		m_townInfos.Add(3, new TownInfo(3, "MIDDLE VILLAGE", 2500, 1, 16, 0, 0));

		m_townInfos.Add(4, new TownInfo(4, "NEAT TOWN", 10000, 0, 18, 0, 1));
		m_townInfos.Add(5, new TownInfo(5, "TINY TOWN", 25000, 1, 19, 0, 0));
		m_townInfos.Add(6, new TownInfo(6, "LITTLE TOWN", 100000, 0, 21, 0, 1));
		m_townInfos.Add(7, new TownInfo(7, "MIDDLE TOWN", 250000, 1, 22, 0, 0));

		m_townInfos.Add(8, new TownInfo(8, "BIG TOWN", 1000000, 0, 24, 0, 1));
		m_townInfos.Add(9, new TownInfo(9, "METROPOLIS", 2500000, 1, 25, 0, 0));
		m_townInfos.Add(10, new TownInfo(10, "MEGACITY", 10000000, 0, 27, 0, 1));
		m_townInfos.Add(11, new TownInfo(11, "MEGALOPOLIS", 25000000, 1, 28, 0, 0));

		m_townInfos.Add(12, new TownInfo(12, "ECUMENOPOLIS", 100000000, 0, 30, 0, 1));
		m_townInfos.Add(13, new TownInfo(13, "WORLD", 999999999, 1, 32, 0, 0));
	}

	public int GetTownLevel() {
		return m_nTownLevel;
	}

	public bool IsWaitTownLevelUp() {
		return m_bWaitTownLevelUp;
	}

	public void PlusTutorialStep() {
		m_nTutorialStep++;
	}

	/// <summary>
	/// Counts a turn. With coins enabled it also counts down m_nRemainCoinCreateTurn; at zero, with
	/// no coin block present and outside tutorials, a coin block is tried. If no empty cell exists,
	/// the countdown stays at zero and the next turn tries again.
	/// </summary>
	public void PlusPlayTurn() {
		m_nPlayTurn++;

		if(CTypeDef.Instance.m_bUseCoin == false) {
			return;
		}

		if(m_nRemainCoinCreateTurn > 0) {
			m_nRemainCoinCreateTurn--;
		}
		if(m_nRemainCoinCreateTurn == 0 && m_bExistCoinBlock == false) {
			if(IsTutorialRound() == false) {
				CreateCoinBlock();
			}
		}
	}

	public int GetPlayTurn() {
		return m_nPlayTurn;
	}

	/// <summary>
	/// During tutorials the stage number is the play count itself, 0 or 1.
	/// </summary>
	public void GetTutorialInfo(out int nTutorialStageNo, out int nTutorialStep) {
		nTutorialStageNo = m_nPlayCount;
		nTutorialStep= m_nTutorialStep;
	}

	/// <summary>
	/// Rolls this round's difficulty and resets per-round state. RestartStage and ApplyBackup both
	/// call it, so a restored board also gets fresh rolls.
	/// </summary>
	void InitializeFactor() {
		m_bIsTutorialRound = IsTutorialRound();
        m_nHighLevelBlockCreateRate = CTypeDef.Instance.m_nHighLevelBlockCreateRate;
        if (m_bIsTutorialRound)
        {
			// The tutorial gets 999 newbie handicaps and none from the fortune pool.
			m_nNewbieHandicapCount = 999;
			m_nForturnHandicapCount = 0;
		}
		else {

			int randomValue = 0;
			// The first two rounds after the tutorial (play counts 2 and 3) get fixed budgets of 8
			// and 4. The random rolls below apply only from play count 4 onward.
			if(m_nPlayCount - m_nTutorialStageCount == 0) {
				m_nNewbieHandicapCount = 8;
			}
			else if(m_nPlayCount - m_nTutorialStageCount == 1) {
				m_nNewbieHandicapCount = 4;
			}
			else {
				// With a best score under 20000 the chance of 1 to 5 handicaps is 50%, plus 33% of
				// the remaining 50% through the next branch, about 66.5% in all. Under 50000 it is
				// 33%.
				if(CHistoryManager.Instance.GetBestScore() < 20000 && UnityEngine.Random.Range(0, 100) < 50) {
					m_nNewbieHandicapCount = UnityEngine.Random.Range(1, 6);
				}
				else if(CHistoryManager.Instance.GetBestScore() < 50000 && UnityEngine.Random.Range(0, 100) < 33) {
					m_nNewbieHandicapCount = UnityEngine.Random.Range(1, 6);
				}
				else {
					m_nNewbieHandicapCount = 0;
				}

				// Fortune roll on 0 to 99: under 2 gives 7, 2 to 6 gives 4, 7 to 14 gives 3, 15 to
				// 24 gives 2, 25 to 49 gives 1, and the remaining 50% gives none.
				randomValue = UnityEngine.Random.Range(0, 100);
				if(randomValue < 2) {
					m_nForturnHandicapCount = 7;
				}
				else if(randomValue < 7) {
					m_nForturnHandicapCount = 4;
				}
				else if(randomValue < 15) {
					m_nForturnHandicapCount = 3;
				}
				else if(randomValue < 25) {
					m_nForturnHandicapCount = 2;
				}
				else if(randomValue < 50) {
					m_nForturnHandicapCount = 1;
				}
				else {
					m_nForturnHandicapCount = 0;
				}

				// Rate roll: 5% add 7, 15% add 5, 30% add 2, 20% subtract 5, and the last 30% keep
				// the CTypeDef value.
				randomValue = UnityEngine.Random.Range(0, 100);
				if(randomValue < 5) {
					m_nHighLevelBlockCreateRate += 7;
				}
				else if(randomValue < 20) {
					m_nHighLevelBlockCreateRate += 5;
				}
				else if(randomValue < 50) {
					m_nHighLevelBlockCreateRate += 2;
				}
				else if(randomValue < 70) {
					m_nHighLevelBlockCreateRate -= 5;
				}
			}

			Debug.Log("Handicap : " + m_nNewbieHandicapCount + " / " + m_nForturnHandicapCount);

		}

		Debug.Log("Play Count : " + m_nPlayCount);
		m_nTownLevel = 0;
		m_nTutorialStep = 0;
		m_nPlayTurn = 0;
		m_nBonusFieldCount = 0;
		m_nBonusCoinCount = 0;


		m_bWatchShuffleAd = false;
		m_nShuffleCount = 0;
		m_bWatchBonusItemAd = false;
		m_bShuffleAlert = false;
		m_bWaitTownLevelUp = false;
        m_bShowShuffleTutorial = false;

		// First coin block appears after 0 to 25 turns.
		m_nRemainCoinCreateTurn = GetNextCoinCreateTurn();
		m_bExistCoinBlock = false;
		if(CTypeDef.Instance.m_bUseCoin == true) {
			CCoinManager.Instance.ResetGameCoin();
		}
        if(PlayerPrefs.GetInt("PrevUsedShuffle") == 0) {
			m_bPrevUsedShuffle = false;
		}
		else {
			m_bPrevUsedShuffle = true;
		}
		UpdateShuffleText();

        // Must run before RestartStage calls EnableBlock, which reads the basic width and height
        // set here.
        SetDefaultStageInfo();
	}

    /// <summary>
    /// Builds a fresh stage. The order is: roll factors, build all 36 cells, enable the centre,
    /// count cells, grow to the level-0 map size, place starting blocks, fill the trays, then save.
    /// </summary>
    IEnumerator RestartStage(bool bStart = false) {

        m_bOnProcessing = true;
			
		InitializeFactor();

		StopShuffleAlert();
		if(bStart == false) {
			// On a retry this one-second wait matches the one-second delayed Destroy of the old
			// cells in InitializeStage.
			yield return new WaitForSeconds(1f);
		}

        // Skin id 0 means no skin applied yet, so the game skin is applied now.
        if(CSingletonGameObj<CSkinManager>.Instance.SkinId == 0) {
            CSingletonGameObj<CSkinManager>.Instance.ApplySkin(CSingletonGameObj<CSkinManager>.Instance.GetGameSkinId(true));
        }

        // PrepareBlocks appends to the cell lists, so callers must have cleared them first, as
        // InitializeStage and ApplyBackup do.
        PrepareBlocks(m_nMaxWidth, m_nMaxHeight);
		EnableBlock(m_nBasicWidth, m_nBasicHeight);
		// Refreshes m_nEnableBlockCount, which SetMapSizeToCurrentTownLevel compares against its
		// target.
		UpdateBlockStatus();

		// At town level 0 the target is 12 cells. A 2x2 start therefore gets 8 cells added by
		// PlusBlock, while the 4x4 tutorial area already exceeds it.
		SetMapSizeToCurrentTownLevel();

		GeneratingInitialBlocks();
		if(IsTutorialRound()) {
			PrepareTutorial();
        }
        else if(CTypeDef.Instance.m_bUseLevelJumpItem && CItemManager.Instance.IsHaveItem()) {
			StartCoroutine(ShowLevelJumpItem());
		}

		m_objStageClear.SetActive(false);
        
        m_clsBlockGroupFirst.Refresh(true, false);
        m_clsBlockGroupSecond.Refresh(true, false);

        ShowEndTutorialPopup();

        SaveBackup();

        m_bOnProcessing = false;
	}

    /// <summary>
    /// Shows the end-of-tutorial dialog only on the first non-tutorial round (play count 2).
    /// </summary>
    void ShowEndTutorialPopup() {
        if(m_nPlayCount - m_nTutorialStageCount == 0) {
            m_objEndTutorialDialog.SetActive(true);
            CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.playStep, "normalStage");
        }
    }

    public void CloseEndTutorialPopup() {
        CMusicManager.Instance.PlayerEffect("Sounds/button_down");
        m_objEndTutorialDialog.SetActive(false);
    }

	/// <summary>
	/// True when any property's highest level is at least nLevel.
	/// </summary>
	bool IsLevelExist(int nLevel) {
	
		for(int i = 0 ; i < m_nMaxLevel.Length ; i++) {
			if(nLevel <= m_nMaxLevel[i]) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Polled from Update every frame. Tutorial round 0 ends once any level 3 exists, and round 1
	/// once a level 5 exists. Otherwise the round ends when the cached empty count is zero and no
	/// cell is merging or moving.
	/// </summary>
	void CheckGameOver() {
        bool bProcessGameOver = false;

        if(m_bOnProcessing == true) {
            return;
        }

		switch(m_nPlayCount) {
		    case 0:
			    if(IsLevelExist(3))
			    {
				    bProcessGameOver = true;
			    }
			    break;
		    case 1:
			    if(IsLevelExist(5))
			    {
				    bProcessGameOver = true;
			    }
			    break;
		    default:
			    break;
		}

        if(bProcessGameOver == false) {
		    if(GetEmptyBlockCount() == 0 && IsExistActiveBlock() == false) {
                bProcessGameOver = true;
            }
		}

        if(bProcessGameOver == true){
            // Set before the coroutine starts so the following frames do not start a second
            // game-over sequence.
            m_bOnProcessing = true;
			StartCoroutine(ProcessGameOver());
		}
	}

    /// <summary>
    /// Reports the score, records the shuffle flag for the next round, and bumps the persisted play
    /// count before analytics. The play-count event is sent only for the first nine rounds and then
    /// every tenth.
    /// </summary>
    void SaveGameResult() {
        CAchievementManager.Instance.ReportScore(m_nTotalScore);

        if(m_nShuffleCount > 0 || IsTutorialRound()) {
            PlayerPrefs.SetInt("PrevUsedShuffle", 0);
        }
        else {
            PlayerPrefs.SetInt("PrevUsedShuffle", 1);
        }

        m_nPlayCount++;
        PlayerPrefs.SetInt("PlayCount", m_nPlayCount);

        CAchievementManager.Instance.ReportAchievementProgress(CAchievementManager.AchievementType.PlayCount, m_nPlayCount);

        // analytics
        CAnalyticsManager.Instance.PrepareEventData("gamePlay");
        if(m_nPlayCount < 10 || m_nPlayCount % 10 == 0) {
            CAnalyticsManager.Instance.SetEventData(CAnalyticsManager.gamePlay, string.Format("playCount_{0}", m_nPlayCount));
        }
        CAnalyticsManager.Instance.SetEventData(CAnalyticsManager.gamePlay, string.Format("townLevel_{0}", m_nTownLevel));
        CAnalyticsManager.Instance.UpdateEventData(CAnalyticsManager.gamePlay);
        
        // Only top scores get a screenshot. CaptureImage also shows the game over dialog; other
        // scores show it, and share, without a picture.
        if(CHistoryManager.Instance.IsTopScore(m_nTotalScore)){
            StartCoroutine(CaptureImage(m_nTotalScore));
        }
        else {
            m_strLastFilePath = string.Empty;
            ShowGameOver(null);
        }
    }

	/// <summary>
	/// True when the tray's shape fits somewhere on the board. Single blocks and item blocks count
	/// as fitting without a scan. Otherwise each enabled empty cell is tried as an anchor and the
	/// shape's other cells are checked by offset; for example, Triple_LT at (x, y) also needs (x+1,
	/// y) and (x, y+1). Returns at the first fit.
	/// </summary>
	bool CheckSpaceAvailable(CBlockGroup clsBlockGroup) {
		bool bResult = false;
		CBlockGroup.BlockType type = clsBlockGroup.GetBlockType();
		if(type == CBlockGroup.BlockType.Single || clsBlockGroup.IsItemBlock == true) {
			return true;
		}
		for(int y = 0 ; y < 6 ; y++) {
			for(int x = 0 ; x < 6 ; x++) {
				if(GetBlock(x, y).IsEnabled == false || GetBlock(x, y).IsEmpty == false) {
					continue;
				}
				switch(type) {
				case CBlockGroup.BlockType.Double_Diagonal_L:
					if(GetBlock(x + 1, y + 1) != null && GetBlock(x + 1, y + 1).IsEnabled && GetBlock(x + 1, y + 1).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Double_Diagonal_R:
					if(GetBlock(x - 1, y + 1) != null && GetBlock(x - 1, y + 1).IsEnabled && GetBlock(x - 1, y + 1).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Double_Horizontal:
					if(GetBlock(x + 1, y) != null && GetBlock(x + 1, y).IsEnabled && GetBlock(x + 1, y).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Double_Vertical:
					if(GetBlock(x, y + 1) != null && GetBlock(x, y + 1).IsEnabled && GetBlock(x, y + 1).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Triple_LT:
					if(GetBlock(x + 1, y) != null && GetBlock(x + 1, y).IsEnabled && GetBlock(x + 1, y).IsEmpty &&
					   GetBlock(x, y + 1) != null && GetBlock(x, y + 1).IsEnabled && GetBlock(x, y + 1).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Triple_RT:
					if(GetBlock(x - 1, y) != null && GetBlock(x - 1, y).IsEnabled && GetBlock(x - 1, y).IsEmpty &&
					   GetBlock(x, y + 1) != null && GetBlock(x, y + 1).IsEnabled && GetBlock(x, y + 1).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Triple_LB:
					if(GetBlock(x, y - 1) != null && GetBlock(x, y - 1).IsEnabled && GetBlock(x, y - 1).IsEmpty &&
					   GetBlock(x + 1, y) != null && GetBlock(x + 1, y).IsEnabled && GetBlock(x + 1, y).IsEmpty) {
						bResult = true;
					}
					break;
				case CBlockGroup.BlockType.Triple_RB:
					if(GetBlock(x, y - 1) != null && GetBlock(x, y - 1).IsEnabled && GetBlock(x, y - 1).IsEmpty &&
					   GetBlock(x - 1, y) != null && GetBlock(x - 1, y).IsEnabled && GetBlock(x - 1, y).IsEmpty) {
						bResult = true;
					}
					break;
                default:
                    break;
				}

				if(bResult == true) {
					return bResult;
				}
			}
		}
		return bResult;
	}

	/// <summary>
	/// sprCapture is null when the score was not a top score. The rank is looked up from history
	/// before the result dialog is filled.
	/// </summary>
	void ShowGameOver(Sprite sprCapture) {
        Debug.Log("ShowGameOver");
		if(m_objTutorial) {
			m_objTutorial.SetActive(false);
		}
        m_objGameOverDialog.SetActive(true);
        m_objBtnShare.SetActive(true);

		int nHistoryInde = CHistoryManager.Instance.GetRank(GetTotalScorePoint());

		m_objGameOverDialog.GetComponent<CGameOverDialog>().ShowResult(m_nMyBestScore, GetTotalScorePoint(), m_nTownLevel, nHistoryInde, sprCapture, m_bIsTutorialRound);

        // Fades the dialog in from alpha 0 over 0.4 s.
        iTween.FadeFrom(m_objGameOverDialog, iTween.Hash("alpha", 0f, "amount", 1f, "time", 0.4f));
	}

	void ShowStageClear() {
		m_objStageClear.SetActive(true);
		m_objStageClear.GetComponentInChildren<Text>().text = "Stage Clear !!!";

		iTween.FadeFrom(m_objStageClear, iTween.Hash("alpha", 0.0f, "amount", 1f, "time", 0.4f));
	}

    /// <summary>
    /// True if any base cell is merging or moving. Game over, level-up popups and tray checks wait
    /// on this.
    /// </summary>
    bool IsExistActiveBlock() {
        foreach(GameObject objBlock in m_objListBaseBlock) {
            CBlock clsBlock = objBlock.GetComponent<CBlock>();
            if(clsBlock != null) {
                if(clsBlock.IsMerging == true || clsBlock.IsMoving == true) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the level-jump dialog with level -1, which ApplyTownLevelUpBonus uses to recognise it.
    /// The 0.1 s wait lets RestartStage finish and clear m_bOnProcessing first. The item is
    /// consumed when the dialog opens.
    /// </summary>
    IEnumerator ShowLevelJumpItem() {
        Debug.Log("ShowLevelJumpItem " + m_nTownLevel);

		m_bWaitTownLevelUp = true;

		yield return new WaitForSeconds(0.1f);

		if(m_bOnProcessing == false) {

		    // current town info
            int nTownPopuration = GetTotalScorePoint();
			m_objTownLevelUp.SetActive(true);
			m_objTownLevelUp.GetComponent<CTownLevelupDialog>().SetTownInfo(-1, nTownPopuration, 0, 0, CTypeDef.BonusType.None, 0);
			CItemManager.Instance.UseItem();

			yield return new WaitForSeconds(0.5f);

            Graphic[] items = m_objTownLevelUp.GetComponents<Graphic>();

			// Each Graphic's colour alpha is set to 0 and then cross-faded to 1 over 10 s,
			// ignoring time scale.
			foreach(Graphic item in items) {
				Color clrCurrent = item.color;
				item.color = new Color(clrCurrent.r, clrCurrent.g, clrCurrent.b, 0f);

				item.CrossFadeAlpha(1f, 10f, true);
            }
		}
	}

	/// <summary>
	/// Waits for all cell motion to stop plus 0.5 s, then fills the level-up dialog for nTownLevel.
	/// Cumulative mode sums bonuses from level 1 up. For example, at level 5 it gives 19 - 12 = 7
	/// extra cells, 2 free shuffles (levels 3 and 5) and a 1-shuffle ad bonus (level 4).
	/// </summary>
	IEnumerator ShowTownLevelUp(int nTownLevel, bool bCumulative = false) {
        Debug.Log("ShowTownLevelUp " + nTownLevel);

        CAchievementManager.Instance.ReportAchievementProgress(CAchievementManager.AchievementType.TownLevel, nTownLevel);

		m_bWaitTownLevelUp = true;
		m_bWatchBonusItemAd = false;

		yield return new WaitForSeconds(0.1f);

		if(m_bOnProcessing == false) {
			while(IsExistActiveBlock() == true) {
				yield return new WaitForSeconds(0.1f);
			}


			// wait till actives stable
			yield return new WaitForSeconds(0.5f);

			// next town info
            int nTownPopuration = GetTownPopulationAtLevel(nTownLevel);
			int nExtraMapSize = 0;
			int nBonusShuffle = 0;
			CTypeDef.BonusType bonusType = CTypeDef.BonusType.None;
			int nBonusCount = 0;
			if(bCumulative == true) {
				nExtraMapSize = GetTownMapSizeAtLevel(nTownLevel) - GetTownMapSizeAtLevel(0);
				nBonusShuffle = 0;
				bonusType = CTypeDef.BonusType.None;
				nBonusCount = 0;
				for(int i = 1 ; i <= nTownLevel ; i++) {
					nBonusShuffle += GetBonusShuffleCountAtLevel(i);

					// The shuffle ad bonuses of the crossed levels are summed.
					if(GetTownAdBonusTypeAtLevel(i) == CTypeDef.BonusType.Shuffle) {
						bonusType = CTypeDef.BonusType.Shuffle;
						nBonusCount += GetTownAdBonusCountAtLevel(i);
					}
				}
			}
            else {
        		nExtraMapSize = GetExtraMapSizeAtLevel(nTownLevel);
				nBonusShuffle = GetBonusShuffleCountAtLevel(nTownLevel);
				bonusType = GetTownAdBonusTypeAtLevel(nTownLevel);
				nBonusCount = GetTownAdBonusCountAtLevel(nTownLevel);
				// With coins enabled and no table bonus, there is a one-in-three chance of a coin
				// ad bonus of 100 + (level - 1) * 20, which is 140 at level 3.
				if(CTypeDef.Instance.m_bUseCoin == true && bonusType == CTypeDef.BonusType.None && UnityEngine.Random.Range(0, 3) == 0) {
					bonusType = CTypeDef.BonusType.Coin;
					nBonusCount = 100 + ((nTownLevel - 1) * 20);
				}
			}
			m_objTownLevelUp.SetActive(true);
			m_objTownLevelUp.GetComponent<CTownLevelupDialog>().SetTownInfo(nTownLevel, nTownPopuration, nExtraMapSize, nBonusShuffle, bonusType, nBonusCount);
			m_asTownLevelUp.Play();
            
			yield return new WaitForSeconds(0.5f);
			
			Graphic[] items = m_objTownLevelUp.GetComponents<Graphic>();

			foreach(Graphic item in items) {
				Color clrCurrent = item.color;
				item.color = new Color(clrCurrent.r, clrCurrent.g, clrCurrent.b, 0f);
				
				item.CrossFadeAlpha(1f, 10f, true);
            }
		}
	}

	/// <summary>
	/// Only acts while a level-up dialog is pending. If the dialog's CloseDialog does not report
	/// success, the wait flag stays set and no bonus is applied.
	/// </summary>
	public void CloseTownLevelUp() {
		if(m_bWaitTownLevelUp == false) {
			return;
		}

		bool bResult = m_objTownLevelUp.GetComponent<CTownLevelupDialog>().CloseDialog();
		if(bResult == true) {
			m_bWaitTownLevelUp = false;
			StartCoroutine(ApplyTownLevelUpBonus(0.5f));
		}

	}

	/// <summary>
	/// After fDelay, raises the town level by at most one step. Then it applies the free shuffles,
	/// the ad bonus (only when the ad was watched), coins, and the new map size, and saves.
	/// </summary>
	IEnumerator ApplyTownLevelUpBonus(float fDelay = 0.5f) {
		yield return new WaitForSeconds(fDelay);

		// update town level
		bool bLevelJumpItemPopup = (m_objTownLevelUp.GetComponent<CTownLevelupDialog>().GetTownLevel() == -1);
		if(m_nTownLevel < GetTownLevelAtPopulation(GetTotalScorePoint())) {
			m_nTownLevel++;
		}

		int nAdBounsShuffleCount = m_objTownLevelUp.GetComponent<CTownLevelupDialog>().GetBonusSuffleCount();

		bool bPaidVersion = false;

		if(m_bWatchBonusItemAd == true || bPaidVersion == true) {
			CTypeDef.BonusType bonusType = m_objTownLevelUp.GetComponent<CTownLevelupDialog>().GetAdBonusType();
			int nBonusCount = m_objTownLevelUp.GetComponent<CTownLevelupDialog>().GetAdBonusCount();
			switch(bonusType) {
			case CTypeDef.BonusType.Field:
				m_nBonusFieldCount += nBonusCount;
				break;
			case CTypeDef.BonusType.Shuffle:
				nAdBounsShuffleCount += nBonusCount;
				break;
			case CTypeDef.BonusType.Coin:
				m_nBonusCoinCount += nBonusCount;
				break;
            default:
                break;
			}
		}
		else {
			// Coin bonus is cleared when the ad was not watched, so no coins are paid below.
			m_nBonusCoinCount = 0;
		}

		if(m_nBonusCoinCount > 0) {
			CMusicManager.Instance.PlayerEffect("Sounds/AddCoin");
			CCoinManager.Instance.AddCoin(m_nBonusCoinCount, false, true, 1.5f);
			CCoinManager.Instance.ActionEarnCoin(new Vector3(0f, 0f, 0f), m_nBonusCoinCount);
            CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.receiveCoins, "gameAdCoin", m_nBonusCoinCount);

            CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.adImpressions, "levelUpCoin");
			m_nBonusCoinCount = 0;
		}
		SetMapSizeToCurrentTownLevel();

		// Delay 0, so the shuffles land in the same frame and PlusShuffle saves again.
		StartCoroutine(PlusShuffle(nAdBounsShuffleCount, 0.0f));

		CCoinManager.Instance.DecreaseNeedShowBonusCoinTiming(true, 10);
		CCoinManager.Instance.DecreaseNeedShowBonusCoinTiming(false, 10);

		SaveBackup();

        // After a level jump the player gets a follow-up cumulative popup summarising every level
        // from 1 to the current one.
        if(bLevelJumpItemPopup == true && m_nTownLevel > 0) {
			// show town level ad coin info
			StartCoroutine(ShowTownLevelUp(m_nTownLevel, true));
		}
	}

    /// <summary>
    /// Starts the score popups, then clears the backup so the finished board is not restored later.
    /// After the last popup plus 3 s, SaveGameResult shows the result.
    /// </summary>
    IEnumerator ProcessGameOver() {

		float fDelay = ShowGameOverScore();

        CPlayBackup.Instance.ClearBackup();

        yield return new WaitForSeconds(fDelay + 3.0f);

        SaveGameResult();
	}

	/// <summary>
	/// Groups enabled green cells by level, then schedules popups from the lowest level up, in
	/// random order within a level. Each popup adds 0.05 + 0.01L + 0.005L² s, so a level 4 block
	/// adds 0.17 s after the 1.0 s start. Level 0 scores nothing and gets no popup. Returns the
	/// time of the last popup.
	/// </summary>
	float ShowGameOverScore() {
        int nMaxLevel = CBlock.m_nLimitBlockLevel;
        Dictionary<int, List<CBlock>> dicListBlock = new Dictionary<int, List<CBlock>>();
        for(int i = 0 ; i <= nMaxLevel ; i++) {
            List<CBlock> listEmpty = new List<CBlock>();
            dicListBlock.Add(i, listEmpty);
        }

        foreach(GameObject objBlock in m_objListBaseBlock) {
			if(objBlock == null) {
				continue;
			}
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			
			if(clsBlock == null) {
				continue;
			}
            if(clsBlock.IsEnabled == false) {
                continue;
            }
            if(clsBlock.GetProperty() != CBlock.Property.Green) {
				continue;
			}

            dicListBlock[clsBlock.Level].Add(clsBlock);
		}

		float fDelay = 1.0f;
		// animate blocks
        for(int nLevel = 0 ; nLevel <= nMaxLevel ; nLevel++) {
            List<CBlock> listBlock = dicListBlock[nLevel];
            while(listBlock.Count > 0) {
                CBlock clsBlock = listBlock[UnityEngine.Random.Range(0, listBlock.Count)];
                listBlock.Remove(clsBlock);

                if(GetScoreAtLevel(clsBlock.Level) <= 0) {
                    continue;
                }
                fDelay += 0.05f + 0.01f * nLevel + nLevel * nLevel * 0.005f;

			    StartCoroutine(EffectGameOverScore(clsBlock, fDelay));
            }
		}

		Debug.Log("ShowGameOverScore " + fDelay);

		return fDelay;
	}

	/// <summary>
	/// After fDelay, spawns a score label at the cell. It rises 0.7 over 0.2 s while growing to
	/// 1.3, settles to 0.9 and then 1.0 by 0.4 s, shrinks away from 1.8 s, and is destroyed at 2 s.
	/// </summary>
	IEnumerator EffectGameOverScore(CBlock clsBlock, float fDelay) {
		yield return new WaitForSeconds(fDelay);
		
		CMusicManager.Instance.PlayerEffect("Sounds/GameOverScore");
		
		GameObject objPrefab = Resources.Load("Result Score") as GameObject;
		GameObject objScore = Instantiate(objPrefab) as GameObject;
		objScore.SetActive(true);
		objScore.transform.position = new Vector3(clsBlock.gameObject.transform.position.x, clsBlock.gameObject.transform.position.y, clsBlock.gameObject.transform.position.z);
		objScore.transform.SetParent(m_objGameResultScoreGroup.transform, true);
		objScore.transform.localScale = new Vector3(1, 1, 1);
		objScore.GetComponent<Text>().text = string.Format("{0:N0}", GetScoreAtLevel(clsBlock.Level));
		objScore.transform.localScale = new Vector3(0.5f, 0.5f, 1);

		iTween.MoveTo(objScore, iTween.Hash("position", new Vector3(objScore.transform.position.x, objScore.transform.position.y + 0.7f, objScore.transform.position.z), "time", 0.2f, "easeType", iTween.Defaults.easeType));
		iTween.ScaleTo(objScore, iTween.Hash("scale", new Vector3(1.3f, 1.3f, 1), "time", 0.2f, "easeType", "easeOutSine"));
		iTween.ScaleTo(objScore, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1), "delay", 0.2f, "time", 0.15f));
		iTween.ScaleTo(objScore, iTween.Hash("scale", new Vector3(1f, 1f, 1), "delay", 0.35f, "time", 0.05f));
		iTween.ScaleTo(objScore, iTween.Hash("scale", new Vector3(0f, 0f, 0), "delay", 1.8f, "time", 0.2f, "easeType", "easeOutSine"));
		Destroy(objScore, 2.0f);
	}
	
	/// <summary>
	/// Tears the board down for a retry. Cell objects are destroyed after 1 s, but the lists are
	/// cleared now so RestartStage can build a new grid into them.
	/// </summary>
	void InitializeStage() {
		m_objParent.SetActive(false);

		foreach(GameObject objBlock in m_objListBaseBlock) {
			if(objBlock == null) {
				continue;
			}
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			clsBlock.Reset();
			Destroy(clsBlock.gameObject, 1.0f);
		}

		m_objListBaseBlock.Clear();
		m_clsListBaseBlock.Clear();

		ResetMaxLevel();

		m_objParent.SetActive(true);

        UpdateShuffleText();

		StartCoroutine(RestartStage(false));
	}

    /// <summary>
    /// Returns false, so ChangeScene skips its two-second wait.
    /// </summary>
    bool ShowAd() {
        return false;
    }

	/// <summary>
	/// Tutorial rounds start with a 4x4 area. Later rounds start at 2x2, except that players with
	/// 10 or more post-tutorial rounds and a best of at least 50000 get a 50% chance of a single
	/// cell.
	/// </summary>
	void SetDefaultStageInfo() {
		if(IsTutorialRound()) {
			m_nBasicWidth = 4;
			m_nBasicHeight = 4;
		}
		else {
    		if(m_nPlayCount - m_nTutorialStageCount >= 10 && CHistoryManager.Instance.GetBestScore() >= 50000) {
    			if(UnityEngine.Random.Range(0, 2) == 0) {
    				m_nBasicWidth = 1;
    				m_nBasicHeight = 1;
    			}
    			else {
    				m_nBasicWidth = 2;
    				m_nBasicHeight = 2;
    			}
    		}
		    else {
			    m_nBasicWidth = 2;
			    m_nBasicHeight = 2;
		    }
        }

        switch(m_nPlayCount) {
		    case 0:
			    m_nBlockCreateTypeNormalRate = 100;
			    m_nBlockCreateTypeRareRate = 0;
			    m_nBlockCreateTypeItemRate = 0;
			    break;
		    default:
			    m_nBlockCreateTypeNormalRate = 88;
			    m_nBlockCreateTypeRareRate = 0;
			    m_nBlockCreateTypeItemRate = 12;
			    break;
		}

		switch(m_nPlayCount) {
		    case 0:
			    m_nBlockCreateShapeLevel = 1;
			    break;
		    case 1:
			    m_nBlockCreateShapeLevel = 2;
			    break;
		    default:
			    m_nBlockCreateShapeLevel = 3;
			    break;
		}

		if(m_nPlayCount == 0) {
			m_strClearInfo = string.Format("Round {0} : 레벨 4 만들기", m_nPlayCount);
		}
		else if(m_nPlayCount == 1) {
			m_strClearInfo = string.Format("Round {0} : 레벨 6 만들기", m_nPlayCount);
		}
		else {
			m_strClearInfo = string.Format("Endless mode");
		}
    }

    /// <summary>
    /// True for play counts 0 and 1.
    /// </summary>
    public bool IsTutorialRound() {
        if(m_nPlayCount >= m_nTutorialStageCount) {
            return false;
        }
        else {
            return true;
        }
    }

    /// <summary>
    /// Measures the cell size once by instantiating the BaseGrid prefab, then serves the cached
    /// value.
    /// </summary>
    public static Vector2 GetBlockSize(){
		if(m_vecBlockSize == Vector2.zero) {
			GameObject objPrefab = Resources.Load("BaseGrid", typeof(GameObject)) as GameObject;
			GameObject objBlock = Instantiate(objPrefab) as GameObject;
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			m_vecBlockSize = clsBlock.GetSize();
		}
		return m_vecBlockSize;
	}

	/// <summary>
	/// Converts a grid coordinate to a local offset with a pitch of size plus 0.16, with y growing
	/// downward. A 1.0 cell puts (2, 3) at (2.32, -3.48).
	/// </summary>
	public static Vector2 GetPosition(int nX, int nY) {
		Vector2 vec;
        Vector2 offset;
        offset = new Vector2(0.16f, 0.16f);
		vec = new Vector2(GetBlockSize().x + offset.x, GetBlockSize().y + offset.y);
		return new Vector3(((float)nX) * vec.x, ((float)nY) * -vec.y);
	}

	public void RestoreTemporaryBlock(){
		foreach(CBlock clsBlock in m_clsListBaseBlock) {
			clsBlock.TemporaryEnable(false);
        }
	}

	public void RestoreTarget(){
		foreach(CBlock clsBlock in m_clsListBaseBlock) {
			clsBlock.RestoreColor();
        }
	}

	/// <summary>
	/// For item blocks each cell first gets TemporaryEnable(true), which RestoreTemporaryBlock
	/// undoes. Every cell then runs its collision check against the dragged blocks.
	/// </summary>
	public void UpdateBlocks(List<GameObject> listBlock, bool bItemBlock) {
		bool nTargetable = false;
		foreach(CBlock clsBlock in m_clsListBaseBlock) {
			if(bItemBlock == true){
				clsBlock.TemporaryEnable(true);
			}
			bool bResult = clsBlock.CheckCollider(listBlock, bItemBlock);
			if(bResult == true) {
				nTargetable = true;
			}
        }
	}

	/// <summary>
	/// Returns the shared m_objListTarget buffer, which the next call clears, so callers that keep
	/// the result must copy it.
	/// </summary>
	public List<GameObject> GetTargetedBlock() {
		m_objListTarget.Clear();

		foreach(CBlock clsBlock in m_clsListBaseBlock) {
			if(clsBlock.IsTargeted == true) {
				m_objListTarget.Add(clsBlock.gameObject);
			}
        }
		return m_objListTarget;
	}

    void ResetMaxLevel() {
        for(int i = 0 ; i < m_nMaxLevel.Length ; i++) {
            m_nMaxLevel[i] = 0;
        }
    }

	/// <summary>
	/// Highest level across all properties.
	/// </summary>
	int GetMaxLevel() {
		int nMaxLevel = 0;
		foreach(int nLevel in m_nMaxLevel) {
			if(nMaxLevel < nLevel) {
				nMaxLevel = nLevel;
			}
		}
		return nMaxLevel;
    }

	public int GetMaxLevel(CBlock.Property property) {
		return m_nMaxLevel[(int)property];
    }

	public int GetTotalScorePoint() {
		return m_nTotalScore;
	}

	/// <summary>
	/// A rank index of -1 means the current score tops the history, so it becomes the displayed
	/// best. The label reads best for rank -1 or 1, and otherwise "rank N". In Korean the label is
	/// moved to y -6.
	/// </summary>
	public void UpdateScorePoint() {
        int nHistoryRankIndex = -1;
        int nMyBestScore = 0;
        CHistoryManager.Instance.GetUpperRankInfo(GetTotalScorePoint(), out nHistoryRankIndex, out nMyBestScore);

        // best score
        if(nHistoryRankIndex == -1){
            m_nMyBestScore = (int)GetTotalScorePoint();
        }
        else {
            m_nMyBestScore = nMyBestScore;
		}

        if(nHistoryRankIndex == -1 || nHistoryRankIndex == 1) {
            m_uiBestText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_BEST"), CLocalizationManager.Instance.GetFont());
        }
        else {
            m_uiBestText.GetComponent<CLayerText>().SetText(string.Format("{0} {1}", CLocalizationManager.Instance.GetLocString("TEXT_RANK"), nHistoryRankIndex), CLocalizationManager.Instance.GetFont());
        }
        if(CLocalizationManager.Instance.GetCurrentLanguage() == CLocalizationManager.Language.korean) {
            m_uiBestText.gameObject.transform.localPosition = new Vector3(m_uiBestText.gameObject.transform.localPosition.x, -6f, 0f);
        }
        m_objScoreBoard.GetComponent<CScoreBoard>().UpdateScore(m_nMyBestScore, GetTotalScorePoint());
	}

	/// <summary>
	/// Shuffle button states: tutorial rounds hide it. With shuffles left it is active. With none
	/// left and no ad watched it offers an ad. With none left after a rewarded ad it is greyed out
	/// and not clickable.
	/// </summary>
	public void UpdateShuffleText() {
		if(IsTutorialRound()) {
			m_objShuffleCount.SetActive(false);
            m_objShuffleButton.SetActive(false);
            m_objShuffleText.SetActive(false);
            return;
        }
        else {
            m_objShuffleButton.SetActive(true);
            m_objShuffleText.SetActive(true);
        }

		m_objShuffleCount.GetComponent<CLayerText>().SetText(string.Format("{0}", m_nShuffleCount), null);

        Debug.Log("UpdateShuffleText : " + m_nShuffleCount + " / " + m_bWatchShuffleAd);

		if(m_nShuffleCount > 0) {
			// available
			m_objShuffleCount.SetActive(true);
			m_objShuffleCount.GetComponent<CLayerText>().SetDisableColor(false);
			m_objShuffleText.GetComponent<CLayerText>().SetDisableColor(false);
			m_objShuffleButton.GetComponent<Button>().interactable = true;
			m_objShuffleButton.GetComponent<Image>().sprite = Resources.Load("UI/btn_shuffle", typeof(Sprite)) as Sprite;
            m_objShuffleText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHUFFLE_BLOCKS"), CLocalizationManager.Instance.GetFont());
		}
		else if(m_nShuffleCount <= 0 && m_bWatchShuffleAd == false) {
			// not available
			m_objShuffleCount.SetActive(false);
			m_objShuffleCount.GetComponent<CLayerText>().SetDisableColor(false);
			m_objShuffleText.GetComponent<CLayerText>().SetDisableColor(false);
			m_objShuffleButton.GetComponent<Button>().interactable = true;
			m_objShuffleButton.GetComponent<Image>().sprite = Resources.Load("UI/btn_AD", typeof(Sprite)) as Sprite;
            m_objShuffleText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_GET_SHUFFLE"), CLocalizationManager.Instance.GetFont());
		}
		else if(m_nShuffleCount <= 0 && m_bWatchShuffleAd == true) {
			// ad watching
			m_objShuffleCount.SetActive(true);
			m_objShuffleCount.GetComponent<CLayerText>().SetDisableColor(true);
			m_objShuffleText.GetComponent<CLayerText>().SetDisableColor(true);
			m_objShuffleButton.GetComponent<Button>().interactable = false;
			m_objShuffleButton.GetComponent<Image>().sprite = Resources.Load("UI/btn_shuffle", typeof(Sprite)) as Sprite;
            m_objShuffleText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHUFFLE_BLOCKS"), CLocalizationManager.Instance.GetFont());
        }
	}

	/// <summary>
	/// Score of one green block by level. Each step is roughly a factor of 3 to 4, and levels
	/// outside 0 to 15 score 0. For example, two level 4 blocks and one level 5 block give 780.
	/// </summary>
	public int GetScoreAtLevel(int nLevel) {
		int nScore = 0;
		switch(nLevel) {
		case 0:
			nScore = 0;
			break;
		case 1:
			nScore = 2;
			break;
		case 2:
			nScore = 8;
			break;
		case 3:
			nScore = 32;
			break;
		case 4:
			nScore = 130;
			break;
		case 5:
			nScore = 520;
			break;
		case 6:
			nScore = 2000;
			break;
		case 7:
			nScore = 7600;
			break;
		case 8:
			nScore = 28000;
			break;
		case 9:
			nScore = 100000;
			break;
		case 10:
			nScore = 340000;
			break;
		case 11:
			nScore = 1100000;
			break;
		case 12:
			nScore = 3500000;
			break;
		case 13:
			nScore = 11000000;
			break;
		case 14:
			nScore = 33000000;
			break;
		case 15:
			nScore = 96000000;
			break;
		default :
			nScore = 0;
			break;
		}
		return nScore;
	}

	/// <summary>
	/// Records a new per-property maximum. Outside tutorials it reports the level plus one as
	/// achievement progress. It then refreshes status and the shuffle alert and starts a tray-fit
	/// check.
	/// </summary>
	public void SetBlockLevel(CBlock.Property property, int nLevel) {
		if(m_nMaxLevel[(int)property] < nLevel) {
			m_nMaxLevel[(int)property] = nLevel;

			if(IsTutorialRound() == false) {
				CAchievementManager.Instance.ReportAchievementProgress(CAchievementManager.AchievementType.BlockLevel, (nLevel + 1));
			}
		}

		UpdateGameStatus();

		CheckShuffleAlert();

		StartCoroutine(CheckBlockGroup());
	}

	/// <summary>
	/// Waits until no cell is moving, then, every 0.1 s while neither tray fits, refreshes one tray
	/// chosen at random until one fits.
	/// </summary>
	IEnumerator CheckBlockGroup() {
		if(m_bCheckingBlockGroup == false) {
			m_bCheckingBlockGroup = true;
			while(IsExistActiveBlock() == true) {
				yield return new WaitForSeconds(0.1f);
			}
			while(CheckSpaceAvailable(m_clsBlockGroupFirst) == false && CheckSpaceAvailable(m_clsBlockGroupSecond) == false) {
				yield return new WaitForSeconds(0.1f);
				if(UnityEngine.Random.Range(0, 2) == 0) {
					m_clsBlockGroupFirst.Refresh(true, false);
				}
				else {
					m_clsBlockGroupSecond.Refresh(true, false);
				}
			}
			m_bCheckingBlockGroup = false;
		}
	}

	/// <summary>
	/// Order matters: the recount comes first, because the town check, score board and buildings
	/// all read its results. The backup is saved last.
	/// </summary>
	public void UpdateGameStatus() {
		UpdateBlockStatus();
		CheckTownLevel();
		UpdateScorePoint();
		UpdateBuilding();

		SaveBackup();
	}

	/// <summary>
	/// With an empty cell list only the score is zeroed. Otherwise it counts enabled cells, counts
	/// enabled cells with no block (Property NA), and sums green block scores, raising the best
	/// score as it goes.
	/// </summary>
	void UpdateBlockStatus() {
		if(m_objListBaseBlock.Count == 0) {
			m_nTotalScore = 0;
            return;
		}
		else {
			m_nTotalScore = 0;
			m_nEnableBlockCount = 0;
			m_nEmptyBlockCount = 0;
            for(int i = 0 ; i < m_nTotalCount ; i++) {
                CBlock clsBlock = m_objListBaseBlock[i].GetComponent<CBlock>();
                if(clsBlock == null) {
                    continue;
                }
				if(clsBlock.IsEnabled == true) {
					m_nEnableBlockCount++;
					if(clsBlock.GetProperty() == CBlock.Property.NA) {
						m_nEmptyBlockCount++;
					}
				}
                if(clsBlock.IsEnabled == false) {
                    continue;
                }
                if(clsBlock.GetProperty() != CBlock.Property.Green) {
					continue;
				}

                m_nTotalScore += GetScoreAtLevel(clsBlock.Level);
				if(m_nTotalScore > m_nMyBestScore) {
					m_nMyBestScore = m_nTotalScore;
				}
			}
		}
	}

	List<int> GetListCanMergeLevels() {
		return GetListCanMergeLevels(CBlock.m_nLimitBlockLevel);
	}
	
	/// <summary>
	/// For each enabled empty cell, lists the levels of its enabled green neighbours at or below
	/// nHighestLevel. Duplicates are kept, so a level 2 block bordering three empty cells appears
	/// three times.
	/// </summary>
	List<int> GetListCanMergeLevels(int nHighestLevel) {
		List<int> listResult = new List<int>();
		foreach(GameObject objBlock in m_objListBaseBlock) {
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			if(clsBlock == null) {
				continue;
			}
			if(clsBlock.IsEnabled == false) {
				continue;
			}
			if(clsBlock.GetProperty() != CBlock.Property.NA) {
				continue;
			}
			
			foreach(CBlock clsNeighborBlock in clsBlock.m_clsNeighborBlocks) {
				if(clsNeighborBlock == null) {
					continue;
				}
				if(clsNeighborBlock.IsEnabled == false) {
					continue;
				}
				if(clsNeighborBlock.GetProperty() != CBlock.Property.Green) {
					continue;
				}
				if(clsNeighborBlock.Level > nHighestLevel) {
					continue;
				}
				listResult.Add(clsNeighborBlock.Level);
			}
		}

		return listResult;
	}

	/// <summary>
	/// Picks one entry at random, so levels touching more empty cells are more likely; returns -1
	/// when nothing borders an empty cell.
	/// </summary>
	public int GetLevelThatCanMerge(int nHighestLevel) {
		int nLevel = -1;
		List<int> listResult = GetListCanMergeLevels(nHighestLevel);

		if(listResult.Count > 0) {
			nLevel = listResult[UnityEngine.Random.Range(0, listResult.Count)];
		}

		return nLevel;
	}

	/// <summary>
	/// Widest count of enabled cells in any row; the next method does the same per column.
	/// </summary>
	int GetEnabledBlockWidth() {
		int nEnabledWidth = 0;
		for(int y = 0 ; y < 6 ; y++) {
			int nCurWidth = 0;
			for(int x = 0 ; x < 6 ; x++) {
				if(GetBlock(x, y).IsEnabled) {
					nCurWidth++;
				}
			}
			if(nEnabledWidth < nCurWidth) {
				nEnabledWidth = nCurWidth;
			}
		}

		return nEnabledWidth;
	}
	
	int GetEnabledBlockHeight() {
		int nEnabledHeight = 0;
		for(int x = 0 ; x < 6 ; x++) {
			int nCurHeight = 0;
			for(int y = 0 ; y < 6 ; y++) {
				if(GetBlock(x, y).IsEnabled) {
					nCurHeight++;
				}
			}
			if(nEnabledHeight < nCurHeight) {
				nEnabledHeight = nCurHeight;
			}
		}
		
		return nEnabledHeight;
	}

	/// <summary>
	/// With a 6x6 grid both dimensions are even, so both offsets stay 0 and the parent goes to a
	/// fixed position.
	/// </summary>
	void ArrangeBlockOrigin() {
		int width = 6;
		int height = 6;

		float offsetX = 0;
		float offsetY = 0;
		if(width % 2 != 0) {
			offsetX = m_vecBlock.x * -1 / 2;
		}
		if(height % 2 != 0) {
            offsetY = m_vecBlock.y / 2f;
		}

        m_objParent.transform.position = new Vector3(-4.07f + offsetX, 3.84f + offsetY, -10f);
	}

	/// <summary>
	/// Enables an nWidth x nHeight block centred on the split between columns 2 and 3 and rows 2
	/// and 3. A 2x2 area covers x 2 to 3 and y 2 to 3. A 1x1 area is (3, 3). A 4x4 area covers x 1
	/// to 4, shifted down one row in tutorials to y 2 to 5.
	/// </summary>
	void EnableBlock(int nWidth, int nHeight) {
		
		int halfWidth = nWidth / 2;
		int halfHeight = nHeight / 2;
		for(int y = 3 - halfHeight; y < 3 + halfHeight + nHeight % 2; y++) {
			int x = 2;
			for(x = 2; x > 2 - halfWidth ; x--) {
                CBlock block;
				if(IsTutorialRound()) {
					block = GetBlock(x, y + 1);
                }
                else {
					block = GetBlock(x, y);
                }
				block.IsEnabled = true;
			}
			x = 3;
			for(x = 3; x < 3 + halfWidth + nWidth % 2 ; x++) {
                CBlock block;
                if(IsTutorialRound()) {
					block = GetBlock(x, y + 1);
                }
                else {
					block = GetBlock(x, y);
                }
				block.IsEnabled = true;
			}
		}
		ArrangeBlockOrigin();
	}

	/// <summary>
	/// Walks the table in enumeration order, expecting ascending minimums. It returns the last
	/// level whose minimum is not above the population: 3000 stops at level 4's 10000 and returns
	/// 3, and 0 returns level 0. Past every minimum it returns the last entry.
	/// </summary>
	public int GetTownLevelAtPopulation(int nPopulation) {
		TownInfo clsPrevInfo = null;
		foreach(KeyValuePair<int, TownInfo> pairTownInfo in m_townInfos) {
			TownInfo clsInfo = pairTownInfo.Value;
			if(clsInfo.MinPopulation > nPopulation) {
				if(clsPrevInfo == null) {
					return 0;
				}
				else {
					return clsPrevInfo.TownLevel;
				}
			}
			clsPrevInfo = clsInfo;
		}
		return clsPrevInfo.TownLevel;
	}

	public int GetTownPopulationAtLevel(int nTownLevel) {
		return m_townInfos[nTownLevel].MinPopulation;
	}

	public int GetTownMapSizeAtLevel(int nTownLevel) {
		return m_townInfos[nTownLevel].MapSize;
	}

	public CTypeDef.BonusType GetTownAdBonusTypeAtLevel(int nTownLevel) {
		if(m_townInfos[nTownLevel].AdBonusFieldCount > 0) {
			return CTypeDef.BonusType.Field;
		}
		else if(m_townInfos[nTownLevel].AdBonusShuffleCount > 0) {
			return CTypeDef.BonusType.Shuffle;
		}
		else {
			return CTypeDef.BonusType.None;
		}
	}

	public int GetTownAdBonusCountAtLevel(int nTownLevel) {
		if(m_townInfos[nTownLevel].AdBonusFieldCount > 0) {
			return m_townInfos[nTownLevel].AdBonusFieldCount;
		}
		else if(m_townInfos[nTownLevel].AdBonusShuffleCount > 0) {
			return m_townInfos[nTownLevel].AdBonusShuffleCount;
        }
        else {
            return 0;
        }
	}
    
	/// <summary>
	/// Cells gained on reaching a level: level 3 gives 16 - 15 = 1; level 0 or below gives 0.
	/// </summary>
	int GetExtraMapSizeAtLevel(int nTownLevel) {
		if(nTownLevel <= 0) {
			return 0;
		}
		return m_townInfos[nTownLevel].MapSize - m_townInfos[nTownLevel - 1].MapSize;
	}

	int GetBonusShuffleCountAtLevel(int nTownLevel) {
		return m_townInfos[nTownLevel].BonusShuffleCount;
	}

	public string  GetTownNameAtLevel(int nTownLevel) {
		return m_townInfos[nTownLevel].TownName;
	}

	/// <summary>
	/// Creates every cell from the template in row-major order, disabled, and then links each cell
	/// to its four neighbours.
	/// </summary>
	void PrepareBlocks(int nWidth, int nHeight) {
		Debug.Log("PrepareBlocks()");
		m_nWidth = nWidth;
		m_nHeight = nHeight;
		m_nTotalCount = m_nWidth * m_nHeight;

		m_vecBlock.x = m_clsBlockBase.GetSize().x + 0.16f;
		m_vecBlock.y = m_clsBlockBase.GetSize().y + 0.16f;

		Debug.Log(m_vecBlock);

		for(int i = 0 ; i < m_nTotalCount ; i++) {
			GameObject obj = Instantiate(m_clsBlockBase.gameObject) as GameObject;
			int x = i % m_nWidth;
			int y = i / m_nWidth;
			
			obj.transform.SetParent(m_objParent.transform);
			obj.transform.localPosition = new Vector3((float)x * m_vecBlock.x, (float)y * -m_vecBlock.y);
			obj.SetActive(true);
			
			CBlock clsBlock = obj.GetComponent<CBlock>();
			clsBlock.SetAxis(x, y);
			clsBlock.IsBaseBlock = true;
			clsBlock.IsEnabled = false;

			m_objListBaseBlock.Add(obj);
			m_clsListBaseBlock.Add(obj.GetComponent<CBlock>());
		}

		for(int i = 0 ; i < m_nTotalCount ; i++) {
			CBlock clsCurBlock = m_objListBaseBlock[i].GetComponent<CBlock>();
			AXIS axis = clsCurBlock.GetAxis();
			int nLeft =  (axis.X - 1) + (axis.Y * nWidth);
			int nUp =  (axis.X) + (axis.Y - 1) * nWidth;
			
			int nRight = (axis.X + 1) + (axis.Y) * nWidth;
			int nDown =  (axis.X) + (axis.Y + 1) * nWidth;
			
			CBlock clsLeft = null;
			CBlock clsUp = null;
			CBlock clsRight = null;
			CBlock clsDown = null;
			
			// Index arithmetic alone would wrap rows: (5, 2) is index 17 and 18 is (0, 3). The
			// axis checks on the edge columns and rows stop such links.
			if(nLeft >= 0 && nLeft < m_nTotalCount && axis.X != 0) {
				clsLeft = m_objListBaseBlock[nLeft].GetComponent<CBlock>();
			}
			if(nUp >= 0 && nUp < m_nTotalCount && axis.Y != 0) {
				clsUp = m_objListBaseBlock[nUp].GetComponent<CBlock>();
			}
			if(nRight >= 0 && nRight < m_nTotalCount && axis.X != m_nWidth - 1) {
				clsRight = m_objListBaseBlock[nRight].GetComponent<CBlock>();
			}
			if(nDown >= 0 && nDown < m_nTotalCount && axis.Y != m_nHeight - 1 ) {
				clsDown = m_objListBaseBlock[nDown].GetComponent<CBlock>();
			}
			
			clsCurBlock.SetNeighbor(clsLeft, clsUp, clsRight, clsDown);
		}
	}

	/// <summary>
	/// Two percent of the best score, so 100000 gives 2000.
	/// </summary>
	public int GetLevelJumpStartPopulation() {
		int nBestScore = CHistoryManager.Instance.GetBestScore();
        return (int)(nBestScore * 0.02f);
	}

	/// <summary>
	/// Play count 1 gets a fixed five-block layout worth 140 (levels 0, 1, 0, 2, 4), which stays
	/// under level 1's 250, so the forced check raises no popup. Play count 0 starts empty. Later
	/// rounds spend a random 10 to 50 points (more with a level-jump item) on blocks.
	/// </summary>
	public void GeneratingInitialBlocks() {
		if(m_nPlayCount == 1) {
			// Ready round
			for(int i = 0 ; i < 5 ; i++) {
				GameObject objBlockObj = Instantiate(m_clsBlockBase.gameObject) as GameObject;
				CBlock clsBlock = objBlockObj.GetComponent<CBlock>();

				int nLevel = 0;
				GameObject objTarget = null;
				switch(i) {
				case 0:
					objTarget = GetBlockObject(1, 2);
					nLevel = 0;
					break;
				case 1:
					objTarget = GetBlockObject(4, 3);
					nLevel = 1;
					break;
				case 2:
					objTarget = GetBlockObject(1, 4);
					nLevel = 0;
					break;
				case 3:
					objTarget = GetBlockObject(3, 5);
					nLevel = 2;
					break;
				case 4:
					objTarget = GetBlockObject(4, 5);
					nLevel = 4;
					break;
				}

				objBlockObj.SetActive(true);
				objBlockObj.GetComponent<SpriteRenderer>().sortingOrder = 31;
				clsBlock.m_spriteNumber.sortingOrder = 32;
				
				clsBlock.SetManager(this);
				
				clsBlock.SetProperty(CBlock.Property.Green);
				clsBlock.SetLevel(nLevel);
				clsBlock.SetLevelLabel(nLevel);
				
				clsBlock.SetTarget(objTarget);
				clsBlock.MergeTarget(-1);

				CheckTownLevel(true, true);
				UpdateScorePoint();
			}
			return;
		}
		else if(IsTutorialRound()) {
			return;
        }
        else {
	    int nScore = UnityEngine.Random.Range(10, 50 + 1);
			Debug.Log("Initial Score : " + nScore);
			
			int nSplitCount = 8;
			int nStartLevel = -1;

			if(CTypeDef.Instance.m_bUseLevelJumpItem && CItemManager.Instance.IsHaveItem()) {
				nScore = UnityEngine.Random.Range(300, 1000 + 1) + (int)(GetLevelJumpStartPopulation() * UnityEngine.Random.Range(1f, 1.1f));
			}

            // The score band sets the maximum number of starting blocks. From 400000 upward the
            // default of 8 stands.
            if(nScore < 500) {
				nSplitCount = 4;
			}
			else if(nScore < 3000) {
				nSplitCount = 5;
			}
			else if(nScore < 20000) {
				nSplitCount = 6;
			}
			else if(nScore < 100000) {
				nSplitCount = 7;
			}
			else if(nScore < 400000) {
				nSplitCount = 8;
			}
			List<GameObject> listObjTemp = new List<GameObject>();
			// Greedily takes the highest level whose score fits the remainder. For example, 45
			// becomes levels 3, 2, 1, 1 (32 + 8 + 2 + 2), stopping at the 4-block limit. The loop
			// also stops when the remainder drops below 2, or when a pick would be more than 3
			// levels below the first.
			while(true) {
				if(nScore < GetScoreAtLevel(1)) {
					break;
				}
				
				for(int level = 2 ; ; level++) {
					int nScoreOfLevel = GetScoreAtLevel(level);
					if(nScoreOfLevel > nScore) {
						// choose level
						int nStartLevelTemp = level - 1;
						
						if(nStartLevel != -1) {
							if(nStartLevel - 3 > nStartLevelTemp) {
								nScore = 0;
								break;
							}
						}
						
						GameObject objBlockObj = Instantiate(m_clsBlockBase.gameObject) as GameObject;
						CBlock clsBlockTemp = objBlockObj.GetComponent<CBlock>();
						objBlockObj.SetActive(true);
						objBlockObj.GetComponent<SpriteRenderer>().sortingOrder = 31;
						clsBlockTemp.m_spriteNumber.sortingOrder = 32;
						
						clsBlockTemp.SetManager(this);
						
						clsBlockTemp.SetProperty(CBlock.Property.Green);
						clsBlockTemp.SetLevel(nStartLevelTemp);
						clsBlockTemp.SetLevelLabel(nStartLevelTemp);
						
						listObjTemp.Add(objBlockObj);
						nScore -= GetScoreAtLevel(nStartLevelTemp);
						if(nStartLevel == -1) {
							nStartLevel = nStartLevelTemp;
						}
						
						break;
					}
				}
				
				if(listObjTemp.Count >= nSplitCount) {
					break;
				}
			}
			
			// Each block goes to a random empty cell. Cells for which IsAppropriateLevelsAround
			// returns true are dropped and another is tried. If none remain, an error is logged
			// and the remaining blocks are not placed.
			foreach(GameObject objTempBlock in listObjTemp) {
				List<GameObject> emptyBlockList = GetEmptyBlockObjectList();
				GameObject clsTarget = null;
				while(emptyBlockList.Count > 0) {
					int index = UnityEngine.Random.Range(0, emptyBlockList.Count);
					clsTarget = emptyBlockList[index];
					if(clsTarget.GetComponent<CBlock>().IsAppropriateLevelsAround(objTempBlock.GetComponent<CBlock>().GetProperty(), objTempBlock.GetComponent<CBlock>().Level)) {
						emptyBlockList.Remove(clsTarget);
						clsTarget = null;
					}
					else {
						break;
					}
				}
				if(emptyBlockList.Count == 0) {
					Debug.LogError("No place to put block");
					break;
				}
				
				objTempBlock.GetComponent<CBlock>().SetTarget(clsTarget);
				objTempBlock.GetComponent<CBlock>().MergeTarget(-1);

				UpdateBlockStatus();
				UpdateScorePoint();
				// Silent mode sets the town level directly and grows the map, so placing blocks
				// can add cells before the next block is placed.
				CheckTownLevel(false, false);
			}
		}
	}

	/// <summary>
	/// While a green block is dragged over clsBaseBlock, starts the hint on enabled empty cells one
	/// step left, right, up or down from it whose Level equals the dragged block's, and stops the
	/// hint everywhere else.
	/// </summary>
	public void ProcessHintAction(CBlock clsDragBlock, CBlock clsBaseBlock) {
		if(clsDragBlock.GetProperty() != CBlock.Property.Green) {
			return;
		}
		foreach(GameObject objBlock in m_objListBaseBlock) {
			CBlock clsComparebase = objBlock.GetComponent<CBlock>();
			if(clsComparebase == null) {
				continue;
			}
			if(clsComparebase.IsEnabled == false) {
				continue;
			}
			if(clsComparebase.GetProperty() != CBlock.Property.NA) {
				continue;
			}
			bool bCanDrop = false;
			if(clsComparebase.GetAxis ().X == (clsBaseBlock.GetAxis().X - 1) && clsComparebase.GetAxis().Y == clsBaseBlock.GetAxis().Y ||
				clsComparebase.GetAxis().X == (clsBaseBlock.GetAxis().X + 1) && clsComparebase.GetAxis().Y == clsBaseBlock.GetAxis().Y ||
				clsComparebase.GetAxis().X == clsBaseBlock.GetAxis().X && clsComparebase.GetAxis().Y == (clsBaseBlock.GetAxis().Y - 1) ||
				clsComparebase.GetAxis().X == clsBaseBlock.GetAxis().X && clsComparebase.GetAxis().Y == (clsBaseBlock.GetAxis().Y + 1))
			{
				bCanDrop = true;
			}
			if(!bCanDrop || clsComparebase.Level != clsDragBlock.Level) {
				clsComparebase.StopHintAction();
				continue;
			}
			Debug.Log("!!!!!");
			clsComparebase.StartHintAction(clsDragBlock);
        }
	}

	public void StopAllHintAction() {
		foreach(GameObject objBlock in m_objListBaseBlock) {
			CBlock clsComparebase = objBlock.GetComponent<CBlock>();
			if(clsComparebase == null) {
				continue;
			}
			if(clsComparebase.IsEnabled == false) {
				continue;
			}
			if(clsComparebase.GetProperty() != CBlock.Property.NA) {
				continue;
			}
			clsComparebase.StopHintAction();
		}
	}

	/// <summary>
	/// Slides blocks along the row (bPushRow) or column through Axis, away from Axis, closing gaps
	/// toward each end. nContinue counts the empty cells passed, and each block moves back by that
	/// count. Disabled cells and moving or merging blocks reset the count. In a row with Axis.X 3,
	/// cell 0 empty and a block in cell 1, that block moves to cell 0.
	/// </summary>
	public void PushBlocks(AXIS Axis, bool bPushRow) {

		int nMin = 0;
		int nMax = m_nWidth;
		if(bPushRow) {
			nMin = Axis.X;
		}
		else {
			nMin = Axis.Y;
			nMax = m_nHeight;
		}

		int nContinue = 0;
		
		for(int i = 0 ; i < nMin ; i++) {
			
			CBlock clsBlock = null;
			if(bPushRow) {
				clsBlock = GetBlock(i, Axis.Y);
			}
			else {
				clsBlock = GetBlock(Axis.X, i);
			}
			
			if(clsBlock == null) {
				nContinue = 0;
				continue;
			}
			if(clsBlock.IsEnabled == false) {
				nContinue = 0;
				continue;
			}
			if(clsBlock.IsMerging || clsBlock.IsMoving) {
				nContinue = 0;
				continue;
			}
			
			if(clsBlock.GetProperty() == CBlock.Property.NA) {
				nContinue++;
			}
			else {
				
				if(nContinue == 0) {
					continue;
				}
				
				CBlock clsChildBlock;
				if(bPushRow) {
					clsChildBlock = GetBlock(i - nContinue, Axis.Y);
				}
				else {
					clsChildBlock = GetBlock(Axis.X, i - nContinue);
				}
				
				clsBlock.MoveChildBlockTo(clsChildBlock, 0.7f, 0f);
			}
		}
		
		nContinue = 0;
		
		// Mirror pass from the far end back toward Axis, moving blocks outward by the same rule.
		for(int j = nMax - 1 ; j > nMin ; j--) {
			CBlock clsBlock = null;
			if(bPushRow) {
				clsBlock = GetBlock(j, Axis.Y);
			}
			else {
				clsBlock = GetBlock(Axis.X, j);
			}
			if(clsBlock == null) {
				nContinue = 0;
				continue;
			}
			if(clsBlock.IsEnabled == false) {
				nContinue = 0;
				continue;
			}
			if(clsBlock.IsMerging || clsBlock.IsMoving) {
				nContinue = 0;
				continue;
			}
			
			if(clsBlock.GetProperty() == CBlock.Property.NA) {
				nContinue++;
			}
			else {
				
				if(nContinue == 0) {
					continue;
				}
				
				CBlock clsChildBlock;
				if(bPushRow) {
					clsChildBlock = GetBlock(j + nContinue, Axis.Y);
				}
				else {
					clsChildBlock = GetBlock(Axis.X, j + nContinue);
				}
				
				clsBlock.MoveChildBlockTo(clsChildBlock, 0.7f, 0f);
			}
		}
	}
    

	/// <summary>
	/// Returns null outside the grid or before the cell list has been built.
	/// </summary>
	GameObject GetBlockObject(int nX, int nY) {
        if(nX >= m_nWidth || nY >= m_nHeight || nX < 0 || nY < 0) {
			return null;
        }

		int nIndex = nX + (nY * m_nWidth);

		if(m_objListBaseBlock.Count <= nIndex) {
			return null;
        }

		return m_objListBaseBlock[nIndex];
	}

	public CBlock GetBlock(int nX, int nY) {
        if(GetBlockObject(nX, nY) == null) {
			return null;
        }

		CBlock clsBlock = GetBlockObject(nX, nY).GetComponent<CBlock>();
		return clsBlock;
	}

	/// <summary>
	/// Enabled cells with no block, in row-major order.
	/// </summary>
	List<GameObject> GetEmptyBlockObjectList() {
		List<GameObject> listResult = new List<GameObject>();

        int nTotalCount = m_nWidth * m_nHeight;
        for(int i = 0 ; i < nTotalCount ; i++ ) {
			GameObject objBlock = m_objListBaseBlock[i];
			

			if(objBlock != null && objBlock.GetComponent<CBlock>().GetProperty() == CBlock.Property.NA && objBlock.GetComponent<CBlock>().IsEnabled == true) {
				listResult.Add(objBlock);
			}
		}

		return listResult;
	}

	GameObject GetEmptyGroup() {
		if(m_objFirstGroup.GetComponentInChildren<CBlockGroup>().IsEmpty == true) {
			return m_objFirstGroup;
		}
		else if(m_objSecondGroup.GetComponentInChildren<CBlockGroup>().IsEmpty == true) {
			return m_objSecondGroup;
		}
		else {
			return null;
		}
	}

	/// <summary>
	/// Newbie handicaps apply while the top green level is below 7, and fortune handicaps from 7
	/// up.
	/// </summary>
	public bool IsUseableHandicap() {
		if(m_nNewbieHandicapCount > 0 && GetMaxLevel(CBlock.Property.Green) < 7) {
			return true;
		}
		else if(m_nForturnHandicapCount > 0 && GetMaxLevel(CBlock.Property.Green) >= 7) {
			return true;
		}
		else {
			return false;
		}
	}

	/// <summary>
	/// Spends a newbie handicap while any remain, otherwise a fortune one.
	/// </summary>
	public void SetUseHandicap() {
		if(m_nNewbieHandicapCount > 0) {
			m_nNewbieHandicapCount--;
		}
		else {
			m_nForturnHandicapCount--;
		}
		Debug.Log("Remain Handicap Count : " + m_nNewbieHandicapCount + " / " + m_nForturnHandicapCount);
	}

	/// <summary>
	/// A count of 0 returns immediately, with no delay and no save.
	/// </summary>
	IEnumerator PlusShuffle(int nCount, float fDelay = 0.5f) {

		if(nCount == 0) {
			yield break;
		}

		yield return new WaitForSeconds(fDelay);

		m_nShuffleCount += nCount;
		UpdateShuffleText();
		SaveBackup();
	}

	void StartShuffleAlert(){
		m_objShuffleButton.transform.localScale = new Vector3(1f, 1f, 1f);
		// Pulses the button between scale 1 and 1.15 every 0.4 s; the id is kept so
		// StopShuffleAlert can cancel it.
		m_nShuffleTweenId = LeanTween.scale(m_objShuffleButton, new Vector3(1.15f ,1.15f ,1f) ,0.4f).id;
		LeanTween.description(m_nShuffleTweenId).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
	}

	void StopShuffleAlert(){
		if(m_nShuffleTweenId == -1) {
			return;
        }

		LTDescr descShuffle = LeanTween.description(m_nShuffleTweenId);
		if(descShuffle != null) {
			descShuffle.cancel();
		}
		m_objShuffleButton.transform.localScale = new Vector3(1f, 1f, 1f);
	}
    
	/// <summary>
	/// The alert turns on only when exactly one empty cell is left, shuffles are not in the
	/// spent-ad state, and neither tray holds a single green block whose level matches a green
	/// neighbour of an empty cell.
	/// </summary>
	public void CheckShuffleAlert(bool bCheckShuffleTutorial = false) {
		
		bool bShuffleAlert = true;
		
		if((GetEmptyBlockCount() == 1) == false) {
			bShuffleAlert = false;
        }
        else {
			if(m_nShuffleCount <= 0 && m_bWatchShuffleAd == true) {
				// ad share shuffle off
				bShuffleAlert = false;
			}
			else {
				int nFirstBlock = -1;
				int nSecondBlock = -1;
				if(m_objFirstGroup.GetComponent<CBlockGroup>().GetBlockCount() == 1 &&
				   m_objFirstGroup.GetComponent<CBlockGroup>().GetBlock(0).GetProperty() == CBlock.Property.Green) {
					nFirstBlock = m_objFirstGroup.GetComponent<CBlockGroup>().GetBlock(0).Level;
                }
				if(m_objSecondGroup.GetComponent<CBlockGroup>().GetBlockCount() == 1 &&
				   m_objSecondGroup.GetComponent<CBlockGroup>().GetBlock(0).GetProperty() == CBlock.Property.Green) {
					nSecondBlock = m_objSecondGroup.GetComponent<CBlockGroup>().GetBlock(0).Level;
                }
				
				bool bCanMerge = false;
				List<int> listCanMergeLevels = GetListCanMergeLevels();
				foreach(int nCanMergeLevel in listCanMergeLevels) {
					if(nCanMergeLevel == nFirstBlock || nCanMergeLevel == nSecondBlock) {
						bCanMerge = true;
						break;
					}
				}
				if(bCanMerge) {
					bShuffleAlert = false;
				}
			}
		}
		
		// 이전 상태와 변화가 있을 경우에만 갱신하도록
		if(bShuffleAlert == m_bShuffleAlert) {
			return;
		}
		m_bShuffleAlert = bShuffleAlert;
		
		if(bShuffleAlert == true) {
            // The shuffle tutorial shows at most once per round, and only in the first 11 play
            // counts, with shuffles available and the previous-round flag false.
            if(m_bPrevUsedShuffle == false && m_nShuffleCount > 0 && m_nPlayCount <= 10 && m_bShowShuffleTutorial == false) {
                StartCoroutine(ShowShuffleTutorial());
            }

            StartShuffleAlert();
		}
		else {
			StopShuffleAlert();
		}
	}

    /// <summary>
    /// Rechecks the alert after 0.1 s, so a state that flipped back in the meantime shows nothing;
    /// the dialog is built once and reused.
    /// </summary>
    IEnumerator ShowShuffleTutorial() {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("ShowShuffleTutorial");

        if(m_bShuffleAlert == true) {
            m_bShowShuffleTutorial = true;

            if(m_objShuffleTutorialDialog == null) {
		        GameObject objPrefab = Resources.Load("ShuffleTutorialDialog") as GameObject;
                m_objShuffleTutorialDialog = Instantiate(objPrefab) as GameObject;
                m_objShuffleTutorialDialog.GetComponent<CShuffleTutorialDialog>().Initialize(this);
                m_objShuffleTutorialDialog.transform.SetParent(m_objTutorialParent.transform);
			    m_objShuffleTutorialDialog.transform.localPosition = new Vector3(0, 0, 0);
			    m_objShuffleTutorialDialog.transform.localScale = new Vector3(1, 1, 1);
            }

            m_objShuffleTutorialDialog.SetActive(true);
        }
    }

    public void CloseShuffleTutorial() {
        if(m_objShuffleTutorialDialog) {
            m_objShuffleTutorialDialog.SetActive(false);
        }
    }

	/// <summary>
	/// A user shuffle with none left starts a shuffle ad unless one has already been watched, in
	/// which case it does nothing. Calls not made by the user refresh both trays at no cost.
	/// </summary>
	public void Shuffle(bool bUser){
		if(bUser == true) {
			if(m_nShuffleCount == 0 && m_bWatchShuffleAd == false) {
				StartCoroutine(ProcessBonusAd(true));
                CAnalyticsManager.Instance.SetSingleEventData("adImpressions", "shuffle_2");
				return;
			}
			else if(m_nShuffleCount == 0) {
				return;
			}

			m_nShuffleCount--;
			UpdateShuffleText();

            CloseShuffleTutorial();
		}

		m_objFirstGroup.GetComponent<CBlockGroup>().Refresh(true, bUser);
		m_objSecondGroup.GetComponent<CBlockGroup>().Refresh(true, bUser);
		CheckShuffleAlert();
	}

    /// <summary>
    /// Shuffle ads are videos. For the level-up bonus a video is used if at least 5 units of
    /// CCommon's short time have passed since the last one, otherwise an interstitial. It polls
    /// until the ad ends, waits 2 s more, and then rewards unless the ad was skipped.
    /// </summary>
    public IEnumerator ProcessBonusAd(bool bShuffle, onComplete complete = null) {
        if(bShuffle) {
            m_bWatchShuffleAd = true;
        }else {
			m_objTownLevelUp.GetComponent<CTownLevelupDialog>().SetEnableClosing(false);
		}

        if(bShuffle) {
            StartCoroutine(CAdManager.Instance.ProcessAd(CAdManager.AD_TYPE.VIDEO_AD));
        }
		else {
			int nLastShowAdTime = PlayerPrefs.GetInt("LastShowBonusVideoAdTime");
			int nCurrentTime = CCommon.Instance.GetShortCurrentTime();
			int nShowVideoAdTerm = 5;
			if(nLastShowAdTime + nShowVideoAdTerm <= nCurrentTime) {
				StartCoroutine(CAdManager.Instance.ProcessAd(CAdManager.AD_TYPE.VIDEO_AD));
				PlayerPrefs.SetInt("LastShowBonusVideoAdTime", nCurrentTime);
            }
            else {
                StartCoroutine(CAdManager.Instance.ProcessAd(CAdManager.AD_TYPE.INTERSTITIAL_AD));
            }
		}
		m_objLoadingDialog.SetActive(true);

        while(CAdManager.Instance.IsEndShowAd() == false) {
            yield return new WaitForSeconds(0.1f);
        }

		yield return new WaitForSeconds(2f);

		if(CAdManager.Instance.IsSkipAd() == false) {
			if(bShuffle) {
				// A successful shuffle ad leaves m_bWatchShuffleAd set until the next
				// InitializeFactor, so once these two shuffles are spent the button shows the
				// disabled state instead of another ad offer.
				StartCoroutine(PlusShuffle(2));
				SaveBackup();

                CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.adImpressions, "levelUpShuffle");
			}
			else {
				m_bWatchBonusItemAd = true;
				m_objTownLevelUp.GetComponent<CTownLevelupDialog>().HideAdButton();
				m_objTownLevelUp.GetComponent<CTownLevelupDialog>().SetEnableClosing(true);
            }
		}
		else {
			if(bShuffle) {
				// A skipped shuffle ad clears the flag, so the button offers the ad again.
				m_bWatchShuffleAd = false;
			}
			else {
				m_objTownLevelUp.GetComponent<CTownLevelupDialog>().SetEnableClosing(true);
            }
		}
		m_objLoadingDialog.SetActive(false);

        // The callback runs whether or not the ad was skipped.
        if(complete != null) {
            complete();
        }
	}

	public int GetEnabledBlockCount() {
		return m_nEnableBlockCount;
	}

	public int GetEmptyBlockCount() {
		return m_nEmptyBlockCount;
	}

	/// <summary>
	/// Normal calls do nothing during tutorials or while a level-up dialog is pending. Popup mode
	/// shows only the next level, so 1200 population from level 0 first shows level 1, and level 2
	/// follows after that dialog closes and a later status update. Silent mode jumps straight to
	/// the target level and grows the map.
	/// </summary>
	void CheckTownLevel(bool bForce = false, bool bShowPopup = true) {
		if(bForce == false) {
			if(IsTutorialRound() == true || m_bWaitTownLevelUp == true) {
				return;
			}
		}
		int nCurPopulation = GetTotalScorePoint();
		
		int nTargetTownLevel = GetTownLevelAtPopulation(nCurPopulation);
		if(bShowPopup == true) {
			if(m_nTownLevel < nTargetTownLevel) {
				StartCoroutine(ShowTownLevelUp(m_nTownLevel + 1));
			}
		}
		else {
			m_nTownLevel = nTargetTownLevel;
			SetMapSizeToCurrentTownLevel();
		}
	}

	/// <summary>
	/// Enables cells one at a time until the count reaches the table size plus ad field bonuses,
	/// capped at the 36 cells of the grid.
	/// </summary>
	void SetMapSizeToCurrentTownLevel() {
		int nEnabledBlockCount = GetEnabledBlockCount();
		int nTargetCount = GetTownMapSizeAtLevel(m_nTownLevel) + m_nBonusFieldCount;
		if(nTargetCount > 36) {
			nTargetCount = 36;
		}
		Debug.Log("Town Level : " + m_nTownLevel + "/" + nEnabledBlockCount + "/" + nTargetCount);
		
		while(nEnabledBlockCount < nTargetCount) {
			PlusBlock();
			nEnabledBlockCount = GetEnabledBlockCount();
		}
	}

    /// <summary>
    /// True for the outer ring of the 6x6 grid.
    /// </summary>
    bool IsEdgeBlock(int nX, int nY) {
        if(nX == 0 || nX == 5) {
            return true;
        }
        if(nY == 0 || nY == 5) {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Enables one random disabled cell that touches an enabled cell orthogonally. While fewer than
	/// 12 cells are enabled, outer-ring cells are left out, so early growth stays inside the inner
	/// 4x4.
	/// </summary>
	void PlusBlock() {
        
		int nEnabledBlockCount = GetEnabledBlockCount();
		bool bUseEdgeFirst = (nEnabledBlockCount < 12);

		List<CBlock> listEmptyBlock = new List<CBlock>();
		for(int y = 0 ; y < 6 ; y++) {
			for(int x = 0 ; x < 6 ; x++) {
				if(bUseEdgeFirst == true && (x == 0 || x == 5 || y == 0 || y == 5)) {
					continue;
				}
				CBlock clsTarget = GetBlock(x, y);
				if(clsTarget == null || GetBlock(x, y).IsEnabled) {
					continue;
				}

				CBlock clsNeighbor = null;
				// 좌측
				clsNeighbor = GetBlock(x - 1, y);
				if(clsNeighbor && clsNeighbor.IsEnabled) {
					listEmptyBlock.Add(clsTarget);
					continue;
				}
				// 우측
				clsNeighbor = GetBlock(x + 1, y);
				if(clsNeighbor && clsNeighbor.IsEnabled) {
					listEmptyBlock.Add(clsTarget);
					continue;
				}
				// 상단
				clsNeighbor = GetBlock(x, y - 1);
				if(clsNeighbor && clsNeighbor.IsEnabled) {
					listEmptyBlock.Add(clsTarget);
					continue;
				}
				// 하단
				clsNeighbor = GetBlock(x, y + 1);
				if(clsNeighbor && clsNeighbor.IsEnabled) {
					listEmptyBlock.Add(clsTarget);
					continue;
				}
			}
		}
		
		if(listEmptyBlock.Count == 0) {
			return;
		}
		
		int index = UnityEngine.Random.Range(0, listEmptyBlock.Count);
		listEmptyBlock[index].IsEnabled = true;
		// The new cell is enabled and has no block, so both cached counts rise by one without a
		// full recount.
		m_nEnableBlockCount++;
		m_nEmptyBlockCount++;
        listEmptyBlock.Clear();
	}

	/// <summary>
	/// Returns ten flags indexed by BlockType value. Index 0 is true when any cell is empty. The
	/// rest come from testing each shape's offsets from GetBlockTypeMap at every anchor, largest
	/// index first.
	/// </summary>
	public List<bool> GetListCanPutBlockTypes() {
		List<bool> listCanPutBlockType = new List<bool>();
		for(int i = 0 ; i < 10 ; i++) {
			listCanPutBlockType.Add(false);
        }
        
		if(m_nEmptyBlockCount > 0) {
			listCanPutBlockType[0] = true;
		}

		for(int y = 0 ; y < 6 ; y++) {
			for(int x = 0 ; x < 6 ; x++) {
				for(int i = 9 ; i > 0 ; i--) {
					if(listCanPutBlockType[i]) {
						continue;
					}
					
					List<AXIS> listBlockMap = m_clsBlockGroupFirst.GetBlockTypeMap((CBlockGroup.BlockType)i);
					bool bCanPut = true;
					foreach(AXIS axis in listBlockMap) {
						CBlock clsBlock = GetBlock(x + axis.X, y + axis.Y);
						if(clsBlock == null || clsBlock.IsEnabled == false || clsBlock.GetProperty() != CBlock.Property.NA) {
							bCanPut = false;
							break;
						}
					}
					if(bCanPut) {
						listCanPutBlockType[i] = true;
						
						// A fit for type 9 marks 1 to 8 as fitting without testing them and
						// returns at once. Types 8 and 6 also mark 1 to 3, and types 7 and 5 also
						// mark 1, 2 and 4.
						if(i == 9) {
							listCanPutBlockType[1] = true;
							listCanPutBlockType[2] = true;
							listCanPutBlockType[3] = true;
							listCanPutBlockType[4] = true;
							listCanPutBlockType[5] = true;
							listCanPutBlockType[6] = true;
							listCanPutBlockType[7] = true;
							listCanPutBlockType[8] = true;
							
							return listCanPutBlockType;
						}
						else if(i == 8) {
							listCanPutBlockType[1] = true;
							listCanPutBlockType[2] = true;
							listCanPutBlockType[3] = true;
						}
						else if(i == 7) {
							listCanPutBlockType[1] = true;
							listCanPutBlockType[2] = true;
							listCanPutBlockType[4] = true;
						}
						else if(i == 6) {
							listCanPutBlockType[1] = true;
							listCanPutBlockType[2] = true;
							listCanPutBlockType[3] = true;
						}
						else if(i == 5) {
							listCanPutBlockType[1] = true;
							listCanPutBlockType[2] = true;
							listCanPutBlockType[4] = true;
						}
					}
				}
			}
		}
		return listCanPutBlockType;
	}

	public void OnAdFinished() {
		m_objTownLevelUp.GetComponent<CTownLevelupDialog>().OnPlusBonus(false);
	}

	/// <summary>
	/// Marks the dialog's bonus as pending, then runs the bonus ad and calls OnAdFinished when it
	/// completes.
	/// </summary>
	public void OnClickedAdBonus() {
		CMusicManager.Instance.PlayerEffect("Sounds/button_down");
		m_objTownLevelUp.GetComponent<CTownLevelupDialog>().OnPlusBonus(true);
		StartCoroutine(ProcessBonusAd(false, OnAdFinished));
	}
    
    /// <summary>
    /// Clears the saved board before rebuilding, and sets m_bOnProcessing so CheckGameOver stays
    /// idle until RestartStage finishes. It also stores the best score in PlayerPrefs.
    /// </summary>
    public void RetryGame(){

		ShowAd();

        CPlayBackup.Instance.ClearBackup();

        if(m_objTutorial != null) {
			m_objTutorial.SetActive(false);
        }
        m_objGameOverDialog.SetActive(false);

        CMusicManager.Instance.PlayerEffect("Sounds/button_down");

		m_clsBuildingManager.DestructBuildingAll();
        m_bOnProcessing = true;

		PlayerPrefs.SetInt("BestScore", m_nMyBestScore);

		CloseOption();
		InitializeStage();
	}

	public void GotoMain(){
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		StartCoroutine(ChangeScene("Main"));
	}

	public void GotoRanking(){
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        StartCoroutine(ChangeScene("Ranking"));
	}

	public void GetoTheme(){
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        StartCoroutine(ChangeScene("Shop"));
	}
    
    /// <summary>
    /// The backup is cleared before leaving, so leaving mid-round discards the saved board.
    /// </summary>
    IEnumerator ChangeScene(string strSceneName) {
        if(ShowAd()) {
            yield return new WaitForSeconds(2f);
        }

		if(m_objTutorial != null) {
			m_objTutorial.SetActive(false);
        }

        CPlayBackup.Instance.ClearBackup();
        
        CMusicManager.Instance.StopBGM();
        
        Application.LoadLevel(strSceneName);
    }

    void FinishedSharing(eShareResult _result){
    }

    public void OnShareImage() {
        ShareImage(m_nTotalScore, m_strLastFilePath);
	}

    /// <summary>
    /// Uses the native sharing sheet only when a messaging service is available. The attached path
    /// is empty when the round produced no capture.
    /// </summary>
    void ShareImage(int nScore, string strFilePath) {
        if (NPBinding.Sharing.IsMessagingServiceAvailable())
        {
            SocialShareSheet _shareSheet    = new SocialShareSheet();
            _shareSheet.Text              = string.Format("[My Little Town] The population of my town is {0:N0} people.", nScore);
            _shareSheet.AttachImageAtPath(strFilePath);
            NPBinding.UI.SetPopoverPointAtLastTouchPosition();
            NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);

            CAnalyticsManager.Instance.SetSingleEventData(CAnalyticsManager.share, "shareScore", nScore);
        }
    }

	/// <summary>
	/// Flips the stored sound setting and its icon. The click sound is requested only in the branch
	/// that turns sound off.
	/// </summary>
	public void SoundOnOff(){

		bool bSoundOn = !CMusicManager.Instance.IsSoundOn;

		if(bSoundOn) {
			m_objSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
			m_objSound.GetComponent<Image>().SetNativeSize();
			CMusicManager.Instance.SetSoundOnOff(true);
		}
		else {
			m_objSound.GetComponent<Image>().sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
			m_objSound.GetComponent<Image>().SetNativeSize();
			CMusicManager.Instance.SetSoundOnOff(false);
            CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        }
	}

	public void CloseOption(){
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		m_objOptionDialog.SetActive(false);
	}

	public void OpenOption(){
        if(IsGamePaused()) {
            return;
        }

        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		m_objOptionDialog.SetActive(true);
	}

    /// <summary>
    /// Paused while the options dialog or shuffle tutorial is open, or while m_bOnProcessing is
    /// set.
    /// </summary>
    public bool IsGamePaused() {
        if(m_objOptionDialog.activeSelf || m_bOnProcessing == true) {
            return true;
        }

        if(m_objShuffleTutorialDialog && m_objShuffleTutorialDialog.activeSelf) {
            return true;
        }

        return false;
    }

	/// <summary>
	/// Keeps buildings in step with the cells. A negative level removes a building, an unchanged
	/// level is skipped, and any other change rebuilds from the old building level to the new one.
	/// </summary>
	void UpdateBuilding() {
		for(int y = 0 ; y < 6 ; y++) {
			for(int x = 0 ; x < 6 ; x++) {
				CBlock clsBlock = GetBlock(x, y);
				if(clsBlock.IsEnabled == false) {
					continue;
                }
                
                if(clsBlock.Level < 0) {
					if(clsBlock.HaveBuilding) {
						m_clsBuildingManager.DestructBuilding(clsBlock.GetAxis());
						clsBlock.HaveBuilding = false;
                    }
					continue;
                }

				if(clsBlock.HaveBuilding && clsBlock.BuildingLevel == clsBlock.Level) {
					continue;
				}
				m_clsBuildingManager.ConstructBuilding(clsBlock.BuildingLevel, clsBlock.Level, clsBlock.GetAxis(), -1);
				clsBlock.HaveBuilding = true;
				clsBlock.BuildingLevel = clsBlock.Level;
			}
		}
	}

    /// <summary>
    /// Capture preview timeline: the backdrop fades in over 0.2 s and the picture fades in from 0.2
    /// to 0.4 s. At 1 s the preview moves up and shrinks to 0.73 over 0.2 s, then is pasted into
    /// the result dialog and hidden.
    /// </summary>
    void OnShutter(Sprite sprCapture) {

        m_objCaptureResult.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
        m_objCaptureResult.transform.localPosition = new Vector3(0f, 725.4f, -2.0f);
        m_objCaptureResult.SetActive(true);

        m_asCaptureSound.Play();

        LeanTween.value(m_objCaptureBack, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 0.2f).setOnUpdate((Color val) => {
            m_objCaptureBack.GetComponent<Image>().color = val;
        });

        m_objCapture.GetComponent<Image>().sprite = sprCapture;
        LeanTween.value(m_objCapture, new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), 0.2f).setOnUpdate((Color val) => {
            m_objCapture.GetComponent<Image>().color = val;
        }).setDelay(0.2f);

        LeanTween.moveLocal(m_objCaptureResult, new Vector2(0f, 110f), 0.2f).setDelay(1f).setOnComplete(() => {
            m_objGameOverDialog.GetComponent<CGameOverDialog>().CapturePasted(sprCapture);
            m_objCaptureResult.SetActive(false);
		});
        LeanTween.scale(m_objCaptureResult, new Vector3(0.73f, 0.73f, 1), 0.2f).setDelay(1f);
    }

	/// <summary>
	/// Copies a strip from the top of the current frame, centred horizontally, into a PNG file.
	/// ReadPixels needs the finished frame, so callers run it after WaitForEndOfFrame.
	/// </summary>
	void CaptureToFile(int nX, int nY, string strFilepath) {
		Texture2D texMainImage = new Texture2D(nX, nY);
		texMainImage.ReadPixels(new Rect((Screen.width - nX) / 2, Screen.height - nY, nX, nY), 0, 0);
		texMainImage.Apply();

		Debug.Log(strFilepath);

		SaveTextureToFile(texMainImage, strFilepath);

		Destroy(texMainImage);
		texMainImage = null;
	}

    /// <summary>
    /// Hides the UI and captures a clean board, then shows the floating objects and captures the
    /// copy recorded in history. It loads that copy back as a sprite cropped to the layout width,
    /// then shows the score board and builds the share image. The shutter animation and result
    /// dialog come last.
    /// </summary>
    IEnumerator CaptureImage(int nScore) {

        int nSkinId = CSingletonGameObj<CSkinManager>.Instance.GetGameSkinId(false);
		m_objOptionButton.SetActive(false);
        m_objBestScore.SetActive(false);
        m_objScoreBoard.SetActive(false);
        foreach(GameObject obj in m_listFloatingObj) {
            obj.SetActive(false);
        }
        if(m_objCoinView) {
            m_objCoinView.SetActive(false);
        }

        yield return new WaitForEndOfFrame();

        // Sizes are scaled from a 1920-pixel-high layout. For example, a 1280-high screen gives a
        // 314-pixel strip and a 720-pixel sprite width; a screen narrower than that keeps its width.
        float fRatio = (float)Screen.height / 1920f;
        int nY = (int)(472f * fRatio);
        int nX = Screen.width;
        // Sprite crop: a 1280-high, 800-wide screen keeps 720 pixels, starting 40 pixels from the
        // left.
        int nOrginX = Mathf.Min((int)(1080f * fRatio), nX);
        string strFilename = string.Format("Main_Rank_{0}.png", m_nPlayCount);
        string strFilepath = string.Format(Application.persistentDataPath + "/" + strFilename);
        CaptureToFile(nX, nY, strFilepath);

        foreach(GameObject obj in m_listFloatingObj) {
            obj.SetActive(true);
        }
        yield return new WaitForEndOfFrame();

        strFilename = string.Format("Rank_{0}.png", m_nPlayCount);
        strFilepath = string.Format(Application.persistentDataPath + "/" + strFilename);
        CaptureToFile(nX, nY, strFilepath);
        CHistoryManager.Instance.SetHistory(nScore, GetTownLevelAtPopulation(nScore), strFilename, nSkinId);

        Texture2D tex = new Texture2D(nX, nY, TextureFormat.ARGB32, false);
        byte[] data = File.ReadAllBytes(strFilepath);
        tex.LoadImage(data);
        Sprite sprCapture = Sprite.Create(tex, new Rect((nX - nOrginX) / 2f, 0, nOrginX, nY), new Vector2(0.5f, 0.5f));

        m_objScoreBoard.SetActive(true);
        yield return new WaitForEndOfFrame();

        strFilepath = string.Format(Application.persistentDataPath + "/Share.png");
        CaptureShareImage(nX, nY, strFilepath);
        m_strLastFilePath = strFilepath;

		m_objOptionButton.SetActive(true);
        m_objBestScore.SetActive(true);
		if(m_objCoinView) {
			m_objCoinView.SetActive(true);
		}


        OnShutter(sprCapture);
        ShowGameOver(sprCapture);
    }

    /// <summary>
    /// Builds a share image with a solid band under the screen strip, with the localized title
    /// sprite drawn into the band. A title wider than the screen is drawn at half size by taking
    /// every second pixel; if even half is wider, nothing is written. For example, a 1200x200 title
    /// on a 1080-wide screen gives a 100-pixel band with a 600-pixel title starting at x 240.
    /// </summary>
    void CaptureShareImage(int nX, int nY, string strFilepath) {
		Sprite sprMainText = Resources.Load(CLocalizationManager.Instance.GetLocString("FILENAME_SCOREPOSTING"), typeof(Sprite)) as Sprite;
		Texture2D texMainText = sprMainText.texture;
        if(texMainText.width / 2 > nX) {
            return;
        }

		int nStartY = texMainText.height;
		if(texMainText.width > nX) {
			nStartY /= 2;
		}
		Texture2D texCaptureResult = new Texture2D(nX, nY + nStartY);
		
		Color MemoColor = new Color (0.4392157f, 0.4627451f, 0.4117647f, 1f);
		Color[] MemoPixels = new Color [nX * nStartY]; // 가로 픽셀 수 * 세로 픽셀 수
		for (int i = 0; i < nX * nStartY; i++) {
			MemoPixels [i] = MemoColor;
		}
		texCaptureResult.SetPixels(0, 0, nX, nStartY, MemoPixels);
		// Texture rows start at the bottom, so the band fills rows below nStartY and the screen
		// strip is read in above it.
		texCaptureResult.ReadPixels(new Rect((Screen.width - nX) / 2, Screen.height - nY, nX, nY), 0, nStartY);

        if(texMainText.width > nX) {
            int nStartX = (texCaptureResult.width - texMainText.width / 2) / 2;
            int nY2 = 0;
            for(int i = 0 ; i < texMainText.height ; i+= 2) {
                int nX2 = 0;
			    for(int j = 0 ; j < texMainText.width ; j+= 2) {
				    texCaptureResult.SetPixel(nStartX + nX2, nY2, texMainText.GetPixel(j, i));
                    nX2++;
			    }
                nY2++;
            }
		}
        else {
			int nStartX = (texCaptureResult.width - texMainText.width) / 2;
			for(int i = 0 ; i < texMainText.height ; i++) {
				for(int j = 0 ; j < texMainText.width ; j++) {
					texCaptureResult.SetPixel(nStartX + j, i, texMainText.GetPixel(j, i));
				}
			}
		}

		texCaptureResult.Apply();

		SaveTextureToFile(texCaptureResult, strFilepath);

        Destroy(texCaptureResult);
        texCaptureResult = null;
	}

	/// <summary>
	/// Encodes as PNG and writes with FileMode.Create, replacing any file at that path.
	/// </summary>
	void SaveTextureToFile(Texture2D tex2d, string strFilename) {
		byte[] bytes = tex2d.EncodeToPNG();
		
		FileStream file = File.Open(strFilename, FileMode.Create);
		BinaryWriter writer = new BinaryWriter(file);
		writer.Write(bytes);
		file.Close();
	}

	/// <summary>
	/// Builds the tutorial overlay once, then points it at the current tutorial round.
	/// </summary>
	void PrepareTutorial(){
		if(m_objTutorial == null) {
			GameObject objPrefab = Resources.Load("Tutorial") as GameObject;
			m_objTutorial = Instantiate(objPrefab) as GameObject;
			m_objTutorial.GetComponent<CTutorialAnimator>().Initialize(this);
			m_objTutorial.transform.SetParent(m_objTutorialParent.transform);
			m_objTutorial.transform.localPosition = new Vector3(0f, -67f, 0f);
			m_objTutorial.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		m_objTutorial.SetActive(true);
		m_objTutorial.GetComponent<CTutorialAnimator>().SetTutorialLevel(m_nPlayCount);
	}

	// Update is called once per frame
	void Update () {
		CheckGameOver();
        if(Input.GetKeyDown(KeyCode.Escape)) {
            if(m_objEndTutorialDialog.activeSelf) {
                CloseEndTutorialPopup();
            }
			else {
                if(IsGamePaused() == false) {
                    OpenOption();
                }
            }
        }
	}

    /// <summary>
    /// Tutorial rounds are never restored. m_bOnProcessing is held during the restore and cleared
    /// on every return path.
    /// </summary>
    bool CheckBackup() {
        m_bOnProcessing = true;
        if(IsTutorialRound() == false) {
            // Game backup
            List<BlockInfo> listBlockInfo;
            int nTownLevel;
			int nShuffleCount;
			bool bWatchAd;

            if(CPlayBackup.Instance.LoadBackup(false, out listBlockInfo, out nTownLevel, out nShuffleCount, out bWatchAd) == false) {
                m_bOnProcessing = false;
                return false;
            }
            else {
                ApplyBackup(listBlockInfo, nTownLevel, nShuffleCount, bWatchAd);
                m_bOnProcessing = false;
                return true;
            }
        }
        m_bOnProcessing = false;
        return false;
    }

    /// <summary>
    /// Rebuilds the board from a snapshot. It rolls fresh factors, destroys the old cells at once
    /// and builds a new grid, then replays enabled state, coin markers and block levels. A stored
    /// town level of -1 is recomputed from population.
    /// </summary>
    void ApplyBackup(List<BlockInfo> listBlockInfo, int nTownLevel, int nShuffleCount, bool bWatchAd) {
        Debug.Log("ApplyBackup");

        InitializeFactor();

        foreach(GameObject objBlock in m_objListBaseBlock) {
			if(objBlock == null) {
				continue;
			}
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			clsBlock.Reset();
			Destroy(clsBlock.gameObject, 0f);
		}

		m_objListBaseBlock.Clear();

        PrepareBlocks(m_nMaxWidth, m_nMaxHeight);

        foreach(BlockInfo clsBlockInfo in listBlockInfo) {
            CBlock clsBlock = GetBlock(clsBlockInfo.axis.X, clsBlockInfo.axis.Y);
            clsBlock.IsEnabled = clsBlockInfo.bEnable;
			if(clsBlockInfo.bCoinBlock == true) {
				clsBlock.SetCoinBlock(false);

                // A restored coin block also restarts the coin countdown.
                m_bExistCoinBlock = true;
                m_nRemainCoinCreateTurn = GetNextCoinCreateTurn();
			}
            if(clsBlock.IsEnabled == true && clsBlockInfo.nLevel >= 0) {
                CreateBlock(clsBlock, clsBlockInfo.nLevel);
            }
        }

		UpdateBlockStatus();
		UpdateBuilding();

		int nCurrentPopulation = GetTotalScorePoint();
		if(nTownLevel == -1) {
			m_nTownLevel = GetTownLevelAtPopulation(nCurrentPopulation);
		} else {
			m_nTownLevel = nTownLevel;
		}
		m_nShuffleCount = nShuffleCount;
		m_bWatchShuffleAd = bWatchAd;
		UpdateShuffleText();

        {
            CBlockGroup.BlockType type1;
            CBlockGroup.BlockType type2;
            List<BlockInfo> listBlock1;
            List<BlockInfo> listBlock2;
            // Both tray snapshots must load, or both trays are refilled fresh.
            if(CPlayBackup.Instance.LoadGroupBackup(1, out type1, out listBlock1) == true && 
               CPlayBackup.Instance.LoadGroupBackup(2, out type2, out listBlock2) == true) {
			    m_clsBlockGroupFirst.ApplyBlock(type1, listBlock1);
			    m_clsBlockGroupSecond.ApplyBlock(type2, listBlock2);
            }
            else {
				m_clsBlockGroupFirst.Refresh(true, false);
				m_clsBlockGroupSecond.Refresh(true, false);
			}
		}

		// Popup mode catches any level the restored population has passed beyond the stored town
		// level.
		CheckTownLevel(false, true);
    }

    /// <summary>
    /// Places a green block of nLevel onto a cell by merging a new tray-style block into it.
    /// </summary>
    void CreateBlock(CBlock clsBlock, int nLevel) {
        
        GameObject objBlockObj = (GameObject)Instantiate(m_clsBlockGroupFirst.m_clsBlockBase.gameObject);
        objBlockObj.GetComponent<SpriteRenderer>().sortingOrder = 50;
		objBlockObj.SetActive(true);
		
		CBlock clsBlockTemp = objBlockObj.GetComponent<CBlock>();
        clsBlockTemp.IsBaseBlock = false;

		clsBlockTemp.SetProperty(CBlock.Property.Green);
		clsBlockTemp.SetLevel(nLevel);
		
		clsBlockTemp.SetTarget(clsBlock.gameObject);
		clsBlockTemp.MergeTarget(-1);
		clsBlockTemp.SetManager(this);
	}

    /// <summary>
    /// Snapshot of tray blocks for SaveGroupBackup.
    /// </summary>
    List<BlockInfo> GetBlockInfoList(List<GameObject> listBlock) {
		List<BlockInfo> listResult = new List<BlockInfo>();
		foreach(GameObject objBlock in listBlock) {
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
            listResult.Add(new BlockInfo(clsBlock.GetAxis(), clsBlock.enabled, clsBlock.Level, clsBlock.GetProperty(), clsBlock.IsCoinBlock));
		}

		return listResult;
	}

	/// <summary>
	/// Marks a random empty cell as a coin block and restarts the countdown. With no empty cell it
	/// leaves both unchanged.
	/// </summary>
	void CreateCoinBlock() {
		List<GameObject> listBlock = GetEmptyBlockObjectList();
		if(listBlock == null || listBlock.Count == 0) {
			return;
		}
		GameObject objBlock = listBlock[UnityEngine.Random.Range(0, listBlock.Count)];
		objBlock.GetComponent<CBlock>().SetCoinBlock(true);
		
		m_bExistCoinBlock = true;
		m_nRemainCoinCreateTurn = GetNextCoinCreateTurn();

        SaveBackup();
	}

	/// <summary>
	/// Adds 5 to 10 turns before the next coin block.
	/// </summary>
	public void CollectedCoins() {
		m_bExistCoinBlock = false;
		m_nRemainCoinCreateTurn += UnityEngine.Random.Range(5, 11);

        SaveBackup();
	}

	/// <summary>
	/// Uniform over 0 to 25 turns; the integer Random.Range excludes its upper bound.
	/// </summary>
	int GetNextCoinCreateTurn(){
		return UnityEngine.Random.Range(0, 26);
	}

	/// <summary>
	/// Snapshots every cell with the town level, shuffle count and ad flag.
	/// </summary>
	void SaveBackup() {
		
		List<BlockInfo> listBlockInfo = new List<BlockInfo>();
        foreach(GameObject objBlock in m_objListBaseBlock) {
			CBlock clsBlock = objBlock.GetComponent<CBlock>();
			listBlockInfo.Add(new BlockInfo(clsBlock.GetAxis(), clsBlock.IsEnabled, clsBlock.Level, clsBlock.GetProperty(), clsBlock.IsCoinBlock));
        }

		CPlayBackup.Instance.SaveBackup(m_nTownLevel, m_nShuffleCount, m_bWatchShuffleAd, listBlockInfo);
	}
	
	/// <summary>
	/// Slot 1 holds the first tray; any other group is saved to slot 2 as the second tray.
	/// </summary>
	public void SaveGroupBackup(CBlockGroup clsBlockGroup) {
		if(clsBlockGroup == m_clsBlockGroupFirst) {
			CPlayBackup.Instance.SaveGroupBackup(1, m_clsBlockGroupFirst.GetBlockType(), GetBlockInfoList(m_clsBlockGroupFirst.GetBlockList()));
		}
		else {
			CPlayBackup.Instance.SaveGroupBackup(2, m_clsBlockGroupSecond.GetBlockType(), GetBlockInfoList(m_clsBlockGroupSecond.GetBlockList()));
		}
	}
    
	/// <summary>
	/// Read-only row of the town table built by InitTownInfos.
	/// </summary>
	public class TownInfo {
		public TownInfo(int nTownLevel, string strTownName, int nMinPopulation, int nBonuShuffleCount, int nMapSize, int nAdBounsFieldCount, int nAdBounsShuffleCount) {
			TownLevel = nTownLevel;
			TownName = strTownName;
			MinPopulation = nMinPopulation;
			BonusShuffleCount = nBonuShuffleCount;
			MapSize = nMapSize;
			AdBonusFieldCount = nAdBounsFieldCount;
			AdBonusShuffleCount = nAdBounsShuffleCount;
		}

		public int TownLevel { get; private set; }
		public string TownName { get; private set; }
		public int MinPopulation { get; private set; }
		public int MapSize { get; private set; }
		public int BonusShuffleCount { get; private set; }
		public int AdBonusFieldCount { get; private set; }
		public int AdBonusShuffleCount { get; private set; }
	}
}
