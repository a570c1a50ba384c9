// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): an ad is always ready, and a shown ad
// is watched to the end: Show calls resultCallback(ShowResult.Finished) on a later frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isShowing { get; private set; }

		public static bool IsReady(string placementId) => true;

		public static void Show(string placementId, ShowOptions showOptions)
		{
			isShowing = true;
			Engine.Post(() => { isShowing = false; showOptions?.resultCallback?.Invoke(ShowResult.Finished); });
		}
	}
}
