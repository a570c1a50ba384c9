/*
 * A UnityEvent carrying one int (an object id), so it can be set up in the inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class UnityIntEvent : UnityEvent<int> {
}
