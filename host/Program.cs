// The start: builds the scene "main", runs its frames and reads a player's commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	public static class Program
	{
		/// <summary>
		/// Frames per simulated second: Run turns seconds into a frame count with it, so 0.2 s is 6
		/// frames and 3 s is 90.
		/// </summary>
		public const float Fps = 30f;

		public static int Main(string[] args)
		{
			// Sets the invariant culture for this thread and for threads started later, so that
			// numbers print with a '.' whatever the machine's locale is.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			// Takes the argument after the flag, or else the environment variable. A non-empty
			// value is written back into the environment, so code that only reads the variable
			// also sees values given on the command line. A flag given as the last argument has no
			// value, so the variable is used instead. Empty counts as absent and gives null.
			string Arg(string flag, string env)
			{
				int i = Array.IndexOf(args, flag);
				string v = i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);
				if (!string.IsNullOrEmpty(v)) Environment.SetEnvironmentVariable(env, v);
				return string.IsNullOrEmpty(v) ? null : v;
			}
			if (args.Contains("--help")) { Console.WriteLine("usage: Host [--data DIR] [--server-data DIR] [--camera-image FILE] [--vision-url URL]"); return 0; }
			string data = Arg("--data", "GAME_DATA");
			if (data != null) Engine.DataPath = data;
			// The return values are dropped here: these two settings reach the game only through
			// the environment variables that Arg sets.
			Arg("--server-data", "GAME_SERVER_DATA");
			Arg("--camera-image", "GAME_CAMERA_IMAGE");
			// With neither the flag nor the variable set, the URL comes from
			// GameStubs.GoogleVisionStandIn.Start().
			SceneBuilder.VisionUrl = Arg("--vision-url", "GAME_VISION_URL") ?? GameStubs.GoogleVisionStandIn.Start();
			Console.WriteLine("data folder: " + System.IO.Path.GetFullPath(Engine.DataPath) + "  vision: " + SceneBuilder.VisionUrl);
			SceneBuilder.Build();
			Engine.Frame();
			// One frame, then 90 more, so that the start-up work of the scene has run before the
			// first screen is printed.
			Run(3f);
			// Holds the screen text from before each command, so that only the change it caused is
			// printed.
			string last = Screen.Show();
			Console.WriteLine(last);
			Console.WriteLine("ready (type help)");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with '#' are skipped, so a script piped to
				// standard input can carry comments.
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (line == "quit" || line == "exit") break;
				string result;
				// A failing command prints an error and the loop goes on with the next line; the
				// full exception goes to standard error.
				try { result = Command(line); }
				catch (Exception e) { result = "error: " + e.Message; Console.Error.WriteLine(e); }
				if (result != null) Console.WriteLine(result);
				string now = Screen.Show();
				// "show" already printed the whole screen, so the diff is skipped for it, but last
				// is still updated.
				if (line != "show") Console.WriteLine(Screen.Diff(last, now));
				last = now;
			}
			return 0;
		}

		public static void Run(float seconds)
		{
			// Always at least one frame: 0.01 s gives RoundToInt(0.3) = 0, which is raised to 1.
			int n = Mathf.Max(1, Mathf.RoundToInt(seconds * Fps));
			for (int i = 0; i < n; i++) Engine.Frame();
		}

		static Vector2 P(string x, string y) => new Vector2(F(x), F(y));
		/// <summary>
		/// A malformed number throws, and Main turns that into an "error:" line.
		/// </summary>
		static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		public static string Command(string line)
		{
			// Tokens are split on spaces, and runs of spaces are dropped. rest(i) rejoins tokens
			// from index i with single spaces, so an object path that contains spaces still
			// arrives whole.
			var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest(int i) => string.Join(" ", a.Skip(i));
			switch (a[0])
			{
				case "help":
					return "touch X Y | drag X1 Y1 X2 Y2 [steps] | pinch X Y FROM TO | click PATH [#N] | type PATH TEXT | toggle PATH | select PATH N | wait N | pause [N] | resume | show | buttons | quit";
				case "touch": Touches.Tap(P(a[1], a[2])); Run(0.2f); return null;
				case "drag": Touches.Drag(P(a[1], a[2]), P(a[3], a[4]), a.Length > 5 ? int.Parse(a[5]) : 10); Run(0.2f); return null;
				case "pinch": Touches.Pinch(P(a[1], a[2]), F(a[3]), F(a[4])); Run(0.2f); return null;
				case "click":
				{
					var b = Find<Button>(rest(1), out string why);
					if (b == null) return why;
					if (!b.IsInteractable()) return "button " + Screen.PathOf(b.transform) + " is not interactable";
					Touches.OnUi(() => b.Press()); Run(0.3f); return "clicked " + Screen.PathOf(b.transform);
				}
				case "type":
				{
					InputField f = null; string why = "usage: type PATH TEXT"; int i;
					// Both the path and the text may contain spaces, so the longest prefix is
					// tried as the path first, and it shrinks one token at a time. For "type Login
					// Panel/Email a b" (5 tokens), i = 4 and i = 3 miss and i = 2 finds the field.
					// The loop's i-- still runs after the hit and leaves i at 1, so Skip(i + 2)
					// gives "a b". With no tokens after "type", why keeps the usage text.
					for (i = a.Length - 1; i >= 1 && f == null; i--) f = Find<InputField>(string.Join(" ", a.Skip(1).Take(i)), out why);
					if (f == null) return why;
					f.text = string.Join(" ", a.Skip(i + 2));
					// Setting text does not raise onEndEdit, so it is invoked by hand for the
					// listeners that react to a finished edit.
					f.onEndEdit.Invoke(f.text); Run(0.3f);
					return "typed into " + Screen.PathOf(f.transform);
				}
				case "toggle":
				{
					var t = Find<Toggle>(rest(1), out string why);
					if (t == null) return why;
					t.isOn = !t.isOn; Run(0.3f); return Screen.PathOf(t.transform) + " is " + (t.isOn ? "on" : "off");
				}
				case "select":
				{
					// The last token is the option index; everything between the command and that
					// token is the path.
					var d = Find<Dropdown>(string.Join(" ", a.Skip(1).Take(a.Length - 2)), out string why);
					if (d == null) return why;
					d.value = int.Parse(a[^1]); Run(0.3f);
					return Screen.PathOf(d.transform) + " = " + d.value + (d.value < d.options.Count ? " (" + d.options[d.value].text + ")" : "");
				}
				case "wait": Run(a.Length > 1 ? F(a[1]) : 1f); return null;
				case "pause":
				{
					// The controller is captured before the pause; a different one afterwards
					// means Engine.SceneLoader rebuilt the scene meanwhile.
					var gc = UnityEngine.Object.FindObjectOfType<GameController>();
					Pause(a.Length > 1 ? F(a[1]) : 0f);
					return a.Length == 1 ? "paused" : "paused " + a[1] + " s and resumed" + (gc != UnityEngine.Object.FindObjectOfType<GameController>() ? "; the scene was reloaded" : "");
				}
				case "resume": Engine.Pause(false); Run(0.3f); return "resumed";
				case "show": return Screen.Show();
				case "buttons": return string.Join("\n", Screen.Buttons());
				default: return "unknown command (type help)";
			}
		}

		// Touches at screen points (pixels of the main camera, origin bottom left), one frame per phase.
		static class Touches
		{
			static void Frame(params Touch[] t) { Input.SetTouches(t); Engine.Frame(); }
			public static void Tap(Vector2 p) { Frame(new Touch(0, p, TouchPhase.Began)); Frame(new Touch(0, p, TouchPhase.Ended)); }
			// A finger on a button: the game sees a touch over the UI, and the button fires when the finger lifts.
			public static void OnUi(Action press)
			{
				UnityEngine.EventSystems.EventSystem.pointersOverGameObject.Add(0);
				// Pointer 0 is marked as over the UI for both frames. press runs after the Ended
				// touch is set but before its frame, so the button fires in the frame where the
				// finger lifts. The finally clears the mark even if press throws.
				try { Frame(new Touch(0, Vector2.zero, TouchPhase.Began)); Input.SetTouches(new Touch(0, Vector2.zero, TouchPhase.Ended)); press(); Engine.Frame(); }
				finally { UnityEngine.EventSystems.EventSystem.pointersOverGameObject.Remove(0); }
			}
			public static void Drag(Vector2 a, Vector2 b, int steps)
			{
				Frame(new Touch(0, a, TouchPhase.Began));
				// Each Moved frame carries the per-step delta; for 10 steps from (0,0) to (100,0)
				// each move is 10 px and the last one lands on b. With 0 steps, only Began and
				// Ended are sent.
				for (int i = 1; i <= steps; i++) Frame(new Touch(0, Vector2.Lerp(a, b, (float)i / steps), TouchPhase.Moved, (b - a) / steps));
				Frame(new Touch(0, b, TouchPhase.Ended));
			}
			public static void Pinch(Vector2 c, float from, float to)
			{
				// Two fingers, ids 0 and 1, sit on a horizontal line, d pixels apart and centred
				// on c.
				Touch[] At(float d, TouchPhase ph) => new[] { new Touch(0, c - new Vector2(d / 2, 0), ph), new Touch(1, c + new Vector2(d / 2, 0), ph) };
				Frame(At(from, TouchPhase.Began));
				for (int i = 1; i <= 10; i++) Frame(At(Mathf.Lerp(from, to, i / 10f), TouchPhase.Moved));
				Frame(At(to, TouchPhase.Ended));
			}
		}

		// OnApplicationPause to every behaviour. "pause N": the game compares DateTime.UtcNow with the time it noted on
		// pausing, so the DateTime fields set during the pause call are moved N seconds back, as if N seconds had passed.
		static void Pause(float seconds)
		{
			// Takes a snapshot of every DateTime field of the pausable behaviours, keyed by
			// behaviour and field, before OnApplicationPause runs.
			var before = DateFields().ToDictionary(x => x, x => x.f.GetValue(x.m));
			Engine.Pause(true);
			// With no duration, the game stays paused until "resume".
			if (seconds <= 0) return;
			// Only fields that the pause call changed, or that belong to behaviours absent from
			// the snapshot, are shifted. Values that were already there stay as they are.
			foreach (var x in DateFields())
				if (!before.TryGetValue(x, out var old) || !old.Equals(x.f.GetValue(x.m)))
					x.f.SetValue(x.m, ((DateTime)x.f.GetValue(x.m)).AddSeconds(-seconds));
			Engine.Pause(false);
			// Unpauses and then runs 15 frames so that the resume handlers take effect.
			Run(0.5f);
		}

		/// <summary>
		/// Pairs each behaviour that has an OnApplicationPause method, found by reflection, with
		/// each of its DateTime instance fields.
		/// </summary>
		static IEnumerable<(MonoBehaviour m, FieldInfo f)> DateFields() =>
			from m in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
			from f in m.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			where f.FieldType == typeof(DateTime) && m.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null
			select (m, f);

		// A component found by its object path: the whole path or its end ("Build Button", "HUD/Build Button"), or its label; "#N" at the end takes the Nth match.
		public static T Find<T>(string path, out string why) where T : Component
		{
			path = path.Trim().Trim('"');
			int nth = 0, at = path.LastIndexOf(" #");
			if (at > 0 && int.TryParse(path[(at + 2)..], out nth)) path = path[..at].TrimEnd(); // a failed parse leaves nth 0
			var all = Screen.All().Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();
			// Tried in order, each step only while nothing has matched: the exact path; then the
			// path's end at a '/' boundary, so "Button" does not match "HUD/Build Button"; then a
			// visible label, first with exact case and then ignoring case.
			var hits = all.Where(c => Screen.PathOf(c.transform) == path).ToList();
			if (hits.Count == 0) hits = all.Where(c => ("/" + Screen.PathOf(c.transform)).EndsWith("/" + path)).ToList();
			foreach (var cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
				if (hits.Count == 0) hits = all.Where(c => Screen.Visible(c.transform) && c.GetComponentInChildren<Text>() is Text t && Screen.Plain(t.text).Equals(path, cmp)).ToList();
			var live = hits.Where(c => c.gameObject.activeInHierarchy).ToList();
			why = hits.Count == 0 ? "no " + typeof(T).Name + " at " + path : live.Count == 0 ? typeof(T).Name + " " + Screen.PathOf(hits[0].transform) + " is inactive" : null;
			// Non-Selectable components only need to be visible here.
			var listed = live.Where(c => Screen.Visible(c.transform) && !(c is Selectable s && !s.IsInteractable())).ToList(); // as `buttons` lists them
			// #N counts from 1 among the visible, interactable matches. Past their count it
			// returns null, and the message is kept if one was already set.
			if (nth > 0) { if (why == null && nth > listed.Count) why = "only " + listed.Count + " visible, interactable " + typeof(T).Name + " at " + path; return listed.ElementAtOrDefault(nth - 1); }
			// Without #N, two or more active matches are refused. The count includes hidden or
			// non-interactable matches, which #N cannot reach.
			if (live.Count > 1) { why = "ambiguous: " + string.Join(", ", live.Select(c => Screen.PathOf(c.transform))) + "; add #N for the Nth (#1 to #" + listed.Count + ", in the order `buttons` lists them)"; return null; }
			return live.FirstOrDefault();
		}
	}
}
