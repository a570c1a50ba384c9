/*
 * Extends HealthScript so a structure's death runs the base Death and then logs a warning.
 */
using UnityEngine;

public class StructureHealth : HealthScript
{
    public StructureHealth()
    {

    }

    public override void Death()
    {
        base.Death();
        Debug.LogWarning("Death extended");
    }
}
