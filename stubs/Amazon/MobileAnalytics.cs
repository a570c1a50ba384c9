// Stand-in for the AWS Mobile SDK for Unity's Mobile Analytics manager (SDK not available here).
// Recorded events are kept in MobileAnalyticsManager.RecordedEvents instead of being sent.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
	/// <summary>
	/// Credentials and region are ignored here, and instances are keyed by app id alone, with null
	/// sharing the empty key. Pausing or resuming only sets SessionPaused.
	/// </summary>
	public class MobileAnalyticsManager
	{
		static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();
		public static readonly List<CustomEvent> RecordedEvents = new List<CustomEvent>();
		public bool SessionPaused { get; private set; }

		public static MobileAnalyticsManager GetOrCreateInstance(string appId, AWSCredentials credentials, RegionEndpoint region)
		{
			lock (instances)
			{
				if (!instances.TryGetValue(appId ?? "", out var m)) instances[appId ?? ""] = m = new MobileAnalyticsManager();
				return m;
			}
		}

		public void RecordEvent(CustomEvent customEvent) { lock (RecordedEvents) RecordedEvents.Add(customEvent); }
		public void PauseSession() { SessionPaused = true; }
		public void ResumeSession() { SessionPaused = false; }
	}

	public class CustomEvent
	{
		public string EventType { get; }
		public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
		public readonly Dictionary<string, double> Metrics = new Dictionary<string, double>();
		public CustomEvent(string eventType) { EventType = eventType; }
		public void AddAttribute(string attributeName, string attributeValue) { Attributes[attributeName] = attributeValue; }
		public void AddMetric(string metricName, double metricValue) { Metrics[metricName] = metricValue; }
	}
}
