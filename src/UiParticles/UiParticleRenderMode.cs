/*
 * Two render modes for UI particles: Billboard and StreachedBillboard.
 */
namespace UiParticles
{
	public enum UiParticleRenderMode
	{
		Billboard,
		StreachedBillboard
	}
}
