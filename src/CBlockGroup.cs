/*
 * Generates, shows and drags a group of one to four copies of a base CBlock that the player drops
 * onto targets chosen by CGameManager. Refresh decides how the next group is made: a tutorial
 * script, a handicap block, or a weighted random kind and shape. MakeGroupBlocks then adds one
 * instantiated block per cell of the shape's axis map through AddToGroup. Update claims a touch
 * whose ray hits this object, and ProcessTouch moves the group and asks the manager to update
 * targets. On release the group either snaps back through RestoreToOrigin or merges through
 * ProcessBlockAssign, which calls Refresh for the next group. The manager's IsOnMoving flag is set
 * during a drag, and any group not holding the touch ignores input while it is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CBlockGroup : MonoBehaviour {
	
	public CBlock m_clsBlockBase;
    public Camera m_MainCamera;
    public GameObject m_objBackground;
    public CGameManager m_clsManager;
    public AudioSource m_asBlockPush;

    /// <summary>
    /// Shapes named by the cells they fill in a two-by-two grid; the int value indexes
    /// m_listBlockTypeMap and the manager's can-put list, and BlockTypeCount is the number of
    /// shapes.
    /// </summary>
    public enum BlockType
    {
        Single = 0, Double_Horizontal, Double_Vertical, Double_Diagonal_L, Double_Diagonal_R, Triple_LT, Triple_RT, Triple_RB, Triple_LB, Quattro, BlockTypeCount
    };

    /// <summary>
    /// Normal blocks get the Green property, Rare blocks the Red property, and Item blocks one of
    /// the three item properties (see AddToGroup).
    /// </summary>
    public enum CreateType
    {
        Normal = 0, Rare, Item
    };

	private List<GameObject> m_listBlock;							// 생성된 블럭들의 리스트

	/// <summary>
	/// Extra local height added to every block while dragging, so the enlarged blocks sit above the
	/// group's pivot, which follows the pointer.
	/// </summary>
	private float m_fMoveUpSize = 1.6f;
    
	private Vector2 m_vecOrigin = Vector2.zero;						// 블럭의 초기 위치
	private Vector2 m_vecBlock;										// 블럭 하나의 크기
    private Vector2 m_vecPrev = Vector2.zero;						// 이전 터치 위치

    private BlockType m_BlockType;
    private int m_nItemNotAppearanceCount = 0;						// 연속 아이템 표시 안된 횟수

    /// <summary>
    /// Finger id of the touch that grabbed this group; later frames compare it so only that finger
    /// can move or drop the group.
    /// </summary>
    private int m_nTouchId = -1;
    /// <summary>
    /// True from a raycast hit on this group until release or RestoreToOrigin.
    /// </summary>
    private bool m_bIsMyTouch = false;
    /// <summary>
    /// Set by SetTouchEnable; while false, Update skips all input.
    /// </summary>
    private bool m_bEnableTouch = true;

    /// <summary>
    /// Static, so the shape-to-cells table is built once and shared by every group; the index is
    /// the int value of BlockType.
    /// </summary>
    static private List<List<AXIS>> m_listBlockTypeMap;

    /// <summary>
    /// Cell that a tutorial drop must target; set through SetTutorialTarget and checked in
    /// ProcessBlockAssign.
    /// </summary>
    private CBlock m_clsTutorialTarget;

    public BlockType GetBlockType()
    {
        return m_BlockType;
    }
    
	/// <summary>
	/// Caches one block's size from the base block; SetBlockToDefaultPosition scales it to lay out
	/// cells, so this must run before any group is built.
	/// </summary>
	private void Awake() {
		m_listBlock = new List<GameObject>();
		m_vecBlock.x = m_clsBlockBase.GetSize().x;
		m_vecBlock.y = m_clsBlockBase.GetSize().y;
	}

    void OnGUI()
    {

    }

	private void Start() {
		// A zero origin means unset; MakeGroupBlocks or ApplyBlock capture it the same way if they
		// run first.
		if (m_vecOrigin == Vector2.zero)
			m_vecOrigin = (Vector2)this.transform.position;

        SetListBlockTypeMap();
	}

    /// <summary>
    /// Puts each block back to its resting scale, position, arrow state and sorting order after a
    /// drag, deriving the layout flags from the cells present.
    /// </summary>
    private void RestoreBlockSize()
    {
        // block size 검사
        var bIsSingle = (m_listBlock.Count == 1 ? true : false);
        bool bTwoColumn = false;
        bool bTwoRow = false;
        // A cell with X of 1 means the group spans two columns, and Y of 1 means two rows; a
        // diagonal pair sets both.
        foreach (var obj in m_listBlock)
        {
            if (obj.GetComponent<CBlock>().GetAxis().X == 1)
                bTwoColumn = true;
            if (obj.GetComponent<CBlock>().GetAxis().Y == 1)
                bTwoRow = true;
        }

        foreach (var obj in m_listBlock)
        {
            // Scale tweens over 0.1 s to 0.8 for a lone block or 0.7 otherwise, while the position
            // is set at once.
            iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(GetBlockScaleSizeInGroup(bIsSingle), GetBlockScaleSizeInGroup(bIsSingle), 1), "time", 0.1f));
            SetBlockToDefaultPosition(obj, bTwoColumn, bTwoRow);
            obj.GetComponent<CBlock>().StopArrowAnimation();
            // 50 is the resting order, below the 52 used while dragging.
            obj.GetComponent<SpriteRenderer>().sortingOrder = 50;
        }
    }

    /// <summary>
    /// Places one block at its resting spot. Axis 0 maps to the negative side and 1 to the positive
    /// side on X, with Y flipped so row 0 is on top. Example: a block 1 unit wide in a multi-block
    /// group scales to 0.7, half is 0.35, and the 1.1 gap makes 0.385. In a two-column, two-row
    /// group, cell (1,0) goes to (0.385, 0.385) and cell (0,1) to (-0.385, -0.385). A lone block
    /// stays at (0,0).
    /// </summary>
    private void SetBlockToDefaultPosition(GameObject obj, bool bTwoColumn, bool bTwoRow)
    {
        bool bIsSingle = !(bTwoColumn || bTwoRow);

        Vector2 vecBlockSize = new Vector2(m_vecBlock.x * GetBlockScaleSizeInGroup(bIsSingle), m_vecBlock.y * GetBlockScaleSizeInGroup(bIsSingle));

        float fPosX = 0f, fPosY = 0f;
        if (bTwoColumn)
            fPosX = vecBlockSize.x / 2.0f;
        if (bTwoRow)
            fPosY = vecBlockSize.y / 2.0f;

        if (!bIsSingle)
        {
            fPosX = fPosX * 1.1f;
            fPosY = fPosY * 1.1f;
        }

        // Starts at zero so an axis without a second column or row stays centred.
        float fCalPosX = Vector3.zero.x, fCalPosY = Vector3.zero.y;
        if (bTwoColumn)
            fCalPosX += ((obj.GetComponent<CBlock>().GetAxis().X * 2 - 1) * fPosX);
        if (bTwoRow)
            fCalPosY -= ((obj.GetComponent<CBlock>().GetAxis().Y * 2 - 1) * fPosY);

        obj.transform.localPosition = new Vector3(fCalPosX, fCalPosY);
    }

    /// <summary>
    /// Multi-block groups are drawn smaller than a lone block.
    /// </summary>
    private float GetBlockScaleSizeInGroup(bool bSingle)
    {
        if (bSingle)
            return 0.8f;

        return 0.7f;
    }

    /// <summary>
    /// Enlarges each block to full scale for dragging and spreads cells to ±0.82 horizontally and
    /// ±0.91 vertically. All cells are lifted by m_fMoveUpSize, plus another 0.91 when there are
    /// two rows. Example: a two-row group is lifted 2.51, so row 0 sits at 3.42 and row 1 at 1.6,
    /// the same height a one-row group uses. Arrows start and sorting order rises to 52.
    /// </summary>
    private void ScaleUpBlockSize()
    {
        // block size 검사
        float fPosX = 0.0f, fPosY = 0.0f;
        float fTotalUpSize = m_fMoveUpSize;
        bool bTwoColumn = false;
        bool bTwoRow = false;
        foreach (var obj in m_listBlock)
        {
            if (obj.GetComponent<CBlock>().GetAxis().X == 1)
                bTwoColumn = true;
            if (obj.GetComponent<CBlock>().GetAxis().Y == 1)
                bTwoRow = true;
        }
        if (bTwoColumn)
            fPosX = 0.82f;
        if (bTwoRow)
        {
            fPosY = 0.91f;
            fTotalUpSize += fPosY;
        }

        foreach (var obj in m_listBlock)
        {
            iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.1f));
            if (obj.GetComponent<CBlock>().GetAxis().X == 0)
            {
                if (obj.GetComponent<CBlock>().GetAxis().Y == 0)
                    obj.transform.localPosition = new Vector3(-fPosX, fPosY + fTotalUpSize, obj.transform.localPosition.z);
                else
                    obj.transform.localPosition = new Vector3(-fPosX, -fPosY + fTotalUpSize, obj.transform.localPosition.z);
            }
            else
            {
                if (obj.GetComponent<CBlock>().GetAxis().Y == 0)
                    obj.transform.localPosition = new Vector3(fPosX, fPosY + fTotalUpSize, obj.transform.localPosition.z);
                else
                    obj.transform.localPosition = new Vector3(fPosX, -fPosY + fTotalUpSize, obj.transform.localPosition.z);
            }

            obj.GetComponent<CBlock>().StartArrowAnimation();
            obj.GetComponent<SpriteRenderer>().sortingOrder = 52;
        }
    }
	
	/// <summary>
	/// Cancels a drag: it moves the group back to its origin, restores block layout, drops the
	/// targets held by the manager and each block, and clears touch state and IsOnMoving. It runs
	/// even when no drag is active, for example every frame while IsWaitTownLevelUp holds.
	/// </summary>
	public void RestoreToOrigin() {
		this.transform.position = new Vector3(m_vecOrigin.x, m_vecOrigin.y);
        RestoreBlockSize();
        m_clsManager.RestoreTarget();
        foreach (var obj in m_listBlock)
            obj.GetComponent<CBlock>().SetTarget(null);
		// Zero marks "no previous pointer sample", so the next drag's first ProcessTouch call only
		// records a point.
		m_vecPrev = Vector2.zero;

        m_bIsMyTouch = false;
		m_clsManager.IsOnMoving = false;

        m_clsManager.RestoreTemporaryBlock();
	}

    /// <summary>
    /// Chooses Normal, Rare or Item from weights held by the manager, adjusting the item weight
    /// first.
    /// </summary>
    private CreateType GenerateCreateType()
    {
        var createType = CreateType.Normal;
        int nNormalRate = m_clsManager.m_nBlockCreateTypeNormalRate;
        int nRareRate = m_clsManager.m_nBlockCreateTypeRareRate;
        int nItemRate = m_clsManager.m_nBlockCreateTypeItemRate;

        // Outside tutorials, items are blocked early (fewer than 12 enabled cells or under 10
        // turns) and damped at town levels 0, 1 and 2 by 0.7, 0.8 and 0.9; higher levels keep the
        // full weight. The result is truncated, so a weight of 10 at level 0 becomes 7.
        if (!m_clsManager.IsTutorialRound())
        {
            if (m_clsManager.GetEnabledBlockCount() < 12 || m_clsManager.GetPlayTurn() < 10)
                nItemRate = 0;

            switch (m_clsManager.GetTownLevel())
            {
                case 0:
                    nItemRate = (int)((float)nItemRate * 0.7f);
                    break;
                case 1:
                    nItemRate = (int)((float)nItemRate * 0.8f);
                    break;
                case 2:
                    nItemRate = (int)((float)nItemRate * 0.9f);
                    break;
            }
        }
        
        // After 9 or more non-item draws in a row an item is forced and the streak resets, but
        // only when items are allowed and the town level is above 0.
        if (nItemRate > 0 && m_clsManager.GetTownLevel() > 0 && m_nItemNotAppearanceCount >= 9)
        {
            m_nItemNotAppearanceCount = 0;
            return CreateType.Item;
        }

        // On a crowded field (more than 15 enabled cells), items grow likelier as space runs out:
        // ×2 with at most 2 empty cells, ×1.5 with at most 6.
        if (m_clsManager.GetEnabledBlockCount() > 15)
        {
            if (m_clsManager.GetEmptyBlockCount() <= 2)
                nItemRate = (int)((float)nItemRate * 2.0f);
            else if (m_clsManager.GetEmptyBlockCount() <= 6)
                nItemRate = (int)((float)nItemRate * 1.5f);
        }


        int nTotalRate = (nNormalRate + nRareRate + nItemRate);
        // Example: weights 70/20/8 give a total of 98, and the int Random.Range excludes the upper
        // bound. Draws 0–69 are Normal, 70–89 Rare and 90–97 Item.
        var random = Random.Range(0, nTotalRate);
        if(random < nNormalRate )
            createType = CreateType.Normal;
        else if (random < nNormalRate + nRareRate)
            createType = CreateType.Rare;
        else
            createType = CreateType.Item;

        // Each non-item result grows the streak counted for the forced-item rule; an item resets
        // it.
        if (createType != CreateType.Item)
            m_nItemNotAppearanceCount++;
        else
            m_nItemNotAppearanceCount = 0;

        return createType;
    }


    /// <summary>
    /// Rare and Item groups are always a single block. Normal groups pick single, double or triple
    /// by weights 65/25/10, limited by shape level and by which shapes the manager reports as
    /// placeable.
    /// </summary>
    private BlockType GenerateBlockType(CreateType createType)
    {
        if (createType != CreateType.Normal)
            return BlockType.Single;

        BlockType blockType = BlockType.Single;
        int nSingleBlockRate = 65;
        int nDoubleBlockRate = 25;
        int nTripleBlockRate = 10;
        int nCreateShapeLevel = m_clsManager.m_nBlockCreateShapeLevel;
        var listCanPutBlockTypes = m_clsManager.GetListCanPutBlockTypes();

        // Shape level 1 allows only singles, 2 adds doubles and 3 adds triples. Town level 0
        // forces 1, and few empty cells lower it. Example: with 24 enabled cells the threshold is
        // 4 + 24/8 = 7, so 7 or fewer empty cells cap the level at 1, and 14 or fewer cap it at 2.
        if (m_clsManager.GetTownLevel() == 0)
            nCreateShapeLevel = 1;
        else if (m_clsManager.GetEmptyBlockCount() <= 4 + m_clsManager.GetEnabledBlockCount() / 8
            && nCreateShapeLevel >= 2)
            nCreateShapeLevel = 1;
        else if (m_clsManager.GetEmptyBlockCount() <= (4 + m_clsManager.GetEnabledBlockCount() / 8) * 2
            && nCreateShapeLevel >= 3)
            nCreateShapeLevel = 2;


        // A family's weight is zeroed when the level is too low or none of its four shapes is
        // placeable, so a family's pick list is only reached when it holds at least one shape.
        if (nCreateShapeLevel < 3 ||
            (listCanPutBlockTypes[(int)BlockType.Triple_LB] == false
                && listCanPutBlockTypes[(int)BlockType.Triple_LT] == false
                && listCanPutBlockTypes[(int)BlockType.Triple_RB] == false
                && listCanPutBlockTypes[(int)BlockType.Triple_RT] == false))
        {
            nTripleBlockRate = 0;
        }
        if (nCreateShapeLevel < 2 ||
            (listCanPutBlockTypes[(int)BlockType.Double_Horizontal] == false
                && listCanPutBlockTypes[(int)BlockType.Double_Vertical] == false
                && listCanPutBlockTypes[(int)BlockType.Double_Diagonal_L] == false
                && listCanPutBlockTypes[(int)BlockType.Double_Diagonal_R] == false))
        {
            nDoubleBlockRate = 0;
        }

        int nTotalRate = (nSingleBlockRate + nDoubleBlockRate + nTripleBlockRate);
        // With triples off the total is 90: draws 0–64 give a single and 65–89 a double.
        var random = Random.Range(0, nTotalRate);

        if (random < nSingleBlockRate)
        {
            blockType = BlockType.Single;
        }
        else if (random < nSingleBlockRate + nDoubleBlockRate)
        {
            // Picks uniformly among the placeable double shapes.
            var listCanCreate = new List<BlockType>();
            if (listCanPutBlockTypes[(int)BlockType.Double_Horizontal] == true)
                listCanCreate.Add(BlockType.Double_Horizontal);
            if (listCanPutBlockTypes[(int)BlockType.Double_Vertical] == true)
                listCanCreate.Add(BlockType.Double_Vertical);
            if (listCanPutBlockTypes[(int)BlockType.Double_Diagonal_L] == true)
                listCanCreate.Add(BlockType.Double_Diagonal_L);
            if (listCanPutBlockTypes[(int)BlockType.Double_Diagonal_R] == true)
                listCanCreate.Add(BlockType.Double_Diagonal_R);

            blockType = listCanCreate[Random.Range(0, listCanCreate.Count)];
        }
        else
        {
            // Picks uniformly among the placeable triple shapes.
            var listCanCreate = new List<BlockType>();
            if (listCanPutBlockTypes[(int)BlockType.Triple_LB] == true)
                listCanCreate.Add(BlockType.Triple_LB);
            if (listCanPutBlockTypes[(int)BlockType.Triple_LT] == true)
                listCanCreate.Add(BlockType.Triple_LT);
            if (listCanPutBlockTypes[(int)BlockType.Triple_RB] == true)
                listCanCreate.Add(BlockType.Triple_RB);
            if (listCanPutBlockTypes[(int)BlockType.Triple_RT] == true)
                listCanCreate.Add(BlockType.Triple_RT);

            blockType = listCanCreate[Random.Range(0, listCanCreate.Count)];
        }

        return blockType;
    }

	/// <summary>
	/// Commits a drop. It checks the tutorial target if needed, merges each block into its target,
	/// then updates game status, builds a new group, checks the shuffle alert and counts a turn.
	/// </summary>
	private void ProcessBlockAssign() {
		bool isGreenBlock = false;

        // A tutorial drop is accepted only if at least one block targets a cell with the tutorial
        // target's axis; otherwise the group snaps back and nothing merges.
        if (m_clsManager.IsTutorialRound()
            && m_clsTutorialTarget != null)
        {
            bool bCheck = false;
            foreach (var obj in m_listBlock)
            {
                if (obj.GetComponent<CBlock>().GetTarget().GetComponent<CBlock>().GetAxis() == m_clsTutorialTarget.GetAxis())
                    bCheck = true;
            }
            if (!bCheck)
            {
                RestoreToOrigin();
                return;
            }
        }

        int nIndex = 0;
        foreach (var obj in m_listBlock)
        {
            // Each block gets its position in the group as the merge index.
            obj.GetComponent<CBlock>().MergeTarget(nIndex);
            // Tracks whether any block was green; the push sound at the end plays only when none
            // was.
            if (obj.GetComponent<CBlock>().GetProperty() == CBlock.Property.Green)
                isGreenBlock = true;
            nIndex++;
        }

        m_clsManager.UpdateGameStatus();

        // bReset is false, so the old block objects are not destroyed here; MakeGroupBlocks clears
        // the list before building the new group.
        Refresh(false);

        m_clsManager.CheckShuffleAlert(true);

        m_clsManager.PlusPlayTurn();

        if (!isGreenBlock)
            m_asBlockPush.Play();
    }

    /// <summary>
    /// Disabling also cancels any drag in progress.
    /// </summary>
    public void SetTouchEnable(bool bEnable)
    {
        m_bEnableTouch = bEnable;
        if (!m_bEnableTouch)
            RestoreToOrigin();
    }

    #region : 터치 핸들러
    /// <summary>
    /// Per-frame touch handling. The checks run in this order, and each early return ends the
    /// frame's handling.
    /// </summary>
    private void Update() {
        if (!m_bEnableTouch)
            return;

        // A paused game cancels the drag on every frame.
        if (m_clsManager.IsGamePaused())
        {
            RestoreToOrigin();
            return;
        }

        // Another group holds the drag, so this one ignores input.
        if (m_bIsMyTouch == false && m_clsManager.IsOnMoving)
            return;

        // No return here: the drag is cancelled but the frame goes on.
        if (m_clsManager.IsWaitTownLevelUp())
            RestoreToOrigin();

        var bTouchStart = false;
        if (Input.touchCount == 0)
            return;

        // Two or more fingers cancel the drag.
        if (Input.touchCount >= 2)
        {
            RestoreToOrigin();
            return;
        }

        // While the level-up panel is shown, touches only close it on release and never reach the
        // group.
        if (m_clsManager.m_objTownLevelUp.activeSelf)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
                m_clsManager.CloseTownLevelUp();
            return;
        }

        // A touch is claimed only in its Began phase, when the ray hits this group's own 3D
        // collider.
        if (m_bIsMyTouch == false && Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray ray = m_MainCamera.ScreenPointToRay(Input.GetTouch(0).position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject == this.gameObject)
                    {
                        bTouchStart = true;

                        // 터치 시작한 group이 나다
                        m_bIsMyTouch = true;
                        m_nTouchId = Input.GetTouch(0).fingerId;

                        // Makes every other group skip input while this drag lasts.
                        m_clsManager.IsOnMoving = true;
                    }
                }
            }
        }
        
        // 내 터치이며 터치 끝났음
        if (m_bIsMyTouch == true && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            // A release by another finger leaves the drag running but ends this frame.
            if (Input.GetTouch(0).fingerId == m_nTouchId)
            {
                m_vecPrev = Vector2.zero;

                m_bIsMyTouch = false;

                var listTargetedBlock = m_clsManager.GetTargetedBlock();
                // The drop commits only when the manager holds a target for every block; a triple
                // with two targets snaps back.
                if (listTargetedBlock.Count < m_listBlock.Count)
                    RestoreToOrigin();
                else
                    ProcessBlockAssign();

                m_clsManager.IsOnMoving = false;

                // Cleared on both the snap-back and merge paths.
                m_clsManager.RestoreTemporaryBlock();
            }
            return;
        }

        // Only the grabbing finger, while still down, moves the group.
        if (Input.GetTouch(0).fingerId != m_nTouchId || Input.GetTouch(0).phase == TouchPhase.Ended)
            return;

		if(m_bIsMyTouch)
			ProcessTouch(bTouchStart);
	}

    public void SetTutorialTarget(CBlock clsTarget)
    {
        m_clsTutorialTarget = clsTarget;
    }

    /// <summary>
    /// Moves the group with the pointer. On the grab frame it snaps the group to the pointer, hides
    /// the background and enlarges the blocks. The first sample only records m_vecPrev. Later
    /// frames move by the difference and let the manager recompute targets, passing whether this is
    /// an item group.
    /// </summary>
    private void ProcessTouch(bool bTouchStart) {
		Vector2 vecDistance;
        // Screen pointer converted to world space; the cast to Vector2 drops z.
        Vector2 vecWorkPoint = (Vector2)(m_MainCamera.ScreenToWorldPoint(Input.mousePosition));
		
		if(bTouchStart) {
			this.transform.position = vecWorkPoint;
            m_objBackground.SetActive(false);
            ScaleUpBlockSize();
		}

        if (m_vecPrev == Vector2.zero) {
            m_vecPrev = vecWorkPoint;
            return ;
        }

        vecDistance = new Vector2(vecWorkPoint.x - m_vecPrev.x, vecWorkPoint.y - m_vecPrev.y);
        // No movement means no move and no manager update.
        if (vecDistance == Vector2.zero)
            return;

        this.transform.position = new Vector3(this.transform.position.x + vecDistance.x, this.transform.position.y + vecDistance.y);
        m_clsManager.UpdateBlocks(m_listBlock, IsItemBlock);

        m_vecPrev = vecWorkPoint;
	}
    #endregion

    /// <summary>
    /// Sets up one instantiated block as a cell: parent, axis, resting position and a grow-in tween
    /// from 0.1 to group scale over 0.5 s, then property and level. With bAvoidLevel false,
    /// nNormalBlockLevel fixes the level, or the item kind for an item. With bAvoidLevel true, it
    /// names a level to avoid.
    /// </summary>
    private void AddToGroup(GameObject objBlock, CreateType nCreateType, AXIS axis, BlockType nBlockType, int nNormalBlockLevel = -1, bool bAvoidLevel = false) {
        bool isSingle = (nBlockType == BlockType.Single ? true : false);
        
		objBlock.SetActive(true);
        objBlock.transform.SetParent(this.gameObject.transform);
        objBlock.GetComponent<CBlock>().SetAxis(axis.X, axis.Y);

        // Single uses neither flag, Double_Vertical two rows only, Double_Horizontal two columns
        // only, and every other shape both.
        bool bTwoColumn = true, bTwoRow = true;
        if (nBlockType == BlockType.Single || nBlockType == BlockType.Double_Vertical)
            bTwoColumn = false;
        if (nBlockType == BlockType.Single || nBlockType == BlockType.Double_Horizontal)
            bTwoRow = false;

        SetBlockToDefaultPosition(objBlock, bTwoColumn, bTwoRow);
        objBlock.GetComponent<SpriteRenderer>().sortingOrder = 50;
        objBlock.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		iTween.ScaleTo(objBlock, iTween.Hash("scale", new Vector3(GetBlockScaleSizeInGroup(isSingle), GetBlockScaleSizeInGroup(isSingle), 1), "time", 0.5f, "easeType", iTween.Defaults.easeType));

        int nLevel = 0;

        // 아이템 블럭 결정
        if(nCreateType == CreateType.Item)
		{
            CBlock.Property nProperty = CBlock.Property.NA;
            // A fixed value picks the item kind: 0 row, 1 column, 2 cross. Any other value, or
            // avoid mode, falls through to a random kind.
            if (bAvoidLevel == false)
            {
                if (nNormalBlockLevel == 0)
                {
                    nProperty = CBlock.Property.ItemRow;
                }
                else if (nNormalBlockLevel == 1)
                {
                    nProperty = CBlock.Property.ItemCol;
                }
                else if(nNormalBlockLevel == 2)
                {
                    nProperty = CBlock.Property.ItemCross;
                }
            }

            if (nProperty == CBlock.Property.NA)
            {
                // Random.Range(0, 9) yields 0–8, three values per kind, so each kind has a 1 in 3
                // chance. Items keep level 0.
                int itemRand = Random.Range(0, 9);
                switch (itemRand)
                {
                    case 0:
                    case 1:
                    case 2:
                        nProperty = CBlock.Property.ItemRow;
                        break;
                    case 3:
                    case 4:
                    case 5:
                        nProperty = CBlock.Property.ItemCol;
                        break;
                    case 6:
                    case 7:
                    case 8:
                    default:
                        nProperty = CBlock.Property.ItemCross;
                        break;
                }
            }

            objBlock.GetComponent<CBlock>().SetProperty(nProperty);
		}
		else
		{
            if (nCreateType == CreateType.Rare)
                objBlock.GetComponent<CBlock>().SetProperty(CBlock.Property.Red);
            else
                objBlock.GetComponent<CBlock>().SetProperty(CBlock.Property.Green);

            if (bAvoidLevel == false && nNormalBlockLevel >= 0)
            {
                nLevel = nNormalBlockLevel;
            }
            else
            {
                // Draws random levels until one passes the checks, giving up after 100 tries.
                int nHighLevelLimit = GetHighestLevelThatCanCreate();
                int nLoopCount = 0;
                while (true)
                {
                    ++nLoopCount;
                    if (nLoopCount > 100)
                    {
                        // After 100 rejections the last drawn level is kept.
                        Debug.LogError("infinity loop!! Level : " + nLevel);
                        break;
                    }

                    // With a cap above 1, the manager's high-level rate (a percent) draws from 0
                    // up to the cap inclusive; otherwise the level is 0 or 1. Example: cap 3 and
                    // rate 20 give a 20% chance of a 0–3 draw, else 0–1.
                    if (nHighLevelLimit > 1 && Random.Range(0, 100) < m_clsManager.GetHighLevelBlockCreateRate())
                        nLevel = Random.Range(0, nHighLevelLimit + 1);
                    else
                        nLevel = Random.Range(0, 2);

                    // Clamped to the block's level limit.
                    if (nLevel > CBlock.m_nLimitBlockLevel)
                        nLevel = CBlock.m_nLimitBlockLevel;

                    bool bExist = false;
                    // Rejects the avoided level. Otherwise rejects a level already held by a group
                    // block sharing this one's local X or Y, meaning the same column or row, so
                    // diagonal cells may repeat a level.
                    if (bAvoidLevel && nLevel == nNormalBlockLevel)
                    {
                        bExist = true;
                    }
                    else
                    {
                        foreach (var obj in m_listBlock)
                        {
                            if (objBlock.transform.localPosition.x == obj.transform.localPosition.x
                                || objBlock.transform.localPosition.y == obj.transform.localPosition.y)
                            {
                                if (obj.GetComponent<CBlock>().Level == nLevel)
                                {
                                    bExist = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!bExist)
                        break;
                }
            }
		}

        objBlock.GetComponent<CBlock>().SetManager(m_clsManager);
        objBlock.GetComponent<CBlock>().SetLevel(nLevel);
        objBlock.GetComponent<CBlock>().SetLevelLabel(nLevel);
        // Added only after its level is fixed, so the duplicate search above never compares the
        // block with itself.
        m_listBlock.Add(objBlock);
	}

	public int GetBlockCount() {
		return m_listBlock.Count;
	}

    public List<GameObject> GetBlockList()
    {
        return m_listBlock;
    }

    public CBlock GetBlock(int nBlockIdx)
    {
        // Returns null for an index past the end.
        if (m_listBlock.Count < nBlockIdx + 1)
            return null;

        return m_listBlock[nBlockIdx].GetComponent<CBlock>();
    }

    private int GetHighestLevelThatCanCreate()
    {
        // The manager's top green level scaled by CTypeDef's rate and truncated; a top level of 7
        // with a rate of 0.5 gives 3.
        int nHighLevel = (int)((float)m_clsManager.GetMaxLevel(CBlock.Property.Green) * CTypeDef.Instance.m_fHighestLevelCreateRate);
        return nHighLevel;
    }

    public bool IsEmpty
    {
        get
        {
            if (m_listBlock.Count == 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Each known step builds one scripted single block, advances the tutorial step and returns
    /// true. Unknown steps return false so Refresh falls back to normal generation.
    /// </summary>
    public bool TutorialRefresh(int nTutorialStageNo, int nTutorialStep)
    {
        // normal blocks
        var createType = CreateType.Normal;
        // Stage 0 gives normal blocks of level 0 for steps 0–1 and level 1 for steps 2–4.
        if (nTutorialStageNo == 0)
        {
            switch (nTutorialStep)
            {
                case 0:
                case 1:
                    MakeGroupBlocks(BlockType.Single, createType, 0);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 2:
                    MakeGroupBlocks(BlockType.Single, createType, 1);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 3:
                    MakeGroupBlocks(BlockType.Single, createType, 1);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 4:
                    MakeGroupBlocks(BlockType.Single, createType, 1);
                    m_clsManager.PlusTutorialStep();
                    return true;
            }
        }
        else
        {
            // Other stages pass item values 1, 0, 1, 0, which AddToGroup turns into column, row,
            // column and row items; step 3 gives a normal level-3 block.
            switch (nTutorialStep)
            {
                case 0:
                    MakeGroupBlocks(BlockType.Single, CreateType.Item, 1);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 1:
                    MakeGroupBlocks(BlockType.Single, CreateType.Item, 0);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 2:
                    MakeGroupBlocks(BlockType.Single, CreateType.Item, 1);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 3:
                    MakeGroupBlocks(BlockType.Single, CreateType.Normal, 3);
                    m_clsManager.PlusTutorialStep();
                    return true;
                case 4:
                    MakeGroupBlocks(BlockType.Single, CreateType.Item, 0);
                    m_clsManager.PlusTutorialStep();
                    return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Builds the next group. bReset destroys the current block objects first, and bUser marks a
	/// refresh the player asked for.
	/// </summary>
	public void Refresh(bool bReset, bool bUser = false) {
        int nPrevBlockLevel = -1;

        // 사용자가 직접 refresh 시키는 경우 직전 블럭 레벨 저장
        if (bUser && m_listBlock.Count == 1)
        {
            var clsBlock = m_listBlock[0].GetComponent<CBlock>();
            if (clsBlock.GetProperty() == CBlock.Property.Green)
                nPrevBlockLevel = clsBlock.Level;
        }

        // UI 재생성
		if(bReset) 
		{
			foreach (var clsBlock in m_listBlock)
			{
				Destroy(clsBlock);
			}
			m_listBlock.Clear();
		}


        // 튜토리얼 블럭 생성
        if (bUser == false && m_clsManager.IsTutorialRound())
        {
            int nStageNo, nStep;

            // need tutorial block create
            m_clsManager.GetTutorialInfo(out nStageNo, out nStep);
            bool bCreated = TutorialRefresh(nStageNo, nStep);
            if (bCreated)
                return;
        }

        // 블럭 생성 방법을 결정 : 핸디캡 블럭 생성
        bool bUseableHandicap = (m_clsManager.IsUseableHandicap() && m_clsManager.GetEmptyBlockCount() == 1 ? true : false);
        if (bUser && Random.Range(0, 100) < 60)
            bUseableHandicap = true;

        if (bUseableHandicap)                   // 필드 안에 한자리만 남았을 때 아이템 or 큰수 생성
        {
            var highestLevel = GetHighestLevelThatCanCreate();
            // Raises a cap of 0 to 1 before asking the manager for a mergeable level.
            if(highestLevel == 0)
                highestLevel = 1;

            var nLevel = m_clsManager.GetLevelThatCanMerge(highestLevel);
            Debug.Log("Block Level : " + nLevel);
            // A mergeable level of 0 or more gives a normal single of that level; a negative
            // result gives a random item.
            if (nLevel >= 0)
                this.MakeGroupBlocks(BlockType.Single, CreateType.Normal, nLevel);
            else
                this.MakeGroupBlocks(BlockType.Single, CreateType.Item);

            // Records the handicap use; the return skips random generation.
            m_clsManager.SetUseHandicap();
            return;
        }

        // 타입 선정
        var nCreateType = GenerateCreateType();

        // 블럭 모양 선정
        var nBlockShape = GenerateBlockType(nCreateType);
        // A player refresh never yields a multi-cell normal group.
        if (bUser && nCreateType == CreateType.Normal)
            nBlockShape = CBlockGroup.BlockType.Single;

        // bAvoidLevel is true, so nPrevBlockLevel is a level to avoid, not to impose; at -1 only
        // the row and column rule applies.
        this.MakeGroupBlocks(nBlockShape, nCreateType, nPrevBlockLevel, true);
	}

	/// <summary>
	/// Clears the list without destroying its objects and returns the group to its origin. It then
	/// instantiates one copy of the base block per cell and saves a backup with the manager.
	/// </summary>
	public void MakeGroupBlocks(BlockType nBlockType, CreateType nCreateType, int nNormalBlockLevel = -1, bool bAvoidLevel = false) {
		m_listBlock.Clear();

        if (m_vecOrigin == Vector2.zero)
            m_vecOrigin = (Vector2)this.transform.position;
        transform.position = (Vector3)m_vecOrigin;

        m_BlockType = nBlockType;
        GameObject obj = m_clsBlockBase.gameObject;

        var listBlock = GetBlockTypeMap(nBlockType);
        foreach(var axis in listBlock)
            AddToGroup(Instantiate(obj) as GameObject, nCreateType, axis, nBlockType, nNormalBlockLevel, bAvoidLevel);

        m_clsManager.SaveGroupBackup(this);
	}

    /// <summary>
    /// Builds the static table once; later calls return at once. Axis X is column 0 or 1 and Y is
    /// row 0 or 1, with row 0 drawn on top.
    /// </summary>
    private void SetListBlockTypeMap()
    {
        if (m_listBlockTypeMap != null)
            return;

        m_listBlockTypeMap = new List<List<AXIS>>();

        // One entry per enum value in order, so the index matches (int)BlockType even though the
        // cases are listed in another order.
        for (int i = 0; i < (int)BlockType.BlockTypeCount; ++i)
        {
            var list = new List<AXIS>();
            switch ((BlockType)i)
            {
                case BlockType.Single:
                    list.Add(CBlock.MakeAxis(0, 0));
                    break;
                case BlockType.Double_Vertical:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(0, 1));
                    break;
                case BlockType.Double_Horizontal:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(1, 0));
                    break;
                case BlockType.Double_Diagonal_L:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(1, 1));
                    break;
                case BlockType.Double_Diagonal_R:
                    list.Add(CBlock.MakeAxis(1, 0));
                    list.Add(CBlock.MakeAxis(0, 1));
                    break;
                case BlockType.Triple_LT:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(1, 0));
                    list.Add(CBlock.MakeAxis(0, 1));
                    break;
                case BlockType.Triple_RT:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(1, 0));
                    list.Add(CBlock.MakeAxis(1, 1));
                    break;
                case BlockType.Triple_RB:
                    list.Add(CBlock.MakeAxis(1, 0));
                    list.Add(CBlock.MakeAxis(1, 1));
                    list.Add(CBlock.MakeAxis(0, 1));
                    break;
                case BlockType.Triple_LB:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(0, 1));
                    list.Add(CBlock.MakeAxis(1, 1));
                    break;
                case BlockType.Quattro:
                    list.Add(CBlock.MakeAxis(0, 0));
                    list.Add(CBlock.MakeAxis(1, 0));
                    list.Add(CBlock.MakeAxis(1, 1));
                    list.Add(CBlock.MakeAxis(0, 1));
                    break;
            }

            m_listBlockTypeMap.Add(list);
        }
    }

    public List<AXIS> GetBlockTypeMap(BlockType blockType)
    {
        // Builds lazily so callers that run before any Start still get the table.
        if (m_listBlockTypeMap == null)
            SetListBlockTypeMap();

        return m_listBlockTypeMap[(int)blockType];
    }

    public bool IsItemBlock
    {
        get
        {
            // Only the first block's property is checked.
            if (m_listBlock.Count == 0 || m_listBlock[0] == null)
                return false;

            var clsBlock = m_listBlock[0].GetComponent<CBlock>();

            if (clsBlock.GetProperty() == CBlock.Property.ItemRow
                || clsBlock.GetProperty() == CBlock.Property.ItemCol
                || clsBlock.GetProperty() == CBlock.Property.ItemCross)
            {
                return true;
            }

            return false;
        }
    }

    private CreateType GetCreateTypeWithProperty(CBlock.Property nProperty)
    {
        // Any property other than Green or Red maps to Item.
        if (nProperty == CBlock.Property.Green)
            return CreateType.Normal;
        else if (nProperty == CBlock.Property.Red)
            return CreateType.Rare;
        return CreateType.Item;
    }


    /// <summary>
    /// Rebuilds a saved group. Cells come from the shape's axis map, and listBlockInfo is read in
    /// the same order, so it needs one entry per cell. A null list leaves the group unchanged.
    /// </summary>
    public void ApplyBlock(BlockType nBlockType, List<BlockInfo> listBlockInfo)
    {
        if (listBlockInfo == null)
            return;

        if (m_vecOrigin == Vector2.zero)
            m_vecOrigin = (Vector2)this.transform.position;
        transform.position = (Vector3)m_vecOrigin;

        m_BlockType = nBlockType;
        GameObject obj = m_clsBlockBase.gameObject;

        var listBlock = GetBlockTypeMap(nBlockType);
        int nIndex = 0;
        foreach (var axis in listBlock)
        {
            var cType = GetCreateTypeWithProperty(listBlockInfo[nIndex].nProperty);
            // bAvoidLevel stays false, so saved levels are restored exactly; for an item the level
            // picks its kind, so the saved kind is passed as that level.
            AddToGroup(Instantiate(obj) as GameObject, cType, axis, nBlockType, cType == CreateType.Item ? listBlockInfo[nIndex].nProperty - CBlock.Property.ItemRow : listBlockInfo[nIndex].nLevel);
            ++nIndex;
        }
    }
}
