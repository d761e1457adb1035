using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The play scene "Game" (CGameManager, the two CBlockGroups, the board, CBuildingManager, CSkinManager) and the
	/// prefabs it loads: BaseGrid, NumberLabel, Result Score, Tutorial, ShuffleTutorialDialog, FlyingEffect,
	/// Prefabs/EarnCoinEffect.
	/// </summary>
	/// <remarks>
	/// World space, camera at (0, 0): screen x = 540 + 100 * x, screen y = 960 + 100 * y. CGameManager puts the board's
	/// top-left cell at (-4.07, 3.84); cells are 1.468 units (the BLOCK_SCALE of the 1-unit placeholder art) plus the
	/// script's 0.16 gap, so the cells sit at screen x 133, 296, 459, 621, 784, 947 (columns 0..5) and screen y 1344,
	/// 1181, 1018, 856, 693, 530 (rows 0..5). The queued groups rest at screen (320, 260) and (760, 260). A picked-up
	/// group floats 1.6 units above the finger, so a drag that ends 160 px below a cell drops a single block on it.
	/// </remarks>
	public static class GameScene
	{
		public const float BLOCK_SCALE = 1.468f;
		public static readonly Vector2 FirstGroupPosition = new Vector2(-2.2f, -7.0f);
		public static readonly Vector2 SecondGroupPosition = new Vector2(2.2f, -7.0f);

		public static void Register()
		{
			EngineHost.RegisterScene("Game", BuildScene);
			EngineHost.RegisterPrefab("BaseGrid", () => BuildBlock("BaseGrid").gameObject);
			EngineHost.RegisterPrefab("NumberLabel", BuildNumberLabel);
			EngineHost.RegisterPrefab("Result Score", BuildResultScore);
			EngineHost.RegisterPrefab("Tutorial", BuildTutorial);
			EngineHost.RegisterPrefab("ShuffleTutorialDialog", BuildShuffleTutorialDialog);
			EngineHost.RegisterPrefab("FlyingEffect", BuildFlyingEffect);
			EngineHost.RegisterPrefab("Prefabs/EarnCoinEffect", BuildEarnCoinEffect);
		}

		static SpriteRenderer SpriteObj(string name, GameObject parent, string spritePath, float x, float y)
		{
			SpriteRenderer spr = Build.Add<SpriteRenderer>(name, parent);
			if (spritePath != null)
				spr.sprite = Resources.Load(spritePath, typeof(Sprite)) as Sprite;
			Build.At(spr.gameObject, x, y);
			return spr;
		}

		static Text TextAt(string name, GameObject parent, float x, float y)
		{
			Text ui = Build.Text(name, parent);
			Build.At(ui.gameObject, x, y);
			return ui;
		}

		static Image ImageAt(string name, GameObject parent, string spritePath, float x, float y)
		{
			Image ui = Build.Image(name, parent, spritePath);
			Build.At(ui.gameObject, x, y);
			return ui;
		}

		// A board cell or a queued piece: the cell's sprite, a level number child, a coin mark child, the move sound and
		// one merge sound per step of a 4-fold combo (CBlock.MergeBlocks plays index 0 alone, or 1..4 in a combo).
		static CBlock BuildBlock(string name)
		{
			GameObject obj = Build.Obj(name);
			SpriteRenderer spr = obj.AddComponent<SpriteRenderer>();
			spr.sprite = Resources.Load("Blocks/block_empty", typeof(Sprite)) as Sprite;
			spr.sortingOrder = 30;

			CBlock clsBlock = obj.AddComponent<CBlock>();
			clsBlock.m_spriteNumber = SpriteObj("Number", obj, null, 0.0f, 0.0f);
			clsBlock.m_spriteNumber.sortingOrder = 32;
			clsBlock.m_spriteNumber.gameObject.SetActive(false);
			clsBlock.m_spriteCoin = SpriteObj("Coin", obj, "UI/img_coin", 0.0f, 0.0f);
			clsBlock.m_spriteCoin.sortingOrder = 33;
			clsBlock.m_spriteCoin.gameObject.SetActive(false);
			clsBlock.m_asBlockMove = obj.AddComponent<AudioSource>();
			clsBlock.m_asBlockMerge = new AudioSource[5];
			for (int i = 0; i < clsBlock.m_asBlockMerge.Length; i++)
				clsBlock.m_asBlockMerge[i] = obj.AddComponent<AudioSource>();
			// Scaled once its children are made: Build keeps a child's world scale when parenting it.
			obj.transform.localScale = new Vector3(BLOCK_SCALE, BLOCK_SCALE, 1.0f);
			return clsBlock;
		}

		// A queued group: its box is what a touch picks up (about the 2x2 cells of the largest shape at rest).
		static CBlockGroup BuildGroup(string name, Vector2 position, CBlock clsBlockBase, Camera cam, CGameManager clsManager)
		{
			GameObject obj = Build.At(Build.Obj(name), position.x, position.y);
			obj.AddComponent<BoxCollider>().size = new Vector3(2.3f, 2.3f, 1.0f);
			SpriteRenderer sprBack = SpriteObj("GroupBackground", obj, "UI/bg_block_group", 0.0f, 0.0f);
			sprBack.sortingOrder = 20;

			CBlockGroup clsGroup = obj.AddComponent<CBlockGroup>();
			clsGroup.m_clsBlockBase = clsBlockBase;
			clsGroup.m_MainCamera = cam;
			clsGroup.m_objBackground = sprBack.gameObject;
			clsGroup.m_clsManager = clsManager;
			clsGroup.m_asBlockPush = obj.AddComponent<AudioSource>();
			return clsGroup;
		}

		static void BuildScene()
		{
			Camera cam = MainScene.Camera().GetComponent<Camera>();

			// Town view in world space, the top strip of the screen that the game-over capture reads.
			// Parents are moved or scaled once their children are made: Build keeps a child's world position and scale
			// when parenting it.
			GameObject town = Build.Obj("Town");
			SpriteRenderer sprSky = SpriteObj("SkyPattern", town, null, 0.0f, 1.2f);
			SpriteRenderer sprMountain = SpriteObj("Mountain", town, null, 0.0f, 0.0f);
			SpriteRenderer sprLand = SpriteObj("LandPattern", town, null, 0.0f, -1.4f);

			CSkinManager clsSkin = Build.Add<CSkinManager>("SkinManager", null);
			clsSkin.m_objSkyPattern = sprSky.gameObject;
			clsSkin.m_objMountain = sprMountain.gameObject;
			clsSkin.m_objLandPattern = sprLand.gameObject;
			clsSkin.m_listSkinObject = MainScene.SkinDecorations(town);

			// Buildings stand at local (X, Y) per cell: scaled down, the 6x6 of them fit the strip.
			CBuildingManager clsBuilding = Build.Add<CBuildingManager>("BuildingManager", town);
			Build.At(clsBuilding.gameObject, -1.5f, -1.6f);
			clsBuilding.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
			// Hidden for the capture without floating objects.
			SpriteRenderer sprCloud = SpriteObj("Cloud", town, "img_cloud", -3.5f, 1.6f);
			Build.At(town, 0.0f, 7.2f);

			CGameManager clsGame = Build.Add<CGameManager>("GameManager", null);
			clsGame.m_camMain = cam;
			clsGame.m_clsBuildingManager = clsBuilding;
			clsGame.m_listFloatingObj = new System.Collections.Generic.List<GameObject> { sprCloud.gameObject };
			clsGame.m_asTownLevelUp = clsGame.gameObject.AddComponent<AudioSource>();
			clsGame.m_asCaptureSound = clsGame.gameObject.AddComponent<AudioSource>();

			// The board, where CGameManager.ArrangeBlockOrigin puts it (a restored round never calls that): filled with
			// copies of the inactive template.
			clsGame.m_objParent = Build.Obj("Board");
			clsGame.m_objParent.transform.position = new Vector3(-4.07f, 3.84f, -10.0f);
			CBlock clsBlockBase = BuildBlock("Block");
			clsBlockBase.gameObject.SetActive(false);
			clsGame.m_clsBlockBase = clsBlockBase;

			clsGame.m_clsBlockGroupFirst = BuildGroup("FirstGroup", FirstGroupPosition, clsBlockBase, cam, clsGame);
			clsGame.m_clsBlockGroupSecond = BuildGroup("SecondGroup", SecondGroupPosition, clsBlockBase, cam, clsGame);
			clsGame.m_objFirstGroup = clsGame.m_clsBlockGroupFirst.gameObject;
			clsGame.m_objSecondGroup = clsGame.m_clsBlockGroupSecond.gameObject;

			// UI in canvas pixels (1080x1920, centre origin), scaled to world units as a camera canvas is.
			GameObject canvas = Build.Obj("Canvas");

			clsGame.m_objOptionButton = MainScene.Btn("Pause", canvas, clsGame.OpenOption, -470.0f, 870.0f);

			GameObject scoreBoard = Build.At(Build.Obj("ScoreBoard", canvas), 0.0f, 560.0f);
			CScoreBoard clsScoreBoard = scoreBoard.AddComponent<CScoreBoard>();
			clsScoreBoard.m_objScore = Build.At(Build.LayerText("Population", scoreBoard), 0.0f, 0.0f);
			clsGame.m_objTextScorePopulation = Build.At(Build.LayerText("TextPopulation", scoreBoard), 0.0f, 60.0f);
			clsGame.m_objScoreBoard = scoreBoard;

			GameObject bestScore = Build.At(Build.Obj("BestScore", canvas), 0.0f, 480.0f);
			clsGame.m_uiBestText = Build.At(Build.LayerText("TextBest", bestScore), -120.0f, 0.0f);
			clsScoreBoard.m_objBestScore = Build.At(Build.LayerText("Best", bestScore), 60.0f, 0.0f);
			clsGame.m_objBestScore = bestScore;

			clsGame.m_objShuffleButton = MainScene.Btn("Shuffle", canvas, () => clsGame.Shuffle(true), 0.0f, -700.0f);
			clsGame.m_objShuffleCount = Build.At(Build.LayerText("ShuffleCount", clsGame.m_objShuffleButton), 50.0f, 50.0f);
			clsGame.m_objShuffleText = Build.At(Build.LayerText("ShuffleText", canvas), 0.0f, -800.0f);

			GameObject stageClear = Build.Obj("StageClear", canvas);
			Build.Text("StageClearText", stageClear);
			clsGame.m_objStageClear = stageClear;

			clsGame.m_objGameResultScoreGroup = Build.Obj("ResultScoreGroup", canvas);
			clsGame.m_objPadImage = Build.Image("PadImage", canvas).gameObject;
			clsGame.m_objPadImage.SetActive(false);

			clsGame.m_objTownLevelUp = BuildTownLevelUp(canvas, clsGame);
			clsGame.m_objGameOverDialog = BuildGameOver(canvas, clsGame);

			// Pause dialog
			GameObject option = Build.Image("OptionDialog", canvas, "UI/bg_dialog").gameObject;
			clsGame.m_objTextPauseTitle = Build.At(Build.LayerText("TextPauseTitle", option), 0.0f, 300.0f);
			MainScene.Btn("Resume", option, clsGame.CloseOption, 380.0f, 380.0f);
			clsGame.m_objTextPauseSound = MainScene.LabelledButton("Sound", option, clsGame.SoundOnOff, "TextPauseSound", -300.0f, 0.0f);
			clsGame.m_objSound = MainScene.Parent(clsGame.m_objTextPauseSound);
			clsGame.m_objTextPauseRetry = MainScene.LabelledButton("Retry", option, clsGame.RetryGame, "TextPauseRetry", 0.0f, 0.0f);
			clsGame.m_objTextPauseHome = MainScene.LabelledButton("Home", option, clsGame.GotoMain, "TextPauseHome", 300.0f, 0.0f);
			option.SetActive(false);
			clsGame.m_objOptionDialog = option;

			// End-of-tutorial popup
			GameObject endTutorial = Build.Image("EndTutorialDialog", canvas, "UI/bg_dialog").gameObject;
			clsGame.m_objTextEndTutorialTitle = Build.At(Build.LayerText("TextEndTutorialTitle", endTutorial), 0.0f, 250.0f);
			clsGame.m_objTextEndTutorialDesc = Build.Text("TextEndTutorialDesc", endTutorial).gameObject;
			clsGame.m_objTextEndTutorialOk = MainScene.LabelledButton("Ok", endTutorial, clsGame.CloseEndTutorialPopup, "TextEndTutorialOk", 0.0f, -250.0f);
			endTutorial.SetActive(false);
			clsGame.m_objEndTutorialDialog = endTutorial;

			// The shutter: the captured town flashes, then shrinks into the game-over dialog.
			GameObject captureResult = Build.Obj("CaptureResult", canvas);
			clsGame.m_objCaptureBack = Build.Image("CaptureBack", captureResult, "UI/img_capture_back").gameObject;
			clsGame.m_objCapture = Build.Image("Capture", captureResult).gameObject;
			captureResult.SetActive(false);
			clsGame.m_objCaptureResult = captureResult;

			// Coin view, tutorial and shuffle tutorial go here, over the rest.
			clsGame.m_objTutorialParent = Build.Obj("TutorialParent", canvas);

			clsGame.m_objLoadingDialog = Build.Image("Loading", canvas, "UI/img_loading").gameObject;
			clsGame.m_objLoadingDialog.SetActive(false);

			canvas.transform.localScale = new Vector3(0.01f, 0.01f, 1.0f);
		}

		static GameObject BuildTownLevelUp(GameObject canvas, CGameManager clsGame)
		{
			GameObject root = Build.Obj("TownLevelUp", canvas);
			CTownLevelupDialog clsDialog = root.AddComponent<CTownLevelupDialog>();
			clsDialog.m_uiImageDim = Build.Image("Dim", root, "UI/img_dim");

			// CParticleSort copies the sorting layer to the particles' renderer.
			GameObject[] celebrate = new GameObject[2];
			for (int i = 0; i < celebrate.Length; i++)
			{
				celebrate[i] = Build.Obj("Celebrate" + (i + 1), root);
				celebrate[i].AddComponent<ParticleSystem>();
				celebrate[i].AddComponent<ParticleSystemRenderer>();
				celebrate[i].AddComponent<CParticleSort>();
			}
			clsDialog.m_ptsCelebrate1 = celebrate[0].GetComponent<ParticleSystem>();
			clsDialog.m_ptsCelebrate2 = celebrate[1].GetComponent<ParticleSystem>();

			GameObject dialog = Build.Image("LevelUpDialog", root, "UI/bg_levelup").gameObject;
			clsDialog.m_objDialog = dialog;
			clsDialog.m_uiImageIcon = ImageAt("TownBadge", dialog, null, 0.0f, 250.0f);
			clsDialog.m_uiTextTownName = TextAt("TownName", dialog, 0.0f, 100.0f);
			clsDialog.m_uiTextTownDesc = TextAt("TownDesc", dialog, 0.0f, 20.0f);

			// Rewards: CTownLevelupDialog lays out field and shuffle, or population for a level-jump start.
			GameObject field = Build.Image("Field", dialog, "UI/bonus_field").gameObject;
			clsDialog.m_objField = field;
			clsDialog.m_objTextReward1 = TextAt("TextReward1", field, 0.0f, -80.0f).gameObject;
			clsDialog.m_uiTextFieldCount = TextAt("FieldCount", field, 120.0f, 0.0f);
			GameObject shuffle = Build.Image("ShuffleReward", dialog, "UI/bonus_shuffle").gameObject;
			clsDialog.m_objShuffle = shuffle;
			clsDialog.m_objTextReward2 = TextAt("TextReward2", shuffle, 0.0f, -80.0f).gameObject;
			clsDialog.m_uiTextShuffleCount = TextAt("ShuffleCount", shuffle, 120.0f, 0.0f);
			GameObject population = Build.At(Build.Obj("PopulationReward", dialog), 0.0f, -148.0f);
			clsDialog.m_objPopulation = population;
			clsDialog.m_objTextPopulation = TextAt("TextPopulation", population, 0.0f, -80.0f).gameObject;
			clsDialog.m_uiTextPopulationCount = TextAt("PopulationCount", population, 0.0f, 0.0f);
			GameObject itemCount = Build.At(Build.Image("ItemCount", dialog, "UI/icon_item").gameObject, 300.0f, 250.0f);
			clsDialog.m_objItemCount = itemCount;
			clsDialog.m_uiTextItemCount = TextAt("ItemCountText", itemCount, 0.0f, 0.0f);
			clsDialog.m_uiImageItemUnlimited = ImageAt("ItemUnlimited", itemCount, "UI/icon_unlimited", 0.0f, 0.0f);

			// Ad bonus: the ad button sits in the bonus panel, which a level without a bonus hides.
			GameObject bonus = Build.At(Build.Obj("BonusInfo", dialog), 0.0f, -350.0f);
			clsDialog.m_objBonusInfo = bonus;
			clsDialog.m_objTextBonusTitle = TextAt("BonusTitle", bonus, 0.0f, 80.0f).gameObject;
			clsDialog.m_objBonusTitleText = clsDialog.m_objTextBonusTitle;
			clsDialog.m_uiBounsIcon = ImageAt("BonusIcon", bonus, null, -176.0f, -21.0f).gameObject;
			clsDialog.m_uiTextAdBounsText = TextAt("BonusText", bonus, 0.0f, -21.0f);
			clsDialog.m_uiTextAdBounsCount = TextAt("BonusCount", bonus, 150.0f, -21.0f);
			clsDialog.m_objAdButton = MainScene.Btn("AdBonus", bonus, clsGame.OnClickedAdBonus, 0.0f, -150.0f);

			// Shown after 1.5 s; tapping it (or touching anywhere, through CBlockGroup) closes the dialog.
			clsDialog.m_objTapToContinue = TextAt("TapToContinue", root, 0.0f, -800.0f).gameObject;
			clsDialog.m_objTapToContinue.AddComponent<Button>().onClick.AddListener(clsGame.CloseTownLevelUp);

			root.SetActive(false);
			return root;
		}

		static GameObject BuildGameOver(GameObject canvas, CGameManager clsGame)
		{
			GameObject root = Build.Image("GameOverDialog", canvas, "UI/bg_gameover").gameObject;
			CGameOverDialog clsDialog = root.AddComponent<CGameOverDialog>();
			clsDialog.m_uiImgCapture = ImageAt("GameOverCapture", root, null, 0.0f, 110.0f);
			clsDialog.m_uiImgBadge = ImageAt("GameOverBadge", root, null, -300.0f, -200.0f);
			clsDialog.m_uiTextTownName = TextAt("GameOverTownName", root, 0.0f, -200.0f);
			clsDialog.m_uiTextScore = TextAt("GameOverScore", root, 0.0f, -300.0f);
			clsDialog.m_uiTextBest = TextAt("GameOverBest", root, 0.0f, -380.0f);
			clsDialog.m_uiTextRank = TextAt("GameOverRank", root, 300.0f, -380.0f);

			MainScene.Btn("Retry", root, clsGame.RetryGame, -300.0f, -600.0f);
			MainScene.Btn("Home", root, clsGame.GotoMain, -100.0f, -600.0f);
			MainScene.Btn("Ranking", root, clsGame.GotoRanking, 100.0f, -600.0f);
			MainScene.Btn("Theme", root, clsGame.GetoTheme, 300.0f, -600.0f);
			clsGame.m_objBtnShare = MainScene.Btn("Share", root, clsGame.OnShareImage, 0.0f, -780.0f);

			root.SetActive(false);
			return root;
		}

		static GameObject BuildNumberLabel()
		{
			CNumberLabel clsLabel = Build.Add<CNumberLabel>("NumberLabel", null);
			clsLabel.m_nSortingOrder = 100;
			return clsLabel.gameObject;
		}

		static GameObject BuildResultScore()
		{
			return Build.Text("Result Score", null).gameObject;
		}

		static GameObject BuildTutorial()
		{
			GameObject root = Build.Obj("Tutorial");
			CTutorialAnimator clsTutorial = root.AddComponent<CTutorialAnimator>();

			GameObject info = Build.Obj("TutorialInfo", root);
			CTutorialInfo clsInfo = info.AddComponent<CTutorialInfo>();
			clsInfo.m_objImageBackground = ImageAt("TutorialBackground", info, "UI/bg_tutorial", 0.0f, 381.0f).gameObject;
			clsInfo.m_uiImageBlock = ImageAt("TutorialBlock", info, null, 41.0f, 381.0f);
			clsInfo.m_uiTextTutorial = TextAt("TutorialText", info, -100.0f, 381.0f);
			clsInfo.m_uiImageHintBlock1 = ImageAt("HintBlock1", info, null, -200.0f, 381.0f);
			clsInfo.m_uiImageHintBlock2 = ImageAt("HintBlock2", info, null, -50.0f, 381.0f);
			clsInfo.m_uiImageHintBlock3 = ImageAt("HintBlock3", info, null, 200.0f, 381.0f);
			clsInfo.m_uiTextHint = TextAt("TutorialHint", info, 75.0f, 381.0f);
			clsInfo.m_uiTextHint.text = "+   =";
			info.SetActive(false);
			clsTutorial.m_objTutorialInfo = info;
			return root;
		}

		static GameObject BuildShuffleTutorialDialog()
		{
			GameObject root = Build.Image("ShuffleTutorialDialog", null, "UI/bg_dialog").gameObject;
			CShuffleTutorialDialog clsDialog = root.AddComponent<CShuffleTutorialDialog>();
			clsDialog.m_uiImgTutorialImage = Build.Image("ShuffleTutorialImage", root);
			GameObject close = Build.At(Build.Button("ShuffleTutorialClose", root, clsDialog.ClickedCloseButton), 0.0f, -400.0f);
			close.GetComponent<Image>().sprite = Resources.Load("UI/btn_ok", typeof(Sprite)) as Sprite;
			clsDialog.m_uiButtonClose = close.GetComponent<Button>();
			return root;
		}

		static GameObject BuildFlyingEffect()
		{
			SpriteRenderer spr = Build.Add<SpriteRenderer>("FlyingEffect", null);
			spr.sortingOrder = 100;
			spr.gameObject.AddComponent<CFlyingEffect>().m_sprRenderer = spr;
			return spr.gameObject;
		}

		static GameObject BuildEarnCoinEffect()
		{
			GameObject root = Build.Obj("EarnCoinEffect");
			CEarnCoinEffect clsEffect = root.AddComponent<CEarnCoinEffect>();
			clsEffect.m_objNumberLabel = Build.Add<CNumberLabel>("NumberLabel", root).gameObject;
			return root;
		}
	}
}
