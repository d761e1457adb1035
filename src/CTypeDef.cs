/// <summary>
/// The game's settings.
/// </summary>
public class CTypeDef : CSingleton<CTypeDef> {
	public enum BonusType {
		None,
		Field,
		Shuffle,
		Coin,
	}

	public bool m_bUseCoin = true;
	public bool m_bUseLevelJumpItem = true;
	// Skips the coin check when buying a theme; stays false.
	public bool m_bTestFreeBuyTheme = false;
	public int m_nHighLevelBlockCreateRate = 40;
	public float m_fHighestLevelCreateRate = 0.5f;
	// Overrides the device language when not empty.
	public string m_strTestLanguage = "";
}
