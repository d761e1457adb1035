/*
 * Manages local notifications through the NativePlugins notification service as a lazily created
 * singleton. The on/off choice is kept in PlayerPrefs under "NotificationOff", where 0 means on.
 * CreateNotification first clears everything, then, if notifications are on, schedules reminders
 * for 1, 3 and 7 days later. It adds a free-coin notice when a bonus is pending. NotificationOnOff
 * stores the flag and then either rebuilds that schedule or clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

public class CLocalNotification {
	private static CLocalNotification g_instance = null;
	public static CLocalNotification Instance
	{
		get {
			if (g_instance == null) {
				g_instance = new CLocalNotification();
			}
			return g_instance;
		}
	}

	public bool IsNotificationOn {
		get {
			// GetInt returns 0 for a missing key, so notifications count as on until they are
			// turned off.
			return (PlayerPrefs.GetInt("NotificationOff") == 0);
		}
	}

	public void NotificationOnOff( bool bOn ) {
		PlayerPrefs.SetInt( "NotificationOff", bOn ? 0 : 1 );
		if ( bOn ) {
			CreateNotification();
		} else {
			ClearNotification();
		}
	}

	public void CreateNotification() {
		// Clearing first makes each call start from an empty schedule instead of adding duplicates
		// to earlier ones.
		ClearNotification();
		if ( !IsNotificationOn ) {
			return;
		}
		Debug.Log( "CreateNotification" );
		SetNotification( "It's been a while. Don't you miss My Little Town yet?", 24*60*60, eNotificationRepeatInterval.NONE );
		SetNotification( "It's been a while. Don't you miss My Little Town yet?", 72*60*60, eNotificationRepeatInterval.NONE );
		SetNotification( "It's been a while. Don't you miss My Little Town yet?", 7*24*60*60, eNotificationRepeatInterval.NONE );

		// The bonus value is scaled by 60 to seconds: 10 gives 600, and the notice fires 900 s
		// from now, 300 s after the bonus time.
		int nBonusTime = CCoinManager.Instance.GetRemainBonusFreeCoinTime() * 60;
		if ( nBonusTime > 0 ) {
			SetNotification( "Free Coin Ready! Now get in My Little Town!", nBonusTime + 300, eNotificationRepeatInterval.NONE );
		}
	}

	public void SetNotification( string strMessage, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval ) {
		// The id the service returns is held only in this local.
		string _result = NPBinding.NotificationService.ScheduleLocalNotification( CreateNotification(strMessage, _fireAfterSec, _repeatInterval) );
	}

	public void ClearNotification() {
		NPBinding.NotificationService.ClearNotifications();
		NPBinding.NotificationService.CancelAllLocalNotification();
	}

	public void RemoveNotification( string strNotificationId ) {
		NPBinding.NotificationService.CancelLocalNotification( strNotificationId );
	}

	string ScheduleLocalNotification (CrossPlatformNotification _notification)
	{	
		return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
	}

	/// <summary>
	/// Builds one notification that fires _fireAfterSec seconds after the current local time.
	/// Android gets a fixed title, sound and large icon, with the message as ticker text. User info
	/// carries a single fixed "data" entry.
	/// </summary>
	CrossPlatformNotification CreateNotification (string strMessage, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval) {	
		//Creating user data
		IDictionary _userInfo   = new Dictionary<string, string>();
		_userInfo["data"]       = "add what is required";

		//Creating Android Specific notification options
		CrossPlatformNotification.AndroidSpecificProperties _androidProperties	= new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle											= "My Little Town";
		_androidProperties.TickerText											= strMessage;
		_androidProperties.CustomSound											= "Notification.mp3";
		_androidProperties.LargeIcon 											= "AOS_96.png";
		
		//Creating notification with required options.
		CrossPlatformNotification _notification = new CrossPlatformNotification(){
			AlertBody				= strMessage,
            FireDate                = System.DateTime.Now.AddSeconds( _fireAfterSec ),
			RepeatInterval			= _repeatInterval,
            UserInfo                = _userInfo,
			AndroidProperties		= _androidProperties
		};

		return _notification;
	}
}
