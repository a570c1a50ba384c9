// Stand-in for the Everyplay SDK's static Everyplay class (replay recording and upload service not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing is recorded, uploaded or shown. Thumbnails, metadata, played URLs and Show calls are
/// only counted or stored in the static fields. IsSupported and IsRecordingSupported both return
/// the settable Supported flag. Each faked upload gets the larger of one past the previous id and
/// the current Unix time cut to nine digits.
/// </summary>
public static class Everyplay
{
	public delegate void WasClosedDelegate();
	public delegate void RecordingStartedDelegate();
	public delegate void RecordingStoppedDelegate();
	public delegate void UploadDidStartDelegate(int videoId);
	public delegate void UploadDidProgressDelegate(int videoId, float progress);
	public delegate void UploadDidCompleteDelegate(int videoId);

	public static event WasClosedDelegate WasClosed;
	public static event RecordingStartedDelegate RecordingStarted;
	public static event RecordingStoppedDelegate RecordingStopped;
	public static event UploadDidStartDelegate UploadDidStart;
	public static event UploadDidProgressDelegate UploadDidProgress;
	public static event UploadDidCompleteDelegate UploadDidComplete;

	public class Recording { public int thumbnails; public Dictionary<string, object> metadata; }

	// Stand-in controls: device support, and whether the user closes the sharing modal instead of uploading.
	public static bool Supported = true;
	public static bool UserClosesSharingModal;
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	public static Recording LastRecording;
	public static readonly Dictionary<int, Recording> Uploaded = new Dictionary<int, Recording>();
	public static readonly List<string> PlayedUrls = new List<string>();
	public static int ShowCount;
	static Recording current;
	static int lastVideoId;

	public static bool IsSupported() => Supported;
	public static bool IsRecordingSupported() => Supported;
	public static bool IsRecording() => current != null;

	public static void StartRecording()
	{
		if (!Supported || current != null) return;
		current = new Recording();
		Metadata.Clear();
		Engine.Post(() => Raise(RecordingStarted, h => h()));
	}

	public static void StopRecording()
	{
		if (current == null) return;
		LastRecording = current;
		current = null;
		Engine.Post(() => Raise(RecordingStopped, h => h()));
	}

	public static void TakeThumbnail() { if (current != null) current.thumbnails++; }

	public static void SetMetadata(string key, object val) { Metadata[key] = val; }

	// The user shares the last recording: upload start, progress and completion on later frames, then the modal closes.
	public static void ShowSharingModal()
	{
		var rec = LastRecording;
		if (rec == null || UserClosesSharingModal) { Steps(() => Raise(WasClosed, h => h())); return; }
		int id = lastVideoId = Math.Max(lastVideoId + 1, (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 1000000000));
		var steps = new List<Action> { () => Raise(UploadDidStart, h => h(id)) };
		foreach (float p in new[] { 0.25f, 0.5f, 0.75f, 1f }) steps.Add(() => Raise(UploadDidProgress, h => h(id, p)));
		steps.Add(() => { rec.metadata = new Dictionary<string, object>(Metadata); Uploaded[id] = rec; Raise(UploadDidComplete, h => h(id)); });
		steps.Add(() => Raise(WasClosed, h => h()));
		Steps(steps.ToArray());
	}

	public static void Show() { ShowCount++; Steps(() => Raise(WasClosed, h => h())); }

	public static void PlayVideoWithURL(string url) { PlayedUrls.Add(url); Steps(() => Raise(WasClosed, h => h())); }

	// Runs each step on its own later frame.
	static void Steps(params Action[] steps)
	{
		if (steps.Length > 0) Engine.Post(() => { steps[0](); Steps(steps[1..]); });
	}

	// Handlers of destroyed components are skipped.
	static void Raise<T>(T d, Action<T> call) where T : Delegate
	{
		if (d == null) return;
		foreach (T h in d.GetInvocationList()) if (!(h.Target is UnityEngine.Object o) || o) call(h);
	}
}
