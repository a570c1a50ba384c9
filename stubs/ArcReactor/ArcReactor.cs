// Stand-in for the Arc Reactor lightning asset's components (arc rendering not available here).
using UnityEngine;

public class ArcReactor_Arc : MonoBehaviour
{
	// Points the arc is drawn through: from the first transform to the last.
	public Transform[] shapeTransforms;
}

public class ArcReactor_Launcher2D : MonoBehaviour
{
	public int raysLaunched;

	// Nothing is drawn here; the launch is only counted.
	public void LaunchRay() { raysLaunched++; }
}
