/*
 * Represents one square of the merge board or one movable numbered piece. A base cell holds a
 * child CBlock in m_clsBlock, and the child's sprite shows the piece; both carry a Property (a
 * color or an item kind) and a Level, where -1 means empty. A dragged piece finds its cell through
 * CheckCollider, which records the cell as its target. MergeTarget then copies the piece's kind
 * and level into that cell and either merges at once or drops the piece in with PutChildBlock.
 * Permeate absorbs matching neighbors, raises the level and runs the MergeBlocks coroutine, which
 * calls Permeate again at its end, so merges chain until a pass finds nothing. iTween callbacks
 * carry control from each animation back into this logic, and the IsMoving and IsMerging flags
 * keep blocks that are mid-animation out of a merge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CBlock : MonoBehaviour
{
	/// <summary>
	/// Indexes into m_clsNeighborBlocks. Left through Bottom are 0 to 3, and every neighbor loop
	/// walks that range in this order.
	/// </summary>
	enum Direction {
		Left = 0,
		Top,
		Right,
		Bottom,
	};

	/// <summary>
	/// Kind of a block. NA marks an empty cell, Red, Blue and Green are ordinary pieces, and the
	/// three Item values push lines of blocks in MergeTarget. A merge needs equal kinds.
	/// </summary>
	public enum Property
	{
		NA = -1,		// 일반블럭
		Red = 0,		// 빨강
		Blue = 1,		// 파랑
		Green = 2,		// 초록
		ItemRow = 3,		// 가로줄
		ItemCol = 4,		// 세로줄
		ItemCross = 5,		// 십자가
		TotalCount = 6
	};

	// 합성시킬 수 있는 최대 레벨
	public static int m_nLimitBlockLevel = 14;

	/// <summary>
	/// Set by ChangeColor while a dragged block hovers over this cell; cleared by RestoreColor and
	/// Reset.
	/// </summary>
	public bool IsTargeted { get; set; }
	/// <summary>
	/// True for board cells. A base cell keeps its own sprite in SetProperty. Only base cells
	/// accept a child in PutChildBlock, send one in MoveChildBlockTo, or are absorbed as neighbors
	/// in Permeate.
	/// </summary>
	public bool IsBaseBlock{ get; set; }
	/// <summary>
	/// Set by SetCoinBlock. Permeate pays out and clears it when a pass on this cell finds no
	/// merge.
	/// </summary>
	public bool IsCoinBlock{ get; set; }

	/// <summary>
	/// Turning a cell on shows its renderer with the skin's empty-cell sprite; turning it off hides
	/// the renderer object. CheckCollider skips disabled cells except when an item is dropped.
	/// </summary>
	public bool IsEnabled
	{
		get { return m_bIsEnabled; }
		set
		{
			m_bIsEnabled = value;
			if (m_bIsEnabled == true)
			{
				GetSpriteRenderer().gameObject.SetActive(true);
				string path = CSingletonGameObj<CSkinManager>.Instance.GetSkinImagePath("Blocks/", "block_empty", -1);
				GetSpriteRenderer().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
			}
			else
			{
				GetSpriteRenderer().gameObject.SetActive(false);
			}
		}
	}

	public bool IsEmpty
	{
		// Level -1 is the empty marker used across the class, as in Reset, SetProperty(NA) and
		// MoveChildBlockTo.
		get { return (m_nLevel == -1) ? true : false; }
	}

	public bool IsMerging
	{
		get { return m_bMerging; }
		set { m_bMerging = value; }
	}

	public bool IsMoving
	{
		get { return m_bMoving; }
		set { m_bMoving = value; }
	}

	/// <summary>
	/// Number overlay. Its sorting order is usually kept two above the block sprite (30/32, 35/37,
	/// 40/42), so it draws on top in each animation phase.
	/// </summary>
	public SpriteRenderer	m_spriteNumber;
	public SpriteRenderer	m_spriteCoin;
	public AudioSource m_asBlockMove;
	/// <summary>
	/// MergeBlocks picks a sound by merge step plus an offset: 0 for a single merge, 1 otherwise.
	/// An n-fold merge therefore uses entries 1 to n, and the array needs at least n+1 entries.
	/// </summary>
	public AudioSource[] m_asBlockMerge;

	private SpriteRenderer	m_spriteRenderer;
	private bool			m_bColorChanged;
	/// <summary>
	/// Arrow objects built by PrepareArrowAnimation for item blocks, in up, down, left, right
	/// order.
	/// </summary>
	private List<GameObject> m_listArrow;
	private bool m_bIsEnabled;

	/// <summary>
	/// Starts empty; Start draws the label for this value.
	/// </summary>
	private int m_nLevel = -1;

	[HideInInspector]
	public CBlock[]	m_clsNeighborBlocks = new CBlock[(int)CBlock.Direction.Bottom + 1];

	public Property m_nProperty = Property.NA;
	/// <summary>
	/// Set by TemporaryEnable. CheckCollider lets an item land on a cell only while this is true.
	/// </summary>
	private bool m_bTemporaryEnabled = false;
	/// <summary>
	/// The cell this dragged block will land on. Another cell's CheckCollider sets it, and
	/// MergeTarget reads it.
	/// </summary>
	private GameObject m_objTarget;
	/// <summary>
	/// On a base cell, the child piece it currently shows. SetChildBlock, Permeate and
	/// MoveChildBlockTo replace it; Reset and SetChildBlock destroy the old one.
	/// </summary>
	private CBlock m_clsBlock;
	private CGameManager m_clsManager;
	/// <summary>
	/// Arrow tweens recorded by TweenArrow so StopArrowAnimation can reset them. The list is
	/// created in Start, so arrow animation must not run before Start.
	/// </summary>
	private List<LTDescr> m_listTween;

	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
		// Draws the label for the initial level, then creates the tween list used by the arrow
		// animation.
		SetLevelLabel(Level);
		m_listTween = new List<LTDescr>();
	}

	public void SetManager(CGameManager clsManager)
	{
		// Until this is called, SetLevel only stores the level. MergeTarget's item handling calls
		// the manager directly.
		m_clsManager = clsManager;
	}

	// 블럭 필드 초기화
	public void Reset()
	{
		// Clears the cell to empty. The old child is hidden at once and destroyed two seconds
		// later. A caller that hands the child to another cell must null m_clsBlock first, as
		// MoveChildBlockTo does.
		m_nLevel = -1;

		if (m_clsBlock != null)
		{
			m_clsBlock.gameObject.SetActive(false);
			Destroy(m_clsBlock.gameObject, 2.0f);

			m_clsBlock = null;
		}

		m_objTarget = null;
		IsTargeted = false;
		IsMerging = false;
		IsMoving = false;
		m_nProperty = Property.NA;

		// Returns the sprite to white and clears the highlight flag, so the next ChangeColor takes
		// effect again.
		RestoreColor();
	}

	// 라인 체크를 위해서 자기 자신에게 X, Y 좌표를 넣어둠.
	public void SetAxis(int nX, int nY)
	{
		// Grid coordinates kept so MergeTarget can pass this cell's position to the manager's
		// PushBlocks.
		m_Axis.X = nX;
		m_Axis.Y = nY;
	}

	public AXIS GetAxis()
	{
		return m_Axis;
	}

	private AXIS m_Axis;
	/// <summary>
	/// Builds an AXIS value from two coordinates without touching any block.
	/// </summary>
	public static AXIS MakeAxis(int nX, int nY)
	{
		AXIS clsAxis;
		clsAxis.X = nX;
		clsAxis.Y = nY;

		return clsAxis;
	}

	/// <summary>
	/// The argument order must match Direction, because every neighbor loop indexes the array by
	/// it.
	/// </summary>
	public void SetNeighbor(CBlock clsLeft, CBlock clsTop, CBlock clsRight, CBlock clsBottom)
	{
		m_clsNeighborBlocks[(int)Direction.Left] = clsLeft;
		m_clsNeighborBlocks[(int)Direction.Top] = clsTop;
		m_clsNeighborBlocks[(int)Direction.Right] = clsRight;
		m_clsNeighborBlocks[(int)Direction.Bottom] = clsBottom;
	}

	// Update is called once per frame
	void Update () {
	}

	public Property GetProperty()
	{
		return m_nProperty;
	}

	public bool HaveBuilding { get; set; }
	public int BuildingLevel { get; set; }

	public int Level
	{
		get { return m_nLevel; }
	}

	/// <summary>
	/// Completion callback of the fade in FloatingNumberLabel; it removes the label one second
	/// later.
	/// </summary>
	void OnCompleteFloating(object objParam)
	{
		GameObject obj = objParam as GameObject;
		Destroy(obj, 1f);
	}

	// 숫자 레이블 띄우기
	private void FloatingNumberLabel(int nNumber)
	{
		// -1 is the empty level, so no label is shown for it.
		if (nNumber == -1)
		{
			return;
		}
		// Spawns the NumberLabel prefab at this block. Over 0.5 s it rises two units and grows
		// from scale 0.1 to 1.2. It fades out in the last 0.1 s (delay 0.4 s), after which
		// OnCompleteFloating destroys it.
		GameObject obj = Resources.Load("NumberLabel") as GameObject;
		GameObject objClone = Instantiate(obj) as GameObject;
		objClone.transform.position = this.transform.position;
		objClone.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		CNumberLabel clsLabel = objClone.GetComponent<CNumberLabel>();
		clsLabel.SetNumber(nNumber);
  
		// 위로 올라가는 에니메이션
		Vector2 vecDest = new Vector2(this.transform.position.x, this.transform.position.y + 2f);
		LTDescr d = LeanTween.moveLocal(objClone, vecDest, 0.5f);
		d.setEase(LeanTweenType.easeOutCubic);
		d.setLoopType(LeanTweenType.once);

		// 스케일을 키우는 에니메이션
		LeanTween.scale(objClone, new Vector3(1.2f, 1.2f, 1.2f), 0.5f).setEase(LeanTweenType.easeOutCubic);

		// 알파 값을 줄이는 에니메이션
		LeanTween.alpha(objClone, 0.0f, 0.1f).setDelay(0.4f).setOnComplete(OnCompleteFloating, objClone);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 블럭의 레벨을 재설정 
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SetLevel(int nLevel)
	{
		// Stores the level and, once SetManager has run, reports the kind and level to the
		// manager. It does not redraw the label; PlusLevel and MergeBlocks do that.
		m_nLevel = nLevel;
		if (m_clsManager != null)
		{
			m_clsManager.SetBlockLevel(GetProperty(), Level);
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 블럭의 레벨을 증가 시킴.
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlusLevel(int nPlusLevel)
	{
		// Clamps at m_nLimitBlockLevel. With the limit of 14, level 13 plus 2 becomes 14; an empty
		// block (-1) plus 1 becomes level 0.
		int nLevel = Level + nPlusLevel;
		if (nLevel > m_nLimitBlockLevel)
		{
			nLevel = m_nLimitBlockLevel;
		}
		SetLevel(nLevel);
		SetLevelLabel(Level);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 블럭의 레벨을 표현하는 텍스트 표시
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SetLevelLabel(int nLevel)
	{
		// Without a number sprite, nothing changes.
		if (m_spriteNumber == null)
		{
			return;
		}

		// The number overlay is hidden. For Green pieces the level is shown by the block image
		// itself.
		m_spriteNumber.gameObject.SetActive(false);

		if (GetProperty() == Property.Green && IsBaseBlock == false)
		{
			// Levels are zero-based, while files are numbered from 01 with two digits: level 0
			// loads Blocks/Block_01 and level 9 loads Blocks/Block_10. Other kinds and base cells
			// keep their sprite.
			string path = string.Format("Blocks/Block_{0,2:D2}", nLevel + 1);
			GetSpriteRenderer().sprite = Resources.Load (path, typeof(Sprite)) as Sprite;	
		}

	}

	private SpriteRenderer GetSpriteRenderer()
	{
		// Looks the renderer up once and reuses the cached reference.
		if (m_spriteRenderer == null)	m_spriteRenderer = GetComponent<SpriteRenderer>();
		return m_spriteRenderer;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 블럭 종류 변경
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SetProperty(Property nProperty)
	{
		// Setting the current kind again is ignored, so the sprite and arrows are not rebuilt.
		if (m_nProperty == nProperty)
		{
			return;
		}

		m_nProperty = nProperty;
		// A base cell keeps its cell sprite; only the kind field and the highlight change, and the
		// child piece carries the look.
		if (IsBaseBlock == true)
		{
			RestoreColor();
			return;
		}

		switch (m_nProperty)
		{
		case Property.Red:
			GetSpriteRenderer().sprite = Resources.Load("block_red", typeof(Sprite)) as Sprite;
			break;
		case Property.Blue:
			GetSpriteRenderer().sprite = Resources.Load("block_blue", typeof(Sprite)) as Sprite;
			break;
		case Property.Green:
			GetSpriteRenderer().sprite = Resources.Load("block_green", typeof(Sprite)) as Sprite;
			break;

		case Property.ItemRow:
			GetSpriteRenderer().sprite = Resources.Load("Blocks/block_item_horizontal_direction", typeof(Sprite)) as Sprite;
			break;

		case Property.ItemCol:
			GetSpriteRenderer().sprite = Resources.Load("Blocks/block_item_vertical_direction", typeof(Sprite)) as Sprite;
			break;

		case Property.ItemCross:
			GetSpriteRenderer().sprite = Resources.Load("Blocks/block_item_4direction", typeof(Sprite)) as Sprite;
			break;

		// NA makes the block invisible with a clear color. It marks the block empty by setting the
		// level field to -1 directly, without notifying the manager as SetLevel would.
		case Property.NA:
			GetSpriteRenderer().color = Color.clear;
			GetSpriteRenderer().sprite = Resources.Load("block_base", typeof(Sprite)) as Sprite;
			m_nLevel = -1;
			break;

		}

		// Item kinds get hidden arrow objects now; StartArrowAnimation later shows and moves them.
		if (m_nProperty == Property.ItemCol || m_nProperty == Property.ItemCross || m_nProperty == Property.ItemRow)
		{
			PrepareArrowAnimation();
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 블럭 필드에 드래그한 블럭이 올라갔을 때
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	private bool m_bMerging;
	private bool m_bMoving;
	private bool m_bHintAction;
	/// <summary>
	/// Squashes this block horizontally to 0.75 and slides it onto the dragged block over 0.1 s.
	/// The flag keeps repeated calls during a drag from restarting the tween.
	/// </summary>
	public void StartHintAction(CBlock clsDragBlock)
	{
		if (m_bHintAction == true)
		{
			return;
		}
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.75f, 1f, 1f), "time", 0.1f));
		iTween.MoveTo(this.gameObject, iTween.Hash("position", clsDragBlock.transform.position, "time", 0.1f));
		m_bHintAction = true;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void StopHintAction()
	{
		// Undoes StartHintAction by scaling back to 1 and sliding to the current child's position.
		// It therefore relies on m_clsBlock being set while a hint is active.
		if (m_bHintAction == false)
		{
			return;
		}

		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1f));
		iTween.MoveTo(this.gameObject, iTween.Hash("position", m_clsBlock.transform.position, "time", 0.1f));
		m_bHintAction = false;
	}

	// 블럭 색 변경
	private void ChangeColor()
	{
		// Guard so the grey tint and the targeted flag are set only once per hover.
		if (m_bColorChanged == true)	return;

		GetSpriteRenderer().color = Color.gray;
		IsTargeted = true;
		m_bColorChanged = true;
	}

	// 블럭 원상 복귀
	public void RestoreColor()
	{
		// Clears the grey tint, the targeted flag and the guard used by ChangeColor.
		GetSpriteRenderer().color = Color.white;
		IsTargeted = false;
		m_bColorChanged = false;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 드래그하고 있는 블럭이 주먹 블럭, 필드 블럭, 특수 아이템 블럭 들과 충돌했는지 체크
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public bool CheckCollider(List<GameObject> listBlock, bool bItemBlock)
	{
		// Runs on a board cell against the blocks being dragged. A hit needs the centers to be at
		// most 0.56 of this sprite's width apart, and this cell must be empty (NA). With a
		// 1.0-wide sprite, a block 0.5 away hits and one 0.6 away misses. On the first hit, the
		// cell turns grey and the dragged block records this cell as its target.
		foreach (GameObject obj in listBlock)
		{
			// 해당 블럭이 켜져있는 블럭만 체크해서 진행
			if (IsEnabled == false && obj.GetComponent<CBlock>().GetProperty() != Property.ItemCol
				&& obj.GetComponent<CBlock>().GetProperty() != Property.ItemRow
				&& obj.GetComponent<CBlock>().GetProperty() != Property.ItemCross)
				continue;

			// A disabled cell reaches this point only when the dragged block is an item, since
			// only items may land on such cells.
			float fDistance = Vector2.Distance(obj.transform.position, this.gameObject.transform.position);
			Vector3 vecSize = GetSize();
			if (fDistance <= vecSize.x * .56f && GetProperty() == Property.NA)
			{
				// An item also needs the cell to be enabled by TemporaryEnable. Otherwise the
				// check stops with no target and the highlight cleared.
				if (bItemBlock == true && m_bTemporaryEnabled == false)
				{
					RestoreColor();
					return false;
				}

				ChangeColor();
				obj.GetComponent<CBlock>().SetTarget(this.gameObject);
				return true;
			}
			else
			{
				// Each miss clears any highlight left from an earlier frame.
				RestoreColor();
			}
		}
		return false;
	}

	// Move back block sprite to back.
	private void MoveBack()
	{
		// Puts the block sprite and its number at layers -2 and -1, below the normal layers, so a
		// piece being removed draws behind the others during its destroy delay.
		SpriteRenderer clsSpriteRenderer = GetSpriteRenderer();
		clsSpriteRenderer.sortingOrder = -2;

		m_spriteNumber.sortingOrder = -1;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// Permeate에서 명시적으로 제거 이후에 child keep
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SetChildBlock(CBlock clsBlockChild)
	{
		// Replacing the child with a different one hides the old child, sends it to the back and
		// destroys it after one second. Passing the current child again keeps it alive.
		if (m_clsBlock != null)
		{
			if (m_clsBlock != clsBlockChild)
			{
				m_clsBlock.gameObject.SetActive(false);
				m_clsBlock.MoveBack();
				Destroy(m_clsBlock.gameObject, 1.0f);
			}
		}

		m_clsBlock = clsBlockChild;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnComplete(CBlock clsBlock)
	{
		// iTween callback from MoveTo. It runs on the moving block once it reaches clsBlock, and
		// lets that cell merge with its neighbors.
		clsBlock.Permeate(this);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnAbsolbComplete(CBlock clsBlock)
	{
		// iTween callback from AbsolbTo, sent to the absorbed child itself, which is hidden, sent
		// to the back and destroyed at once.
		clsBlock.gameObject.SetActive(false);
		clsBlock.MoveBack();
		Destroy(clsBlock.gameObject, 0);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnPutChildBlockComplete(CBlock clsBlock)
	{
		// Fired on the child piece by the start of the last scale step in PutChildBlock, with the
		// receiving cell as the argument. It plays the drop sound, then finishes like a move.
		CMusicManager.Instance.PlayerEffect("Sounds/DropBlock");
		OnMoveChildBlockComplete(clsBlock);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// CBlock GameObject에 추가되어져있기 때문에, CBlock(clsBlock) 속성만 변경하면 View에서 자동으로 변경
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnMoveChildBlockComplete(CBlock clsBlock)
	{
		// Runs on the child piece at the end of its tween, with the cell as the argument;
		// clsBaseBlock is this piece. The piece and the cell both leave the moving state, the
		// piece returns to layers 30/32, and the cell then tries to merge with it.
		CBlock clsBaseBlock = this.gameObject.GetComponent<CBlock>();
		clsBaseBlock.IsMoving = false;
		clsBlock.IsMoving = false;
		SpriteRenderer clsSpriteRenderer = clsBaseBlock.GetComponent<SpriteRenderer>();
		clsSpriteRenderer.sortingOrder = 30;

		clsBaseBlock.GetComponent<CBlock>().m_spriteNumber.sortingOrder = 32;

		clsBlock.Permeate(this);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void MoveTo(CBlock clsBlock)
	{
		// Slides this block onto clsBlock over 0.5 s, and OnComplete starts the merge there. The
		// bookkeeping happens at once, before the tween ends: clsBlock takes this block as its
		// child and gains one level, and this block copies the new level.
		iTween.MoveTo(this.gameObject, iTween.Hash("position", clsBlock.transform.position
		                                                , "time", 0.5f
		                                                , "easeType", iTween.Defaults.easeType
		                                                , "oncomplete", "OnComplete"
		                                                , "oncompleteparams", clsBlock));
		clsBlock.SetChildBlock(this);
		clsBlock.PlusLevel(1);
		SetLevel(clsBlock.Level);
	}


	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// PutBlock 과는 달리 파티클 이펙트 처리를 하게됨.
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void PutChildBlock(CBlock clsChildBlock, float fDelay = 0)
	{
		// Only base cells accept a child.
		if (IsBaseBlock == false)	return;

		SetChildBlock(clsChildBlock);

		// Timeline after fDelay: the piece moves onto the cell and shrinks to 0.9 from 0 to 0.1 s,
		// grows to 1.15 from 0.1 to 0.2 s, then settles to 1.0 from 0.2 s over 0.3 s. The last
		// step's start fires OnPutChildBlockComplete, so with an fDelay of 0.6 the merge check
		// begins at 0.8 s.
		float fDuration = 0.1F;

		// 블럭 합성시킬 때, 약간 자리잡았다가 -> 베이스 블럭에 넣는듯한 모션을 제공
		iTween.MoveTo(m_clsBlock.gameObject, iTween.Hash("position", this.transform.position
							, "delay", fDelay
			                , "time", 0.1F
			                , "easeType", iTween.Defaults.easeType));
		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1f)
							, "delay", fDelay
			                , "time", fDuration
			                , "easeType", iTween.Defaults.easeType));


		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(1.15f, 1.15f, 1f)
						, "delay", fDelay + fDuration
		                , "time", 0.1F
		                , "easeType", iTween.Defaults.easeType));

		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1f),
							 "delay", fDelay + fDuration * 2
			                , "time", 0.3F
			                , "easeType", iTween.Defaults.easeType
			                , "onstart", "OnPutChildBlockComplete"
							, "onstartparams", this));

		// Keeps this cell out of other cells' first neighbor pass until the drop callback clears
		// the flag.
		IsMoving = true;
	}

	public void MoveChildBlockTo(CBlock clsDstBlock, float fDuration, float fDelay = 0f)
	{
		// Only a base cell that has a child can send it.
		if (IsBaseBlock == false)
		{
			return;
		}

		if (m_clsBlock == null)
		{
			return;
		}

		// When the tween completes, OnMoveChildBlockComplete runs on the child, clears the moving
		// flags and merges at clsDstBlock.
		iTween.MoveTo(m_clsBlock.gameObject, iTween.Hash("position", clsDstBlock.transform.position
		                                                 , "delay", fDelay
		                                                 , "time", fDuration
		                                                 , "oncomplete", "OnMoveChildBlockComplete"
		                                                 , "oncompleteparams", clsDstBlock));

		// 일단 현재 블럭의 자식 블럭을 옮긴 이후에..
		if (this != clsDstBlock)
		{
			// For another cell, ownership, kind and level move there first. m_clsBlock is then
			// nulled before Reset, so Reset does not destroy the piece that now belongs to the
			// target. Sending to itself only replays the tween and its callback.
			clsDstBlock.SetChildBlock(m_clsBlock);
			// 옮겨갈 블럭에 속성 설정하기
			clsDstBlock.SetProperty(GetProperty());
			clsDstBlock.SetLevel(Level);
			// 속성은 재설정하지 않고, 블럭의 레벨만 -1 시켜줌
			m_nLevel = -1;

			m_clsBlock = null;
			Reset();
		}

		// The target is flagged after the transfer, so other cells' first neighbor passes skip it
		// until the tween completes.
		clsDstBlock.IsMoving = true;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void AbsolbTo(CBlock clsBlock)
	{
		// Pulls this cell's child into clsBlock. The child shrinks to 0.9 over 0.2 s, moves from
		// 0.1 s over 0.5 s, and eases to 0.95 from 0.2 s. On arrival, OnAbsolbComplete destroys
		// the child. Requires m_clsBlock to be set.
		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 1f)
			                , "time", 0.2f
			                , "easeType", iTween.Defaults.easeType
			                ));

		iTween.MoveTo(m_clsBlock.gameObject, iTween.Hash("position", clsBlock.transform.position
						, "delay", 0.1f
		                , "time", 0.5f
		                , "easeType", iTween.Defaults.easeType
		                , "oncomplete", "OnAbsolbComplete"
						, "oncompleteparams", m_clsBlock));


		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(0.95f, 0.95f, 1f)
						, "delay", 0.2f
		                , "time", 0.2f
		                , "easeType", iTween.Defaults.easeType));
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	private bool CheckPermeateAvailable(CBlock clsSrc, CBlock clsDst, bool bIncludeMovingBlock = false)
	{
		// A merging source is never eligible, and a moving one is eligible only when
		// bIncludeMovingBlock is true. The source must then match the destination's kind and level
		// and be below the level limit, so two level-14 blocks never merge.
		if (clsSrc.IsMerging == true || (bIncludeMovingBlock == false && clsSrc.IsMoving == true))
		{
			return false;
		}

		if (clsSrc.GetProperty() == clsDst.GetProperty()
		    && clsSrc.Level == clsDst.Level
		    && clsSrc.Level < m_nLimitBlockLevel)
		{
			return true;
		}
		return false;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 머지 프로퍼티 에니메이션.. 하나의 블럭의 프로퍼티 에니메이션
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnPermeateStart()
	{
		// Plays the move sound when a merge begins.
		m_asBlockMove.Play();
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// OnMergeComplete
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void OnPermeateComplete(CBlock clsBlock)
	{
		// Clears both merging flags, then runs Permeate again. This is the same hand-off that ends
		// MergeBlocks, so a merge can chain.
		CBlock clsTarget = base.gameObject.GetComponent<CBlock>();

		clsTarget.IsMerging = false;
		clsBlock.IsMerging = false;

		clsTarget.Permeate(clsBlock);
	}

	public IEnumerator MergeBlocks(CBlock clsBlock, int nMergeCount)
	{
		// Animates a merge of nMergeCount neighbors into this cell's child and ends by calling
		// Permeate again. Permeate has already raised Level, so the label steps through the
		// intermediate levels.
		m_asBlockMove.Play();

		SpriteRenderer clsSpriteRenderer = m_clsBlock.gameObject.GetComponent<SpriteRenderer>();
		clsSpriteRenderer.sortingOrder = 35;	// 이펙트가 한번에 합쳐지면, 맨 위의 블럭이 가장 위에 표시되도록 

		// The number overlay follows the block, two layers above it.
		m_clsBlock.GetComponent<CBlock>().m_spriteNumber.sortingOrder = 37;


		// Each step grows the piece 0.15 more than the last (1.15, 1.30, 1.45) before it settles
		// back to 1.
		float fScale = 1.15f;
		float fDuration = 0.15f;
		int nSoundOffset = 0;
		if (nMergeCount > 1)	// 더블 점수 이상 넘어가면 더 이상 증가하지 않음..
		{
			nSoundOffset = 1; 
		}
		for (int nCount=0; nCount<nMergeCount; nCount++)
		{
			// 여러번 합쳐질 때, 처음 한번만 지연
			if (nCount == 0)
			{
				yield return new WaitForSeconds(0.3f);
			}

			iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(fScale, fScale, 1f)
				, "time", fDuration
				, "easeType", "easeOutSine"));

			yield return new WaitForSeconds(fDuration);

			m_asBlockMerge[nCount+nSoundOffset].Play();
			// nCount - nMergeCount + 1 runs from -(nMergeCount-1) up to 0, so the last step shows
			// the final Level. With Level 4 after a double merge, step 0 shows 3 and step 1 shows
			// 4.
			m_clsBlock.SetLevelLabel(Level + (nCount - nMergeCount + 1));

			// A single merge gets only a short pause. Multiple merges also dip to 95%, and on the
			// last step they show the flying combo text and report a combo starting at the
			// pre-merge level (3 in the double example).
			if (nMergeCount == 1)
			{
				yield return new WaitForSeconds(0.02f);
			}
			else
			{
				iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(fScale * 0.95f, fScale * 0.95f, 1f)
					, "time", 0.1f
					, "easeType", "easeOutSine"));

				if (nCount == nMergeCount-1)
				{
					ShowFlyingEffect(this.gameObject, nMergeCount);
					CAchievementManager.Instance.ReportAchievementProgress(CAchievementManager.AchievementType.Combo, Level - nMergeCount + 1, nMergeCount);
				}
				yield return new WaitForSeconds(0.15f);
			}
			fScale += 0.15f;
		}

		fDuration = 0.1f;
		// Settles the piece to 0.95, then to 1.0, before the next chain step.
		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(0.95f, 0.95f, 1f)
			, "time", fDuration
			));
		yield return new WaitForSeconds(fDuration);

		fDuration = 0.05f;
		iTween.ScaleTo(m_clsBlock.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f)
			, "time", fDuration
			));
		yield return new WaitForSeconds(fDuration);

		// Restores layers 30/32, used by resting pieces.
		clsSpriteRenderer = m_clsBlock.gameObject.GetComponent<SpriteRenderer>();
		clsSpriteRenderer.sortingOrder = 30;

		m_clsBlock.GetComponent<CBlock>().m_spriteNumber.sortingOrder = 32;

		// The flags must be cleared before Permeate, because CheckPermeateAvailable rejects
		// merging blocks and this call looks for the next chain step.
		CBlock clsTarget = base.gameObject.GetComponent<CBlock>();
		clsTarget.IsMerging = false;
		clsBlock.IsMerging = false;
		clsTarget.Permeate(clsBlock);
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// return : Permeate가 한개라도 하면, true, 한개도 못하면 false
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public bool Permeate(CBlock clsBlock)
	{

		// An empty cell cannot merge.
		if (GetProperty() == Property.NA)
		{
			return false;
		}

		// Counts absorbed neighbors. Each one adds a level, so three matching neighbors raise this
		// cell three levels and play a triple merge.
		int nTotalTriggerSheets = 0;

		// 주변 블럭에 속성이 합쳐질 수 있는 블럭이 있는지 먼저 체크(1단계)
		for (int nIndex=(int)Direction.Left; nIndex <= (int)Direction.Bottom; nIndex++)
		{
			// The first pass skips neighbors that are still moving. Each matching base neighbor
			// sends its child to clsBlock's position and becomes empty, so it cannot match again
			// in the second pass.
			CBlock clsNeighborBlock = m_clsNeighborBlocks[nIndex];
			if (clsNeighborBlock == null)
			{
				continue;
			}
			
			if (CheckPermeateAvailable(clsNeighborBlock, this, false) == true)
			{
				if (clsNeighborBlock.IsBaseBlock == true)
				{
					clsNeighborBlock.AbsolbTo(clsBlock);
					clsNeighborBlock.SetProperty(Property.NA);
					clsNeighborBlock.SetLevel(-1);

					nTotalTriggerSheets++;
				}
			}
		}

		// 1단계에서 합쳐진게 있다면 주변 블럭에 속성이 합쳐질 수 있는 블럭이 있는지 체크(2단계)
		if (nTotalTriggerSheets > 0)
		{
			// Runs only after a first-pass hit and also accepts moving neighbors. It still
			// compares against this cell's unchanged Level, because PlusLevel runs only after both
			// passes.
			for (int nIndex=(int)Direction.Left; nIndex <= (int)Direction.Bottom; nIndex++)
			{
				CBlock clsNeighborBlock = m_clsNeighborBlocks[nIndex];
				if (clsNeighborBlock == null)
				{
					continue;
				}

				if (CheckPermeateAvailable(clsNeighborBlock, this, true) == true)
				{
					if (clsNeighborBlock.IsBaseBlock == true)
					{
						clsNeighborBlock.AbsolbTo(clsBlock);
						clsNeighborBlock.SetProperty(Property.NA);
						clsNeighborBlock.SetLevel(-1);

						nTotalTriggerSheets++;
					}
				}
			}
		}

		// 연쇄가 계속 var로 저장되서, 문제.. 리셋..
		m_clsBlock = clsBlock;

		// By now clsBlock is this cell's child, and the later steps act on it. With no merge, a
		// coin cell pays out once: coins by level, an analytics event and an effect. The coin mark
		// is then cleared, and the manager is told through the child's manager reference.
		if (nTotalTriggerSheets == 0)
		{
			if (IsCoinBlock == true)
			{
				int nEarnCoin = CCoinManager.Instance.GetEarnCoinValueFromBlock(Level);
				CCoinManager.Instance.AddCoin(nEarnCoin
				              , true, true, 0.2f);

				CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.receiveCoins, "gameCoin", nEarnCoin);

				ShowEarnCoinEffect(this.gameObject, nEarnCoin);
				IsCoinBlock = false;
				m_spriteCoin.gameObject.SetActive(false);

				m_clsBlock.m_clsManager.CollectedCoins();
			}
			return false;
		}
		else
		{

			// Raises the cell by the merge count, clamped at the limit. The child then gets the
			// same level, and the level is sent to the manager again.
			PlusLevel(nTotalTriggerSheets);

			m_clsBlock.SetLevel(Level);
			SetLevel(Level);

			// Both blocks are marked merging, so other cells' checks skip them until MergeBlocks
			// clears the flags.
			m_clsBlock.IsMerging = true;
			IsMerging = true;

			StartCoroutine(MergeBlocks(clsBlock, nTotalTriggerSheets));
			return true;
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// nSeq :  n번째로 합쳐짐. 단계별로.. 같은 타입은 0.3초씩 갱신되야함
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void MergeTarget(int nSeq)
	{
		// Runs on a dropped block. Without a target from CheckCollider, nothing happens.
		if (m_objTarget == null)
		{
			return;
		}

		CBlock clsTarget = m_objTarget.GetComponent<CBlock>();

		// 아이템 블럭이면 타겟이 destroy되지 않도록 함
		if (GetProperty() == Property.ItemCol || GetProperty() == Property.ItemRow
		    || GetProperty() == Property.ItemCross)
		{
			// An item never becomes the cell's piece. It is hidden and destroyed after one second,
			// and the manager pushes blocks along the target's row (true), its column (false), or
			// both for a cross.
			base.gameObject.SetActive(false);
			Destroy(this.gameObject, 1f);

			clsTarget.RestoreColor();
			if (GetProperty() == Property.ItemCross)
			{
				m_clsManager.PushBlocks(clsTarget.GetAxis(), true);
				m_clsManager.PushBlocks(clsTarget.GetAxis(), false);
			}
			else
			{
				m_clsManager.PushBlocks(clsTarget.GetAxis(), GetProperty() == Property.ItemRow ? true : false);
			}
			return;
		}

		// An ordinary block hands its kind and level to the target cell.
		clsTarget.SetProperty(this.GetProperty());
		clsTarget.SetLevel(this.Level);

		// 드래그 하던 블럭에 대해서 색 원상 복귀
		clsTarget.RestoreColor();

		// nSeq -1 places the block at once and merges immediately on layers 30/32. Any other nSeq
		// drops it in on layers 40/42 after nSeq × 0.3 s, so blocks with nSeq 0, 1 and 2 land at
		// 0, 0.3 and 0.6 s.
		if (nSeq == -1)
		{
			this.gameObject.transform.position = m_objTarget.transform.position;
			transform.SetParent(null);
			SpriteRenderer clsSpriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
			clsSpriteRenderer.sortingOrder = 30;

			this.gameObject.GetComponent<CBlock>().m_spriteNumber.sortingOrder = 32;

			clsTarget.Permeate(this.gameObject.GetComponent<CBlock>());
		}
		else
		{
			transform.SetParent(null);
			SpriteRenderer clsSpriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
			clsSpriteRenderer.sortingOrder = 40;

			this.gameObject.GetComponent<CBlock>().m_spriteNumber.sortingOrder = 42;
			clsTarget.PutChildBlock(this.gameObject.GetComponent<CBlock>(), nSeq * 0.3f);
		}
	}

	public GameObject GetTarget()
	{
		return m_objTarget;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 드래그 중이던 블럭이 필드에 올라갈 블록을 찾으면 세팅되는 함수
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void SetTarget(GameObject objTarget)
	{
		m_objTarget = objTarget;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public Vector3 GetSize()
	{
		// World-space size of the sprite bounds; CheckCollider's distance test and the arrow
		// offsets depend on it.
		return GetSpriteRenderer().bounds.size;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 나를 중심으로 상하좌우를 살펴, 속성이 같고, 레벨이 내가 찾고자하는 숫자인 블럭을 찾는다..
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public bool IsAppropriateLevelsAround(Property property, int nSearchLevel)
	{
		// Returns true as soon as any neighbor has the given kind and level. Edges are skipped,
		// and with no neighbors the result is false.
		for (int i=(int)Direction.Left; i <= (int)Direction.Bottom; i++)
		{
			CBlock clsBlock = m_clsNeighborBlocks[i];
			if (clsBlock == null)
			{
				continue;
			}
			if (clsBlock.GetProperty() == property)
			{
				if (clsBlock.Level == nSearchLevel)
				{
					return true;
				}
			}
		}
		return false;
	}

	bool IsItemAvailable()
	{
		// True if at least one existing neighbor cell is enabled.
		foreach(CBlock block in m_clsNeighborBlocks)
		{
			if (block == null)
			{
				continue;
			}

			// 한개의 블럭이라도 있다면, true
			if (block.IsEnabled == true)
			{
				return true;
			}
		}
		return false;
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// 특수 블럭 임시 등록
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void TemporaryEnable(bool bEnable)
	{
		// Ignored while merging, on a repeated enable, and when no neighbor is enabled; the last
		// check blocks disabling too.
		if (IsMerging == true)	return;

		if (m_bTemporaryEnabled == true && bEnable == true)	return;

		if (IsItemAvailable() == false)	return;

		m_bTemporaryEnabled = bEnable;
		// Enabling shows the renderer. A disabled cell gets the block_item_02 skin sprite and an
		// enabled empty cell gets the block_item_01 sprite; an enabled cell holding a level keeps
		// its sprite.
		if (m_bTemporaryEnabled == true)
		{
 			GetSpriteRenderer().gameObject.SetActive(true);

			if (IsEnabled == false)
			{
				string path = CSingletonGameObj<CSkinManager>.Instance.GetSkinImagePath("Blocks/", "block_item_02", -1);
				GetSpriteRenderer().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
			}
			else if (Level == -1)
			{
				string path = CSingletonGameObj<CSkinManager>.Instance.GetSkinImagePath("Blocks/", "block_item_01", -1);
				GetSpriteRenderer().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
			}
		}
		else
		{
			// Disabling hides a disabled cell again and puts the empty-cell skin sprite back.
			if (IsEnabled == false)
			{
				GetSpriteRenderer().gameObject.SetActive(false);
			}
			string path = CSingletonGameObj<CSkinManager>.Instance.GetSkinImagePath("Blocks/", "block_empty", -1);
			GetSpriteRenderer().sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
		}
	}

	public void SetCoinBlock(bool bAnimated = true)
	{
		// Marking a block twice is ignored, so the pulse plays only once.
		if (IsCoinBlock == true)	return;

		IsCoinBlock = true;
		m_spriteCoin.gameObject.SetActive(true);

		if (bAnimated == false)		return;

		// Animation
		int nStep = 3;
		// Each step's offset is 0.3/3 × (3-i), alternating up and down from 1.0. This gives scales
		// 1.3, 0.8 and 1.1 starting at 0, 0.167 and 0.333 s, each lasting 0.5/3 s, then back to
		// 1.0 at 0.5 s.
		float fTotalTime = 0.5f;
		float fMaxValue = 1.3f;
		float fMinValue = 1.0f;
		float fDelay = 0;
		float fStepDuration = fTotalTime / nStep;
		bool bUp = true;
		for (int i=0; i<nStep; i++)
		{
			float fOffset = (fMaxValue - fMinValue) / nStep * (nStep-i);
			float fCurrent = fMinValue;
			if (bUp == true)
			{
				fCurrent += fOffset;
			}
			else
			{
				fCurrent -= fOffset;
			}

			iTween.ScaleTo(m_spriteCoin.gameObject, iTween.Hash("scale", new Vector3(fCurrent, fCurrent, 1f)
				                , "delay", fDelay, "time", fStepDuration));

			fDelay += fStepDuration;

			bUp = !bUp;
		}

		iTween.ScaleTo(m_spriteCoin.gameObject, iTween.Hash("scale", new Vector3(fMinValue, fMinValue, 1f)
			, "delay", fDelay, "time", fStepDuration));
	}

	void ShowEarnCoinEffect(GameObject objParent, int nCoin)
	{
		// Spawns the earn-coin prefab and lets it place itself relative to objParent, showing the
		// coin count.
		GameObject obj = Resources.Load("Prefabs/EarnCoinEffect") as GameObject;
		GameObject objEffect = Instantiate(obj) as GameObject;
		CEarnCoinEffect clsEarnCoinEffect = objEffect.GetComponent<CEarnCoinEffect>();
		clsEarnCoinEffect.SetSprite(objParent, nCoin);
		objEffect.SetActive(true);
	}

	void ShowFlyingEffect(GameObject objParent, int nCount)
	{
		// Chooses the combo text image for 2, 3 or 4 merges. MergeBlocks calls this only when more
		// than one neighbor merged.
		string strFileName = string.Empty;
		switch (nCount)
		{
			case 2:
				strFileName = "img_txt_double";
				break;
			case 3:
				strFileName = "img_txt_triple";
				break;

			case 4:
				strFileName = "img_txt_quadruple";
				break;
		}

		Sprite spriteFlyingImage = Resources.Load(strFileName, typeof(Sprite)) as Sprite;
		GameObject obj = Resources.Load("FlyingEffect") as GameObject;
		GameObject objEffect = Instantiate(obj) as GameObject;
		CFlyingEffect clsFlyingEffect = objEffect.GetComponent<CFlyingEffect>();
		clsFlyingEffect.SetSprite(objParent, spriteFlyingImage);

		objEffect.SetActive(true);
	}

	// 화살표 애니매이션 오브젝트 생성
	void PrepareArrowAnimation()
	{
		// Builds two arrows for a row or column item and four for a cross. They are in up, down,
		// left, right order as StartArrowAnimation expects, made children of this block, drawn two
		// layers above it and hidden.
		m_listArrow = new List<GameObject>();

		m_listArrow.Add(new GameObject());
		m_listArrow.Add(new GameObject());

		m_listArrow[0].AddComponent<SpriteRenderer>();
		m_listArrow[1].AddComponent<SpriteRenderer>();

		switch (m_nProperty)
		{
			case Property.ItemCol:
				m_listArrow[0].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_upper", typeof(Sprite)) as Sprite;
				m_listArrow[1].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_bottom", typeof(Sprite)) as Sprite;
				break;

			case Property.ItemRow:
				m_listArrow[0].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_left", typeof(Sprite)) as Sprite;
				m_listArrow[1].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_right", typeof(Sprite)) as Sprite;
				break;

			case Property.ItemCross:
				m_listArrow.Add(new GameObject());
				m_listArrow.Add(new GameObject());

				m_listArrow[2].AddComponent<SpriteRenderer>();
				m_listArrow[3].AddComponent<SpriteRenderer>();

				m_listArrow[0].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_upper", typeof(Sprite)) as Sprite;
				m_listArrow[1].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_bottom", typeof(Sprite)) as Sprite;
				m_listArrow[2].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_left", typeof(Sprite)) as Sprite;
				m_listArrow[3].GetComponent<SpriteRenderer>().sprite = Resources.Load("img_arrow_right", typeof(Sprite)) as Sprite;
				break;
		}

		foreach (GameObject obj in m_listArrow)
		{
			obj.transform.SetParent(this.gameObject.transform);

			obj.GetComponent<SpriteRenderer>().sortingOrder = GetSpriteRenderer().sortingOrder + 2;
			obj.transform.localScale = new Vector3(1f, 1f, 1f);
			obj.transform.localPosition = Vector3.zero;

			obj.SetActive(false);
		}
	}

	// 도착지점으로 이동하고 페이드 아웃 함
	void TweenArrow(GameObject objArrow, Vector2 vecStart, Vector2 vecDest, float fTime)
	{
		// Resets the arrow to opaque at its start point, then ping-pongs both position and alpha
		// over fTime, so the arrow moves out while fading and comes back. Both tweens are kept for
		// StopArrowAnimation.
		objArrow.transform.localPosition = vecStart;
		objArrow.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);

		LTDescr descrArrow = LeanTween.moveLocal(objArrow, vecDest, fTime);
		descrArrow.loopType = LeanTweenType.pingPong;
		descrArrow.setEase(LeanTweenType.easeInCubic);

		m_listTween.Add(descrArrow);

		descrArrow = LeanTween.alpha(objArrow, 0.0f, fTime);
		descrArrow.loopType = LeanTweenType.pingPong;
		descrArrow.setEase(LeanTweenType.easeInCubic);

		m_listTween.Add(descrArrow);
	}

	public void StartArrowAnimation()
	{
		// Green pieces are skipped. Otherwise this expects the arrow list built by
		// PrepareArrowAnimation; arrows start one sprite size from the center and move 0.5 farther
		// out along their axis.
		if (m_nProperty == Property.Green)	return;

		foreach (GameObject obj in m_listArrow)
		{
			obj.SetActive(true);
		}

		switch (m_nProperty)
		{
			case Property.ItemCol:
				TweenArrow(m_listArrow[0], new Vector2(0, GetSize().y), new Vector2(0, GetSize().y + 0.5f), 0.5f);
				TweenArrow(m_listArrow[1], new Vector2(0, -GetSize().y), new Vector2(0, -GetSize().y -0.5f), 0.5f);
				break;
			case Property.ItemRow:
				TweenArrow(m_listArrow[0], new Vector2(-GetSize().x, 0), new Vector2(-GetSize().x -0.5f, 0), 0.5f);
				TweenArrow(m_listArrow[1], new Vector2(GetSize().x, 0), new Vector2(GetSize().x +0.5f, 0), 0.5f);
				break;
			case Property.ItemCross:
				TweenArrow(m_listArrow[0], new Vector2(0, GetSize().y), new Vector2(0, GetSize().y + 0.5f), 0.5f);
				TweenArrow(m_listArrow[1], new Vector2(0, -GetSize().y), new Vector2(0, -GetSize().y -0.5f), 0.5f);
				TweenArrow(m_listArrow[2], new Vector2(-GetSize().x, 0), new Vector2(-GetSize().x -0.5f, 0), 0.5f);
				TweenArrow(m_listArrow[3], new Vector2(GetSize().x, 0), new Vector2(GetSize().x +0.5f, 0), 0.5f);
				break;
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////
	// Stop tween object
	//////////////////////////////////////////////////////////////////////////////////////////////////////
	public void StopArrowAnimation()
	{
		// Green pieces are skipped. Otherwise this hides the arrows and resets every tween
		// recorded by TweenArrow.
		if (m_nProperty == Property.Green)	return;

		foreach (GameObject obj in m_listArrow)
		{
			obj.SetActive(false);
		}

		foreach (LTDescr descr in m_listTween)
		{
			descr.reset();
		}
	}

}
