using UnityEngine;

/// <summary>
/// Marks an inspector reference that must be set; the editor flags the field while it is null.
/// </summary>
public class AlertIfNullAttribute : PropertyAttribute
{

}
