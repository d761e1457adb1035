using System;

public class CUtils {
	/// <summary>
	/// The key of the encrypted tables is not part of this source, so an encrypted table cannot be
	/// read; the bundled tables in Resources are used instead.
	/// </summary>
	public static string Decrypt(string strText) {
		throw new NotSupportedException("The key of the encrypted tables is not in this source.");
	}
}
