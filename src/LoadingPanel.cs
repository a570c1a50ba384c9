/*
 * Holds two scene object references; its Start and Update are empty.
 */
using UnityEngine;

public class LoadingPanel : MonoBehaviour {
    public GameObject gridTrail;
    public GameObject gridGlitter;

    private void Start() {
    }

    private void Update() {
    }
}
