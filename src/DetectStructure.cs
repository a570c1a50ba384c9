/*
 * Holds an enemy reference; its trigger handler does nothing.
 */
using UnityEngine;

public class DetectStructure : MonoBehaviour {

	public EnemyClass enemy;


	void OnTriggerEnter(Collider other) {
	}
}
