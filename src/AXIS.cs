/// <summary>
/// A cell's coordinates on the board.
/// </summary>
public struct AXIS {
	public int X;
	public int Y;

	public AXIS(int nX, int nY) {
		X = nX;
		Y = nY;
	}

	public static bool operator ==(AXIS a, AXIS b) {
		return a.X == b.X && a.Y == b.Y;
	}

	public static bool operator !=(AXIS a, AXIS b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return obj is AXIS && this == (AXIS)obj;
	}

	/// <summary>
	/// X is scaled by 31 and Y added, so (1, 0) and (0, 31) both hash to 31; Equals still tells
	/// them apart.
	/// </summary>
	public override int GetHashCode() {
		return X * 31 + Y;
	}
}
