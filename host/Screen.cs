// The host's view of the screen: active panels and their texts, HUD counters, dialog, tooltip, modal, world objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
	/// <summary>
	/// Builds plain-text snapshots of the running scene: Show gathers HUD, panels, world objects
	/// and camera as newline-separated lines, and Diff compares two such snapshots line by line.
	/// </summary>
	public static class Screen
	{
		/// <summary>
		/// Recurses to the parent first, so a child "OK" of "Dialog" under root "Canvas" gives
		/// "Canvas/Dialog/OK"; the path is unique only if sibling names are.
		/// </summary>
		public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

		// Every object of the scene, inactive ones too (the built roots plus the active roots, e.g. Instantiate copies).
		public static IEnumerable<Transform> All()
		{
			// ToList fixes the root list before the trees are walked; each root is then expanded
			// depth-first by Tree.
			return Engine.Objects.Where(g => g.transform.parent == null).ToList().SelectMany(g => Tree(g.transform));
		}
		/// <summary>
		/// Pre-order walk: the node, then each child's subtree in sibling order; childCount
		/// includes inactive children, so they are yielded too.
		/// </summary>
		static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Tree(t.GetChild(i))));

		// Shown: active, and no CanvasGroup above it faded out (a panel hidden the way the structure menu and the shop hide).
		public static bool Visible(Transform t) => t.gameObject.activeInHierarchy && t.GetComponentsInParent<CanvasGroup>().All(g => !g.enabled || g.alpha > 0);
		/// <summary>
		/// When skip is true for a node, neither it nor any of its descendants is yielded.
		/// </summary>
		static IEnumerable<Transform> Tree(Transform t, Func<Transform, bool> skip) => skip(t) ? new Transform[0] : new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Tree(t.GetChild(i), skip)));
		/// <summary>
		/// Hidden subtrees and those the caller's skip picks are pruned. A Text under a Toggle gets
		/// "[x] " or "[ ] "; a Text with no letters, unless named "Text", is prefixed with its
		/// object's name, so "120" on "Credits" shows as "Credits=120".
		/// </summary>
		static string Texts(Transform t, Func<Transform, bool> skip = null) =>
			string.Join(" | ", Tree(t, x => !Visible(x) || (skip != null && skip(x)))
				.Select(x => x.GetComponent<Text>()).Where(x => x != null && x.enabled && x.text.Trim().Length > 0)
				.Select(x => (x.transform.parent.GetComponent<Toggle>() is Toggle g ? (g.isOn ? "[x] " : "[ ] ") : "") + (x.text.Any(char.IsLetter) || x.name == "Text" ? "" : x.name + "=") + Plain(x.text)));

		// Text without its rich-text tags (<color=...>, <size=...>) and line breaks.
		public static string Plain(string s) => System.Text.RegularExpressions.Regex.Replace(s, "<[^>]*>", "").Replace("\n", " ").Trim();

		/// <summary>
		/// Uses the first Text found on or under the button when it has any characters; otherwise
		/// falls back to the button's object name.
		/// </summary>
		static string Label(Button b) { var t = b.GetComponentInChildren<Text>(); return t != null && t.text.Length > 0 ? Plain(t.text) : b.name; }

		public static IEnumerable<string> Buttons() =>
			All().Select(t => t.GetComponent<Button>()).Where(b => b != null && b.IsActive() && b.IsInteractable() && Visible(b.transform))
				.Select(b => PathOf(b.transform) + "  [" + Label(b).Replace("\n", " ") + "]");

		public static string Show()
		{
			var o = new List<string>();
			// Without a GameController the HUD and all panel lines are left out; world objects and
			// the camera still print.
			var gc = UnityEngine.Object.FindObjectOfType<GameController>();
			var ui = gc != null ? gc.uiController : null;
			if (gc != null)
				o.Add("HUD: energy " + gc.energy.ToString("F0") + (gc.purgo != null ? "/" + gc.purgo.energyStorage.ToString("F0") : "") +
					"  credits " + gc.credits + "  SPARQs " + gc.sparqs + "  map " + (gc.map != null ? gc.map.level : "") +
					(gc.microGrids != null ? "  networks " + gc.microGrids.Count : "") + (gc.simulationMode ? "  SIMULATION" : ""));
			// Only the last entry of each list is shown.
			if (Application.OpenedUrls.Count > 0) o.Add("Opened URL: " + Application.OpenedUrls[Application.OpenedUrls.Count - 1]);
			if (Everyplay.PlayedUrls.Count > 0) o.Add("Played replay: " + Everyplay.PlayedUrls[Everyplay.PlayedUrls.Count - 1]);
			// Panels reported on their own go into special, so the generic loop neither lists them
			// again nor folds their texts into another panel.
			var special = new List<Transform>();
			if (ui != null)
			{
				Add(o, special, "Dialog", ui.dialogPanel);
				Add(o, special, "Tooltip", ui.toolTipPanel != null ? ui.toolTipPanel.transform : null);
				Add(o, special, "Modal", ui.modalPanelGenerator != null ? ui.modalPanelGenerator.modalPanel : null);
				var lp = LoadingPanelManager.instance;
				// Checked with activeInHierarchy rather than Visible, so a faded-out loading panel
				// still reports.
				if (lp != null && lp.gameObject.activeInHierarchy) { o.Add("Loading: " + Texts(lp.transform)); special.Add(lp.transform); }
				// Only direct children of the UI controller count as panels; deeper panels appear
				// inside their parent's text.
				if (ui.transform != null)
					foreach (Transform p in ui.transform)
						if (Visible(p) && !special.Contains(p))
						{
							string s = Texts(p, x => special.Contains(x));
							// Panel text is cut to 500 characters plus "...".
							if (s.Length > 0) o.Add(p.name + ": " + (s.Length > 500 ? s.Substring(0, 500) + "..." : s));
						}
			}
			var cam = Camera.main;
			// "0.##" gives up to two decimals, e.g. 3.456 prints "3.46" and 2 prints "2".
			string At(Transform t) => "at (" + t.position.x.ToString("0.##") + "," + t.position.z.ToString("0.##") + ")" +
				(cam != null ? " screen " + Px(cam.WorldToScreenPoint(t.position)) : "");
			foreach (var g in GameObject.FindGameObjectsWithTag("Structure"))
			{
				var s = g.GetComponent<StructureClass>();
				if (s == null) continue;
				string line = "Structure " + s.structureType + " L" + s.structureLevel + " " + At(g.transform) + " energy " + s.energyInStorage.ToString("F1") + "/" + s.energyStorageCapacity.ToString("F0") + " net " + s.network;
				if (s.healthScript != null) line += " hp " + s.healthScript.currentHealth.ToString("F0") + "/" + s.healthScript.maxHealth.ToString("F0");
				// The remaining time is clamped at zero, so an overdue build reads "0 s left".
				if (!string.IsNullOrEmpty(s.upgradingTo)) line += " building L" + s.upgradingTo + " " + Math.Max(0, (s.buildCompletedTime - DateTime.UtcNow).TotalSeconds).ToString("F0") + " s left";
				if (s.broken) line += " BROKEN";
				o.Add(line);
			}
			foreach (var g in GameObject.FindGameObjectsWithTag("Enemy"))
			{
				var e = g.GetComponent<EnemyClass>();
				if (e != null) o.Add("Enemy " + e.type + " L" + e.level + " " + At(g.transform) + (e.healthScript != null ? " hp " + e.healthScript.currentHealth.ToString("F0") : "") + (e.isDead ? " DEAD" : ""));
			}
			foreach (var g in GameObject.FindGameObjectsWithTag("Sparq")) o.Add("SPARQ " + At(g.transform));
			if (cam != null) o.Add("Camera at (" + cam.transform.position.x.ToString("0.##") + "," + cam.transform.position.z.ToString("0.##") + ") size " + cam.orthographicSize.ToString("0.##") + ", screen " + cam.pixelWidth + "x" + cam.pixelHeight);
			return string.Join("\n", o);
		}

		static string Px(Vector3 p) => "(" + p.x.ToString("F0") + "," + p.y.ToString("F0") + ")";

		/// <summary>
		/// Reports a visible panel and marks it special. Texts on or inside buttons below its first
		/// level are pruned, so button labels appear only in the buttons list, each as "[label]
		/// path".
		/// </summary>
		static void Add(List<string> o, List<Transform> special, string title, Component c)
		{
			if (c == null || !Visible(c.transform)) return;
			special.Add(c.transform);
			// Excludes the panel itself when it carries a Button.
			var bs = c.GetComponentsInChildren<Button>().Where(b => b.transform != c.transform && b.IsActive() && b.IsInteractable() && Visible(b.transform)).Select(b => "[" + Label(b) + "] " + PathOf(b.transform));
			o.Add(title + ": " + Texts(c.transform, x => x != c.transform && x.parent != c.transform && (x.GetComponent<Button>() != null || x.parent.GetComponent<Button>() != null)) + (bs.Any() ? "\n  buttons: " + string.Join("\n           ", bs) : ""));
		}

		// The lines of the new screen that were not on the old one.
		public static string Diff(string before, string after)
		{
			// Sets make membership ignore repeats: a line seen once before counts as old however
			// often it recurs.
			var old = new HashSet<string>(before.Split('\n'));
			var now = new HashSet<string>(after.Split('\n'));
			// New lines come first. An old line reports as "gone: title" only when it starts
			// without a space, contains ':' and no new line shares its text before the first ':';
			// a dialog whose text changes just shows its new line, a closed dialog gives "gone:
			// Dialog", and lines without ':' never report as gone.
			var lines = after.Split('\n').Where(l => !old.Contains(l)).Concat(before.Split('\n').Where(l => !now.Contains(l) && !l.StartsWith(" ") && l.Contains(':') &&
				!after.Split('\n').Any(n => n.Split(':')[0] == l.Split(':')[0] && n.Contains(':'))).Select(l => "gone: " + l.Split(':')[0])).ToList();
			return lines.Count == 0 ? "(no change on screen)" : string.Join("\n", lines);
		}
	}
}
