/*
 * Keeps the object turned toward its target, once when the target is set and then every frame.
 */
using UnityEngine;

public class Seeker : MonoBehaviour
{
	Transform target;
    
    void Update()
    {
        if (target != null) {
			UpdateDirection();
        }
    }

	public virtual void SetTarget(Transform newTarget)
	{
		target = newTarget;
		UpdateDirection();
	}

	public void UpdateDirection() {
		transform.LookAt(target.position);
	}
}
