using UnityEngine;

/// <summary>
/// Marks a field to appear as read-only in the Unity inspector, so that it cannot be set by users there.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{

}
