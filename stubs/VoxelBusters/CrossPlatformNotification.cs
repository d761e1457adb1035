// Stands in for the Voxel Busters native plug-in's local notification description.
using System;
using System.Collections;

namespace VoxelBusters.NativePlugins
{
	public enum eNotificationRepeatInterval { NONE }

	public class CrossPlatformNotification
	{
		public class AndroidSpecificProperties
		{
			public string ContentTitle { get; set; }
			public string TickerText { get; set; }
			public string CustomSound { get; set; }
			public string LargeIcon { get; set; }
		}

		// Given by NotificationService.ScheduleLocalNotification.
		public string ID { get; internal set; }
		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public IDictionary UserInfo { get; set; }
		public AndroidSpecificProperties AndroidProperties { get; set; }
	}
}
