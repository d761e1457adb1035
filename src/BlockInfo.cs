/// <summary>
/// One saved cell of the board or of a queued group.
/// </summary>
public class BlockInfo {
	public AXIS axis;
	public bool bEnable;
	public int nLevel;
	public CBlock.Property nProperty;
	public bool bCoinBlock;

	public BlockInfo(AXIS axis, bool bEnable, int nLevel, CBlock.Property nProperty, bool bCoinBlock) {
		this.axis = axis;
		this.bEnable = bEnable;
		this.nLevel = nLevel;
		this.nProperty = nProperty;
		this.bCoinBlock = bCoinBlock;
	}
}
