/*
 * Pairs a StatusType with a float value, a plain data holder.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusEffect
{
    public StatusType type;
    public float value;

    public StatusEffect(StatusType type, float value)
    {
        this.type = type;
        this.value = value;
    }
}
