/*
 * Lazily creates one shared instance that turns the local clock into counts from the start of the
 * two-digit year (every year taken as 365 days), in minutes or seconds, and picks a store link
 * string by the paid flag.
 */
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

	public int GetShortCurrentTime() {
		DateTime dtNow = DateTime.Now;
		// Year 5, day 2 at 03:04 gives 5*525600 + 2*1440 + 184 = 2631064 minutes.
		int nCurrentShortTime = (dtNow.Year%100) * 60 * 24 * 365
							   + dtNow.DayOfYear * 60 * 24 + dtNow.Hour * 60 + dtNow.Minute;
		return nCurrentShortTime;
	}

	public long GetCurrentTime() {
		DateTime dtNow = DateTime.Now;
		long lCurrentTime = ((dtNow.Year%100) * 60 * 24 * 365 + dtNow.DayOfYear * 60 * 24 + dtNow.Hour * 60 + dtNow.Minute) * 60 + dtNow.Second;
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
