// Stands in for the Voxel Busters native plug-in's entry point and its notification, sharing and UI services on the phone.
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins
{
	public static partial class NPBinding
	{
		public static readonly NotificationService NotificationService = new NotificationService();
		public static readonly SharingService Sharing = new SharingService();
		public static readonly UIService UI = new UIService();
	}
}

namespace VoxelBusters.NativePlugins.Internal
{
	public class NotificationService
	{
		// The pending local notifications, in the order they were scheduled; printed instead of shown.
		public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();
		int m_nNextId = 1;

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			notification.ID = (m_nNextId++).ToString();
			ScheduledNotifications.Add(notification);
			Console.WriteLine("Reminder: \"{0}\" at {1:yyyy-MM-dd HH:mm}", notification.AlertBody, notification.FireDate);
			return notification.ID;
		}

		public void CancelLocalNotification(string id)
		{
			ScheduledNotifications.RemoveAll(n => n.ID == id);
		}

		public void CancelAllLocalNotification()
		{
			if (ScheduledNotifications.Count > 0)
				Console.WriteLine("Reminders: all cancelled");
			ScheduledNotifications.Clear();
		}

		// Removes delivered notifications from the tray; nothing is ever delivered here.
		public void ClearNotifications()
		{
		}
	}

	public class SharingService
	{
		public bool IsMessagingServiceAvailable()
		{
			return true;
		}

		// Prints the sheet instead of showing it, then reports it closed.
		public void ShowView(SocialShareSheet sheet, Action<eShareResult> onCompletion)
		{
			Console.WriteLine("Share: text \"{0}\"{1}{2}", sheet.Text,
				sheet.URL == null ? "" : ", URL " + sheet.URL,
				string.IsNullOrEmpty(sheet.ImagePath) ? "" : ", image " + sheet.ImagePath);
			onCompletion(eShareResult.CLOSED);
		}
	}

	public class UIService
	{
		// Only tablets anchor the share popover; there is nothing to anchor here.
		public void SetPopoverPointAtLastTouchPosition()
		{
		}
	}
}
