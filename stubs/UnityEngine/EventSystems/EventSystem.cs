// Stand-in for the Unity engine's UnityEngine.EventSystems (UIBehaviour, EventSystem); engine not available here.
// Pointers are never ray-cast against the UI here: IsPointerOverGameObject answers from pointersOverGameObject,
// the pointer (finger) ids a host marks as being over a UI object (empty by default).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		public static readonly HashSet<int> pointersOverGameObject = new HashSet<int>();
		GameObject m_CurrentSelected;

		public static EventSystem current
		{
			get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
			set { systems.Remove(value); systems.Insert(0, value); }
		}

		public GameObject currentSelectedGameObject { get => m_CurrentSelected; set => m_CurrentSelected = value; }
		public void SetSelectedGameObject(GameObject selected) => m_CurrentSelected = selected;
		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId) => pointersOverGameObject.Contains(pointerId);

		protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
		protected override void OnDisable() => systems.Remove(this);
	}
}
