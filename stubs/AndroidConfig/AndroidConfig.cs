// Stand-in for the AndroidConfig immersive-mode plugin (Android system bars not available here).
public static class AndroidConfig
{
	public enum States { Visible, Hidden }
	public static States navigationBarState;
}
