/*
 * Hooks into Unity's Start and Update callbacks, both of which are empty.
 */
using UnityEngine;

public class NewSupplyItemsManager : MonoBehaviour
{
	void Start()
	{

    }

    void Update()
    {
        
    }
}
