/*
 * On start, makes this transform its parent's last child, so it draws over its UI siblings.
 */
using UnityEngine;

public class BringToFront : MonoBehaviour {

	void Start () {
		transform.SetAsLastSibling();
	}
}
