/*
 * Registers two builders with EngineHost: one for the ranking scene "Ranking" and one for its
 * score row prefab "ScorePanel". BuildScene creates the camera, a canvas, the ranking manager and
 * its list parent, plus a Back button. BuildScorePanel assembles one row and hands its picture,
 * rank, badge, population and score children to CScorePanel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The ranking scene "Ranking" (CRankingManager) and its row prefab ScorePanel (CScorePanel, CScoreBoard).
	/// </summary>
	public static class RankingScene
	{
		public static void Register()
		{
			EngineHost.RegisterScene("Ranking", BuildScene);
			EngineHost.RegisterPrefab("ScorePanel", BuildScorePanel);
		}

		static void BuildScene()
		{
			MainScene.Camera();
			GameObject canvas = Build.Obj("Canvas");
			CRankingManager clsRanking = Build.Add<CRankingManager>("RankingManager", null);
			// The manager gets the list object, 600 units up on the canvas, as the parent for the
			// rows it fills.
			clsRanking.m_objListParent = Build.At(Build.Obj("List", canvas), 0.0f, 600.0f);
			MainScene.Btn("Back", canvas, clsRanking.OnClicked_Back, -430.0f, 880.0f);
		}

		static GameObject BuildScorePanel()
		{
			GameObject root = Build.Obj("ScorePanel");
			root.AddComponent<Image>();
			CScorePanel clsPanel = root.AddComponent<CScorePanel>();
			clsPanel.m_uiScoreImage = Build.At(Build.Image("Picture", root).gameObject, 200.0f, 0.0f).GetComponent<Image>();
			clsPanel.m_uiRankText = Build.At(Build.Text("Rank", root).gameObject, -450.0f, 0.0f).GetComponent<Text>();
			clsPanel.m_objTownIconImage = Build.At(Build.Image("Badge", root).gameObject, -330.0f, 0.0f).GetComponent<Image>();
			clsPanel.m_objTextPopulation = Build.At(Build.LayerText("TextPopulation", root), -150.0f, 40.0f);
			// The score text sits under its own ScoreBoard child, 40 units below centre while the
			// population text is 40 above. The panel keeps that child object, not the text.
			CScoreBoard clsBoard = Build.Add<CScoreBoard>("ScoreBoard", root);
			Build.At(clsBoard.gameObject, -150.0f, -40.0f);
			clsBoard.m_objScore = Build.At(Build.LayerText("Score", clsBoard.gameObject), 0.0f, 0.0f);
			clsPanel.m_objScoreBoard = clsBoard.gameObject;
			return root;
		}
	}
}
