/*
 * On start, makes this transform its parent's first child, so it draws first among UI siblings.
 */
using UnityEngine;

public class SendToBack : MonoBehaviour {

	// Use this for initialization
	void Start () {
        transform.SetAsFirstSibling();
	}
}
