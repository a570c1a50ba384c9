/*
 * Defines a component whose Start and Update methods run no code.
 */
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
	// Use this for initialization
	void Start()
    {
    }
	
	// Update is called once per frame
	void Update()
    {
    }
}
