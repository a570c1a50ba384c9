// Stand-in for the Unity engine's Canvas, CanvasGroup and CanvasRenderer (engine not available here): plain data.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		public void SetColor(Color color) => m_Color = color;
		public Color GetColor() => m_Color;
		public void SetAlpha(float alpha) => m_Color.a = alpha;
		public float GetAlpha() => m_Color.a;
	}
}
