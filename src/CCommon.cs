using UnityEngine;
using System;

public class CCommon  {
	private static CCommon g_Instance = null;
	public static CCommon Instance
	{
		get
		{
			if (g_Instance == null) {
				g_Instance = new CCommon();
			}
			return g_Instance;
		}
	}

	/// <summary>
	/// Packs the two-digit year, day, hour and minute into a minute count. Each year counts as 365
	/// days and the year wraps at 100, so values are not comparable across a leap-day edge or a
	/// century change.
	/// </summary>
	public int GetShortCurrentTime() {
		int nCurrentShortTime = (DateTime.Now.Year%100) * 60 * 24 * 365
							   + DateTime.Now.DayOfYear * 60 * 24 + DateTime.Now.Hour * 60 + DateTime.Now.Minute;
		return nCurrentShortTime;
	}

	public long GetCurrentTime() {
		// Same packing as above in seconds. The multiplication runs in int before being widened to
		// long.
		long lCurrentTime = ((DateTime.Now.Year%100) * 60 * 24 * 365 + DateTime.Now.DayOfYear * 60 * 24 + DateTime.Now.Hour * 60 + DateTime.Now.Minute) * 60 + DateTime.Now.Second;
		return lCurrentTime;
	}

	public string GetAppDownloadUrl( bool bPaidVersion ) {
		if (bPaidVersion) {
			return "market://details?id=com.ralritor.mltpremium";
		} else {
			return "market://details?id=com.ralritor.mlt";
		}
	}
}
