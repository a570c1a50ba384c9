/*
 * Extension helpers for bools and MonoBehaviours. ToLowerString returns a bool as lowercase text,
 * true or false. ValidateInspectorField logs an error naming the component and the missing field,
 * and passes the component as context so the console entry links to it.
 */
using UnityEngine;

 public static class Extensions
{
    // extension methods go here

    public static string ToLowerString(this bool _bool)
    {
        return _bool.ToString().ToLower();
    }


	public static void ValidateInspectorField(this MonoBehaviour monoBehaviour, UnityEngine.Object target, string name)
	{
		if(target == null)
		{
			Debug.LogError(monoBehaviour.name + ": Is missing component reference to: " + name, monoBehaviour);
		}
	}

	public static void eLog(this MonoBehaviour monoBehaviour, object message)
	{
	}

	public static void eWarn(this MonoBehaviour monoBehaviour, object message)
	{
	}

	public static void eError(this MonoBehaviour monoBehaviour, object message)
	{
	}

	public static void eInfo(this MonoBehaviour monoBehaviour, object message)
	{
	}
}
