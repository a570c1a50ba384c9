// Stand-in for the Unity engine's UI graphics (UnityEngine.UI Graphic, MaskableGraphic, Text, Image, RawImage, Mask):
// plain data components, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }

		// Unity adds the required CanvasRenderer with the Graphic; if the engine has not, Awake adds it.
		protected virtual void Awake() { if (GetComponent<CanvasRenderer>() == null) gameObject.AddComponent<CanvasRenderer>(); }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : MaskableGraphic
	{
		float m_FillAmount = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Mask : UIBehaviour { }
}
