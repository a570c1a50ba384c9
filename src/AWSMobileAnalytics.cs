/*
 * Records the game's analytics events (errors, goals, maps, upgrades, simulations) as custom
 * events of the AWS Mobile Analytics app appId, signed in with the same Cognito identity pool and
 * region as CloudServicesManager. The session pauses and resumes with the app.
 */
using UnityEngine;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics.MobileAnalyticsManager;

/// <summary>
/// Each public Event method builds one named custom event and passes it to Record, which adds the
/// string attributes and sends it through the manager created on first use.
/// </summary>
public class AWSMobileAnalytics : MonoBehaviour {

	/// <summary>
	/// The analytics app's id; it is only read when the manager is first created, so changing it
	/// later has no effect on an existing manager.
	/// </summary>
	public string appId = "";

	private GameController gameController;
	private MobileAnalyticsManager analyticsManager;

	/// <summary>
	/// Awake only finds the GameController; no analytics manager is created here, so gameController
	/// and its cloudServices must be in place by the time the first event is recorded.
	/// </summary>
	void Awake() {
		GameObject go = GameObject.FindWithTag ("GameController");
		if (go != null) {
			gameController = go.GetComponent<GameController> ();
		}
		if (gameController == null) {
			Debug.Log ("Cannot Find Game Controller");
		}
	}

	/// <summary>
	/// Creates the manager once, on first access, from the Cognito identity pool and region of the
	/// GameController's CloudServicesManager; later calls return the same instance.
	/// </summary>
	MobileAnalyticsManager Manager {
		get {
			if (analyticsManager == null) {
				CloudServicesManager cs = gameController.cloudServices;
				analyticsManager = MobileAnalyticsManager.GetOrCreateInstance (appId, new CognitoAWSCredentials (cs.IdentityPoolId, cs._Region), cs._Region);
			}
			return analyticsManager;
		}
	}

	/// <summary>
	/// Pause and resume reach only a manager that already exists, so before the first recorded
	/// event there is no session to pause.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (analyticsManager != null) {
			if (paused) {
				analyticsManager.PauseSession ();
			} else {
				analyticsManager.ResumeSession ();
			}
		}
	}

	// attributes: name, value, name, value...
	void Record(CustomEvent customEvent, params string[] attributes) {
		// Reads name and value pairs; an odd trailing name has no value and is dropped, and a null
		// value is sent as an empty string, e.g. ("goal", null) records goal="".
		for (int i = 0; i + 1 < attributes.Length; i += 2) {
			customEvent.AddAttribute (attributes[i], attributes[i + 1] ?? string.Empty);
		}
		Manager.RecordEvent (customEvent);
	}

	public void EventErrorOccured(string message, string code, string detail = "NA") {
		Record (new CustomEvent ("ErrorOccured"), "message", message, "code", code, "detail", detail);
	}

	public void EventGoalCompleted(string goal) {
		Record (new CustomEvent ("GoalCompleted"), "goal", goal);
	}

	public void EventMapCompleted(string map) {
		Record (new CustomEvent ("MapCompleted"), "map", map);
	}

	/// <summary>
	/// level and cost go out as numeric metrics, while type is a string attribute.
	/// </summary>
	public void EventPurgoUpgraded(string type, int level, int cost) {
		CustomEvent e = new CustomEvent ("PurgoUpgraded");
		e.AddMetric ("level", level);
		e.AddMetric ("cost", cost);
		Record (e, "type", type);
	}

	public void EventStructureRecycled(string type, string level) {
		Record (new CustomEvent ("StructureRecycled"), "type", type, "level", level);
	}

	public void EventStructureUpgraded(string type, string level) {
		Record (new CustomEvent ("StructureUpgraded"), "type", type, "level", level);
	}

	/// <summary>
	/// The numeric results are metrics and the two ids are string attributes.
	/// </summary>
	public void EventSimulationComplete(SimulationResultDTO sr) {
		CustomEvent e = new CustomEvent ("SimulationComplete");
		e.AddMetric ("energy_collected", sr.energy_collected);
		e.AddMetric ("credits_earned", sr.credits_earned);
		e.AddMetric ("percent_grid_destroyed", sr.percent_grid_destroyed);
		Record (e, "sim_id", sr.sim_id, "defending_user_id", sr.defending_user_id);
	}
}
