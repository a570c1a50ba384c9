/*
 * Energy field that caches a child renderer on wake and uses a different death explosion at level
 * 3B.
 */
using UnityEngine;

public class S_SolarField : StructureClass {
    
    public Renderer rend;

    public GameObject explosion3b;

    public override void Awake() {
        base.Awake();
        
        rend = gameObject.GetComponentInChildren<Renderer>();
    }

    public override void SetLevelTo(StructureUpgrade su) {
        base.SetLevelTo(su);

        if (su != null && su.level == "3B") {
            healthScript.deathExplosion = explosion3b;
        }
    }
}
