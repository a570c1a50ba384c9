/*
 * Navigation mode flag, Auto or Manual; default value zero is Auto.
 */
namespace UnityEngine.UI.Extensions
{
	public enum NavigationMode
	{
		Auto,
		Manual
	}
}
