/*
 * Runs scripted tutorials on the board. Initialize must come first: it stores the game manager and
 * creates the hand sprite once, which both coroutines use. SetTutorialLevel shows the info panel,
 * starts the coroutine for level 0 or 1 and logs an analytics step. Each coroutine step loops the
 * hand from one block group toward a board position and sets that group's tutorial target block.
 * It enables touch on that group only, then polls every 0.1 s until a given board cell reaches a
 * given level. At the end each coroutine hides the hand, clears both targets and re-enables touch
 * on both groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CTutorialAnimator : MonoBehaviour {
	public GameObject	m_objTutorialInfo;

	private CGameManager m_clsGameManager = null;
	private GameObject	m_objFinger = null;
	/// <summary>
	/// Holds the current hand move so the next step can reset it.
	/// </summary>
	private LTDescr		m_ltFinger;

	void Start () {
	}

	void Update () {
	}

	public void Initialize( CGameManager clsGameManager ) {
		m_clsGameManager = clsGameManager;

		// The hand is built only on the first call; later calls just move it back below the first
		// group. Sorting order 200 draws it over lower-ordered sprites.
		if ( m_objFinger  == null ) {
			m_objFinger = new GameObject();
			SpriteRenderer	rendererFinger = m_objFinger.AddComponent<SpriteRenderer>();
			rendererFinger.sprite = Resources.Load( "img_hand", typeof(Sprite) ) as Sprite;
			rendererFinger.sortingOrder = 200;
		}
		m_objFinger.transform.position = GetGroupPosition( true );
	}

	/// <summary>
	/// Levels other than 0 and 1 only activate the info panel.
	/// </summary>
	public void SetTutorialLevel( int nLevel ) {
		m_objTutorialInfo.SetActive( true );
		if ( nLevel == 0 ) {
			StartCoroutine( TutorialZero() );
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData( CAnalyticsManager.playStep, "tutorial_1", 1 );
		} else if ( nLevel == 1 ) {
			StartCoroutine( TutorialOne() );
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData( CAnalyticsManager.playStep, "tutorial_2", 1 );
		}
	}

	/// <summary>
	/// Each step replaces the previous hand move. The hand jumps to vecSrc, the old descriptor is
	/// reset, and a 1 s eased move toward vecDst starts after a 1 s delay, with the loop type set
	/// on the descriptor.
	/// </summary>
	private void MakeFingerLoopAction( Vector3 vecSrc, Vector3 vecDst ) {
		m_objFinger.transform.position = vecSrc;
		if ( m_ltFinger != null ) {
			m_ltFinger.reset();
		}
		m_ltFinger = LeanTween.move( m_objFinger, vecDst, 1.0f );
		m_ltFinger.setEase( LeanTweenType.easeInOutCubic );
		m_ltFinger.loopType = LeanTweenType.linear;
		m_ltFinger.delay = 1.0f;
	}

	/// <summary>
	/// The point sits 0.7 units below the chosen group. Assigning this Vector2 to a position sets z
	/// to 0.
	/// </summary>
	private Vector2 GetGroupPosition( bool bFirstGroup ) {
		CBlockGroup clsGroup;
		if ( bFirstGroup ) clsGroup = m_clsGameManager.m_clsBlockGroupFirst;
		else clsGroup = m_clsGameManager.m_clsBlockGroupSecond;

		return new Vector2( clsGroup.transform.position.x, clsGroup.transform.position.y - 0.7f );
	}

	/// <summary>
	/// Level 0 walks through five alternating moves: first group, second, first, second, first. The
	/// panel switches to the 3- and then 4-block hint as the later steps begin.
	/// </summary>
	IEnumerator TutorialZero() {
		m_objTutorialInfo.GetComponent<CTutorialInfo>().ShowTutorialInfo( 2 );		// 2개 블럭에 대한 설명
		// A zero-second wait still defers the rest of the coroutine until a later frame.
		yield return new WaitForSeconds(0.0f);

		m_objFinger.SetActive( true );
		
		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( -0.45f, -2.92f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 2, 3 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		// There is no timeout, so each step waits as long as the player takes to make the cell
		// reach the level.
		while( m_clsGameManager.GetBlock( 2, 3 ).Level != 0 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		MakeFingerLoopAction( GetGroupPosition( false ), new Vector2( 1.02f, -2.92f ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( m_clsGameManager.GetBlock( 3, 3 ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 3, 3 ).Level != 1 ) {
			yield return new WaitForSeconds( 0.1f );
		}
		m_objTutorialInfo.GetComponent<CTutorialInfo>().ShowTutorialInfo( 3 );		// 3개 블럭에 대한 설명

		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( 1.02f, -4.65f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 3, 4 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 3, 4 ).Level != 2 ) {
			yield return new WaitForSeconds( 0.1f );
		}
		m_objTutorialInfo.GetComponent<CTutorialInfo>().ShowTutorialInfo( 4 );		// 4개 블럭에 대한 설명

		MakeFingerLoopAction( GetGroupPosition( false ), new Vector2( -0.45f, -2.92f ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( m_clsGameManager.GetBlock( 2, 3 ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 2, 3 ).Level != 1 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( 1.02f, -2.92f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 3, 3 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 3, 3 ).Level != 2 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		// Cleanup restores normal play: no targets, hand hidden and both groups touchable.
		m_objFinger.SetActive( false );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( null );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( null );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
		// The 4-block hint is shown again once normal play resumes.
		m_objTutorialInfo.GetComponent<CTutorialInfo>().ShowTutorialInfo( 4 );
		
	}

	/// <summary>
	/// Level 1 opens with count 6, which CTutorialInfo shows in its single-block layout rather than
	/// the hint layout. It then runs five alternating steps like level 0, each ending when its
	/// watched cell reaches levels 1 through 5 in turn.
	/// </summary>
	IEnumerator TutorialOne() {
		m_objTutorialInfo.GetComponent<CTutorialInfo>().ShowTutorialInfo( 6 );
		yield return new WaitForSeconds(0.0f);

		m_objFinger.SetActive( true );

		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( -2.40f, -6.32f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 1, 5 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 1, 3 ).Level != 1 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		MakeFingerLoopAction( GetGroupPosition( false ), new Vector2( 4.2f, -2.74f ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( m_clsGameManager.GetBlock( 5, 3 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( false );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
		while( m_clsGameManager.GetBlock( 2, 3 ).Level != 2 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( -0.65f, -0.6f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 2, 2 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 2, 5 ).Level != 3 ) {
			yield return new WaitForSeconds( 0.1f );
		}


		MakeFingerLoopAction( GetGroupPosition( false ), new Vector2( -2.15f, -6.25f ) );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( m_clsGameManager.GetBlock( 1, 5 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( false );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
		while( m_clsGameManager.GetBlock( 1, 5 ).Level != 4 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		MakeFingerLoopAction( GetGroupPosition( true ), new Vector2( -3.82f, -6.25f ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( m_clsGameManager.GetBlock( 0, 5 ) );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( false );
		while( m_clsGameManager.GetBlock( 3, 5 ).Level != 5 ) {
			yield return new WaitForSeconds( 0.1f );
		}

		m_objFinger.SetActive( false );
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget( null );
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget( null );
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable( true );
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable( true );
	}

}
