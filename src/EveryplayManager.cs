/*
 * Keeps a single persistent object that wraps the Everyplay recording and sharing calls and reacts
 * to their events. Awake makes the first instance the singleton and keeps it across scene loads; a
 * later duplicate destroys itself and makes the surviving instance find the current GameController
 * again. Event handlers report upload progress through gameController.infoText, and a completed
 * upload or a closed sharing modal ends the current simulation through GameController.
 * uploadFinished is cleared each time the sharing modal opens and stops a completion from being
 * handled twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EveryplayManager : MonoBehaviour
{
	// Singleton instance
	public static EveryplayManager instance = null;

	// Fields
	private bool isRecording = false;
	private bool isPaused = false;
	private bool isRecordingFinished = false;
	private bool uploadFinished = false;
	// Inspector toggles
	public bool showUploadStatus = true;
	private GameController gameController;

	// Awake controller
	private void Awake()
	{
		// If there is no instance, set instance to this object
		if(instance == null) 
		{
			instance = this;
		}
		// If there is an instance, but it is not this one, destroy this object
		else
		if(instance != this) 
		{
			this.eError("instance not null");
			// The duplicate is removed, but the surviving instance still needs a reference to the
			// GameController of the scene that was just loaded.
			Destroy(this.gameObject);
			instance.InitGameController();
			return;
		}

		// Make sure this object is not destroyed on reset
		DontDestroyOnLoad(this.gameObject);
		InitGameController();
	}

	public void InitGameController()
	{
		GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.LogError("Cannot Find Game Controller");
        }
	}

	// Callback setups
    private void Start()
    {
        // Each handler added here is removed in OnDestroy, which keeps the static events from
        // calling into a destroyed manager.
        Everyplay.UploadDidStart += UploadDidStart;
        Everyplay.UploadDidProgress += UploadDidProgress;
        Everyplay.UploadDidComplete += UploadDidComplete;

        Everyplay.RecordingStarted += RecordingStarted;
        Everyplay.RecordingStopped += RecordingStopped;

		Everyplay.WasClosed += WasClosed;
    }

    // Remove callbacks
    private void OnDestroy()
    {
        Everyplay.UploadDidStart -= UploadDidStart;
        Everyplay.UploadDidProgress -= UploadDidProgress;
        Everyplay.UploadDidComplete -= UploadDidComplete;

        Everyplay.RecordingStarted -= RecordingStarted;
        Everyplay.RecordingStopped -= RecordingStopped;

		Everyplay.WasClosed -= WasClosed;
    }
	
	// Event callbacks
    private void RecordingStarted()
    {
        isRecording = true; isPaused = false; isRecordingFinished = false;
    }

    private void RecordingStopped()
    {
        isRecording = false; isRecordingFinished = true;
    }
	
	private void UploadDidStart(int videoId)
	{
		SetMetadata("id", videoId.ToString());
        gameController.infoText.text = "Upload " + videoId + " started.";
    }

	private void UploadDidProgress(int videoId, float progress)
	{
        // Progress is shown only while the rounded percentage is between 41 and 59. A progress of
        // 0.5 shows 50%, while 0.4 and 0.6 show nothing.
        if(Mathf.RoundToInt(progress * 100) > 40 && Mathf.RoundToInt(progress * 100) < 60)
        {
            gameController.infoText.text = "Upload " + videoId + " is " + Mathf.RoundToInt(progress * 100) + "% completed.";
        }
    }

	private void UploadDidComplete(int videoId)
	{
        // Only the first completion after the modal opens is handled. ShowEveryPlayModal and
        // DelayShowEveryplayModal clear the flag again.
        if (!uploadFinished)
        {
            gameController.infoText.text += "Upload " + videoId + " completed.";
            uploadFinished = true;
            StartCoroutine(ResetUploadStatusAfterDelay(0.2f, videoId));
        }
    }

    private IEnumerator ResetUploadStatusAfterDelay(float time, int videoId)
    {
        // The 0.2 second delay comes from UploadDidComplete. After it, replays are marked
        // viewable, the video id is stored for lastSimulationId and the reward is confirmed before
        // the simulation ends.
        yield return new WaitForSeconds(time);
        gameController.cloudServices.canViewReplays = "true";
        gameController.cloudServices.UpdateSimulationReplayUrl(gameController.lastSimulationId, videoId.ToString());
        gameController.uiController.modalPanelGenerator.ConfirmSparqReward("Uploading your video earns you 5 SPARQS!", 5);
        gameController.EndSimulation(true);
    }

    private void WasClosed()
    {
		// Closing outside simulation mode, or after an upload has finished, only hides the loading
		// panel. Closing during a simulation before any upload ends the simulation and sets
		// canViewReplays to false.
		if(!gameController.simulationMode || uploadFinished)
        {
			LoadingPanelManager.instance.Hide();
		}
        else
        {
            gameController.cloudServices.canViewReplays = "false";
            gameController.EndSimulation(true);
            gameController.uiController.modalPanelGenerator.GenericConfirm("Sharing Canceled! You will not be able to view replays of attacks against you until you share your next simulation.");
        }
    }

    public void PlayVideo(string videoId)
    {
        if (Everyplay.IsSupported())
        {
			// WasClosed hides this loading panel when the player is not in simulation mode or an
			// upload has finished.
			LoadingPanelManager.instance.Show("Loading Everyplay Replay...");
            gameController.infoText.text = "https://api.everyplay.com/videos/" + videoId;
            Everyplay.PlayVideoWithURL("https://api.everyplay.com/videos/" + videoId);
        }
        else
        {
            gameController.uiController.LaunchToolTip("Replays not supported on this device!", 0f, 0f, 200f, 100f, -1f);
        }
    }

    public void ShowEveryPlayModal()
    {
        Everyplay.ShowSharingModal();
        uploadFinished = false;
    }

    /// <summary>
    /// The caller must run this through StartCoroutine. The modal opens after the given number of
    /// seconds.
    /// </summary>
    public IEnumerator DelayShowEveryplayModal(float time)
    {
        yield return new WaitForSeconds(time);
        Everyplay.ShowSharingModal();
        uploadFinished = false;
    }

    // Recording and replay controls

    public void LaunchEveryplay()
    {
        Everyplay.Show();
    }

    public void StartRecording()
    {
        gameController.infoText.text = "started recording";
        Everyplay.StartRecording();
    }

    public void StopRecording()
    {
        gameController.infoText.text = "stopped recording";
        Everyplay.StopRecording();
    }

    public void TakeThumbnail()
    {
        Everyplay.TakeThumbnail();
    }

    public void SetMetadata(string key, string value)
    {
        Everyplay.SetMetadata(key, value);
    }
}
