// Stand-in for the VoxelBusters Native Plugins SDK (camera pick and local notifications; device not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public enum ePickImageFinishReason { SELECTED, CANCELLED, FAILED }
	public enum eImageSource { ALBUM, CAMERA, BOTH }
	public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }
	[Flags] public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public delegate void PickImageCompletion(ePickImageFinishReason _reason, Texture2D _image);

	public class NPBinding
	{
		// Image file the device camera "takes"; unset or missing file = no camera.
		static string cameraImage;
		public static string CameraImage { get => cameraImage ?? Environment.GetEnvironmentVariable("GAME_CAMERA_IMAGE"); set => cameraImage = value; }
		// The player closes the camera without taking a photo (the pick answers CANCELLED).
		public static bool UserCancelsPick;
		public static MediaLibrary.MediaLibraryService MediaLibrary { get; } = new MediaLibrary.MediaLibraryService();
		public static NotificationService NotificationService { get; } = new NotificationService();
	}

	public class CrossPlatformNotification
	{
		public string AlertBody { get; set; }
		public DateTime FireDate { get; set; }
		public eNotificationRepeatInterval RepeatInterval { get; set; }
		public string SoundName { get; set; }
		public IDictionary UserInfo { get; set; }
	}

	public class NotificationService
	{
		public NotificationType RegisteredTypes;
		public bool RegisteredForRemoteNotifications;
		public readonly Dictionary<string, CrossPlatformNotification> ScheduledNotifications = new Dictionary<string, CrossPlatformNotification>();

		public void RegisterNotificationTypes(NotificationType _notificationTypes) => RegisteredTypes = _notificationTypes;
		public void RegisterForRemoteNotifications() => RegisteredForRemoteNotifications = true;
		public void UnregisterForRemoteNotifications() => RegisteredForRemoteNotifications = false;

		public string ScheduleLocalNotification(CrossPlatformNotification _notification)
		{
			// Scheduling here only stores the notification under a new random id, and nothing is
			// shown when FireDate comes, unlike on a device.
			string id = Guid.NewGuid().ToString("N");
			ScheduledNotifications[id] = _notification;
			return id;
		}

		public void CancelLocalNotification(string _notificationID) => ScheduledNotifications.Remove(_notificationID);
		public void CancelAllLocalNotifications() => ScheduledNotifications.Clear();

		// Clears delivered notifications: the one-shot ones whose fire date has passed.
		public void ClearNotifications()
		{
			foreach (var kv in new List<KeyValuePair<string, CrossPlatformNotification>>(ScheduledNotifications))
				if (kv.Value.RepeatInterval == eNotificationRepeatInterval.NONE && kv.Value.FireDate <= DateTime.Now)
					ScheduledNotifications.Remove(kv.Key);
		}
	}
}

namespace VoxelBusters.NativePlugins.MediaLibrary
{
	public class MediaLibraryService
	{
		public bool IsCameraSupported() => !string.IsNullOrEmpty(NPBinding.CameraImage) && File.Exists(NPBinding.CameraImage);

		// Like the device: with no camera the completion is never called.
		public void PickImage(eImageSource _source, float _scaleFactor, PickImageCompletion _onCompletion)
		{
			// _source and _scaleFactor are ignored in this stub: every pick reads the CameraImage
			// file unscaled, while the plugin opens the album or camera that the source names.
			if (!IsCameraSupported()) return;
			byte[] bytes = File.ReadAllBytes(NPBinding.CameraImage);
			Engine.Post(() =>
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				if (NPBinding.UserCancelsPick) _onCompletion?.Invoke(ePickImageFinishReason.CANCELLED, null);
				else _onCompletion?.Invoke(ePickImageFinishReason.SELECTED, tex);
			});
		}
	}
}
