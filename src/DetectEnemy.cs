/*
 * Forwards enemies entering or leaving this trigger to structure as range events.
 */
using UnityEngine;

public class DetectEnemy : MonoBehaviour 
{
	public StructureClass structure;

	void OnTriggerEnter(Collider other)
	{
		// Only trigger colliders tagged Enemy count; one without EnemyClass is logged as an error
		// and not forwarded.
		if (other.isTrigger == true && other.tag == "Enemy") {
			EnemyClass enemyCls = other.GetComponent<EnemyClass>();

			if (enemyCls != null)
			{
				structure.OnEnemyEnterRange(enemyCls);
			}
			else 
			{
				Debug.LogError("Can't find EC!");
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.isTrigger == true && other.tag == "Enemy") {
			EnemyClass enemyCls = other.GetComponent<EnemyClass>();
			
			if (enemyCls != null)
			{
				structure.OnEnemyExitRange(enemyCls);
			}
			else 
			{
				Debug.LogError("Can't find EC!");
			}
		}
	}
}
