/*
 * Holds a reference to a particle system; Start, Init and Update have empty bodies.
 */
using UnityEngine;

public class CollectionFountainManager : MonoBehaviour {


	public ParticleSystem particleSystem;
	// Use this for initialization
	void Start () {
	
	}

	public void Init() {
	}
	

	// Update is called once per frame
	void Update () {
	
	}
}
