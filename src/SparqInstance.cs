/*
 * Represents a collectible sparq in the scene. Awake finds the game controller through the
 * "GameController" tag. On collection, the sparq credits the controller and removes itself from
 * the controller's sparqInstances list. It then plays a pickup sound and spawns a floating amount
 * label on the UI and a particle fountain before destroying itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SparqInstance : MonoBehaviour
{

    public RectTransform amountMarkerPrefab;
    public GameObject collectionFountainPrefab;

    private GameController gameController;

    public virtual void Awake()
    {
        //	Gets a reference to the Game Controller
        GameObject gameControllerObject = GameObject.FindWithTag("GameController");
        if (gameControllerObject != null)
        {
            gameController = gameControllerObject.GetComponent<GameController>();
        }
        if (gameController == null)
        {
            Debug.Log("Cannot Find Game Controller");
        }
    }

    public void CollectMe()
    {
        int sparqCollectionAmt = 1;
        gameController.AdjustSparqs(sparqCollectionAmt);

        // The list entry is removed before Destroy, so the controller's list does not keep a
        // reference to a destroyed object.
        gameController.sparqInstances.Remove(gameObject);

        // One pickup sound plays per unit collected; with the amount fixed at 1, it plays once.
        for (int i = 0; i < sparqCollectionAmt; i++)
        {
            AudioManager.instance.PlaySparqsPickup();
        }

        LaunchPickupMarker(sparqCollectionAmt);

        Destroy(this.gameObject);
    }

    private void LaunchPickupMarker(int amount)
    {
        // The marker is placed at the screen position of a point 0.75 world units beyond the sparq
        // on z, then parented under the UI controller's transform.
        RectTransform amountMarkerInstance = Instantiate(amountMarkerPrefab, Camera.main.WorldToScreenPoint(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + 0.75f)), amountMarkerPrefab.rotation);
        amountMarkerInstance.SetParent(gameController.uiController.transform);
        amountMarkerInstance.localScale = new Vector3(1.75f, 1.75f, 1f);
        amountMarkerInstance.GetComponent<Text>().text = amount.ToString("F0");
        StartPickupFountain();

    }

    private void StartPickupFountain()
    {

        GameObject fountainInstance;
        fountainInstance = Instantiate(collectionFountainPrefab, this.transform.position, collectionFountainPrefab.transform.rotation);
         
        // The fountain outlives this sparq, which is destroyed in the same frame, and removes
        // itself after 2 seconds.
        Destroy(fountainInstance, 2.0f);
    }

}
