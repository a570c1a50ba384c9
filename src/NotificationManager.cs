/*
 * Device notifications through the VoxelBusters notification service: registers the device for
 * alerts (allowNotifications is the player's setting), schedules and cancels the local
 * notifications that tell a build or load is done, and clears shown ones. method:endpoint is the
 * push address saved with the player's data (the endpoint must not contain ':').
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NotificationManager : MonoBehaviour {

	public bool allowNotifications = true;
	public string method = "GCM";
	[ReadOnly] public string endpoint = string.Empty;

	public void RegisterDevice() {
		NPBinding.NotificationService.RegisterNotificationTypes (NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		NPBinding.NotificationService.RegisterForRemoteNotifications ();
		// The device id stands for the push token, which this SDK does not hand back.
		endpoint = SystemInfo.deviceUniqueIdentifier.Replace (":", "");
	}

	public void Unregister() {
		NPBinding.NotificationService.UnregisterForRemoteNotifications ();
		NPBinding.NotificationService.CancelAllLocalNotifications ();
		endpoint = string.Empty;
	}

	public void ResetAllNotifications() {
		NPBinding.NotificationService.ClearNotifications ();
	}

	/// <summary>
	/// Schedules message secondsFromNow seconds ahead; returns its id, or null when notifications are off.
	/// </summary>
	public string SendNotification(string message, long secondsFromNow, eNotificationRepeatInterval repeat) {
		if (!allowNotifications) {
			return null;
		}
		CrossPlatformNotification notification = new CrossPlatformNotification ();
		notification.AlertBody = message;
		notification.FireDate = DateTime.Now.AddSeconds (Math.Max (0, secondsFromNow));
		notification.RepeatInterval = repeat;
		return NPBinding.NotificationService.ScheduleLocalNotification (notification);
	}

	public void CancelNotification(string id) {
		if (!string.IsNullOrEmpty (id)) {
			NPBinding.NotificationService.CancelLocalNotification (id);
		}
	}
}
