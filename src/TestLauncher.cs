/*
 * Fires the assigned launcher's ray each frame in which Space is pressed.
 */
using UnityEngine;

public class TestLauncher : MonoBehaviour
{
	public ArcReactor_Launcher2D launcher;

	void Start()
	{
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Space))
		{
			launcher.LaunchRay();
		}
	}
}
