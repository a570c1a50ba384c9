/*
 * Marks one rectangular area of a map and, for goal areas only, tracks the structures inside it.
 * InitMapSection must run after Awake: it stores the owning MapClass, scales the area and parents
 * it under that map. Only goal areas keep their trigger collider enabled, so only they receive
 * enter and exit events. Those events add unbroken structures to the set, keyed by instance ID,
 * and remove them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSectionClass : MonoBehaviour 
{
    MapClass map;
    [AlertIfNull]
    public MeshRenderer meshRenderer;
    [AlertIfNull]
    public BoxCollider boxCollider;
    [ReadOnly]
    public float xSize;
    [ReadOnly]
    public float ySize;
    [ReadOnly]
    public Dictionary<int,int> structures = new Dictionary<int, int>();
    // Use this for initialization
    void Awake ()
    {
        meshRenderer.sortingLayerName = "Map";
        meshRenderer.sortingOrder = 2;
    }

    public void InitMapSection(float width, float height, MapClass mapClass, bool isGoal)
    {
        xSize = width;
        ySize = height;
        map = mapClass;
        if (isGoal)
        {
            meshRenderer.sortingOrder = 3;
            transform.localScale += new Vector3(width, height, 0);
            // Shrinks the collider so its world size is the lossy scale minus half a unit. For
            // example, with lossyScale.x of 2 the local size is (2-0.5)/2 = 0.75, giving 1.5 world
            // units.
            boxCollider.size = new Vector3((transform.lossyScale.x-.5f)/transform.lossyScale.x, (transform.lossyScale.y-.5f)/transform.lossyScale.y, boxCollider.size.z);
        }
        else
        {
            boxCollider.enabled = false;
            transform.localScale = new Vector3(width/2, height/2, 1);
            if (map.gameController.simulationMode)
            {
                GetComponent<Renderer>().material = map.simAreaMaterial;
            }
            else
            {
                GetComponent<Renderer>().material = map.buildAreaMaterial;
            }
        }
        transform.SetParent(map.transform);
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Structure")
        {
            StructureClass structure = other.GetComponent<StructureClass>();
            if (!structure.broken)
            {
                // The key and the value are both the instance ID. Add throws if the same object
                // enters again before it has left.
                structures.Add(structure.gameObject.GetInstanceID(), structure.gameObject.GetInstanceID());
            }

        }   
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Structure")
        {
            StructureClass structure = other.GetComponent<StructureClass>();
            structures.Remove(structure.gameObject.GetInstanceID());
        }
    }

}
