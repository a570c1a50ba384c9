/*
 * Plays the game's sound effects through fxSource and the background music through musicSource.
 * soundFx and music are the player's settings: with soundFx off no effect plays, and PlayMusic
 * does nothing while music is off. One instance, set in Awake.
 */
using UnityEngine;

/// <summary>
/// Each Play method routes one clip field through PlayClip, so the soundFx flag and the null checks
/// apply to every effect alike.
/// </summary>
public class AudioManager : MonoBehaviour {

	/// <summary>
	/// Set by the latest Awake; callers reach the audio through this static.
	/// </summary>
	public static AudioManager instance;

	/// <summary>
	/// Checked only when an effect starts, so switching it off does not cut an effect already
	/// playing.
	/// </summary>
	public bool soundFx = true;
	/// <summary>
	/// Gates only PlayMusic; switching it off leaves current music playing until StopMusic is
	/// called.
	/// </summary>
	public bool music = true;

	public AudioSource fxSource;
	public AudioSource musicSource;

	public AudioClip buildButtonPressClip, buildHudOffClip, buildHudOnClip, buildStructureBeginClip, buttonClickGameClip, cantDropClip, collectEnergyClip, dropEnemyClip, enemyCantLoadClip, enemyLoadBeginClip, mapOnClip, purgoUpgradeClip, simulateButtonPressClip, sparqsPickupClip, standardCloseClip, structureCompleteClip, structureMoveClickClip, structurePickupClip;

	void Awake() {
		instance = this;
	}

	public void PlayMusic() {
		// The isPlaying check keeps repeated calls from restarting the track from its beginning.
		if (music && musicSource != null && !musicSource.isPlaying) {
			musicSource.loop = true;
			musicSource.Play ();
		}
	}

	public void StopMusic() {
		if (musicSource != null) {
			musicSource.Stop ();
		}
	}

	/// <summary>
	/// All effects share fxSource: assigning the clip and calling Play replaces any effect still
	/// sounding, so only one effect is heard at a time; a missing clip or source stays silent.
	/// </summary>
	void PlayClip(AudioClip clip) {
		if (soundFx && clip != null && fxSource != null) {
			fxSource.clip = clip;
			fxSource.Play ();
		}
	}

	public void PlayBuildButtonPress() { PlayClip (buildButtonPressClip); }
	public void PlayBuildHudOff() { PlayClip (buildHudOffClip); }
	public void PlayBuildHudOn() { PlayClip (buildHudOnClip); }
	public void PlayBuildStructureBegin() { PlayClip (buildStructureBeginClip); }
	public void PlayButtonClickGame() { PlayClip (buttonClickGameClip); }
	public void PlayCantDrop() { PlayClip (cantDropClip); }
	public void PlayCollectEnergy() { PlayClip (collectEnergyClip); }
	public void PlayDropEnemy() { PlayClip (dropEnemyClip); }
	public void PlayEnemyCantLoad() { PlayClip (enemyCantLoadClip); }
	public void PlayEnemyLoadBegin() { PlayClip (enemyLoadBeginClip); }
	public void PlayMapOn() { PlayClip (mapOnClip); }
	public void PlayPurgoUpgrade() { PlayClip (purgoUpgradeClip); }
	public void PlaySimulateButtonPress() { PlayClip (simulateButtonPressClip); }
	public void PlaySparqsPickup() { PlayClip (sparqsPickupClip); }
	public void PlayStandardClose() { PlayClip (standardCloseClip); }
	public void PlayStructureComplete() { PlayClip (structureCompleteClip); }
	public void PlayStructureMoveClick() { PlayClip (structureMoveClickClip); }
	public void PlayStructurePickup() { PlayClip (structurePickupClip); }
}
