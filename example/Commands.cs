// The start (not part of the game): the player's input, one command a line, and the screen as text (DESIGN.md, "The start").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Curvy;
using UnityEngine;
using Object = UnityEngine.Object;

public class Commands
{
	/// <summary>
	/// The fixed step handed to Simulation.Step on every frame; Wait also divides by it to turn
	/// seconds into a frame count.
	/// </summary>
	public const float FrameTime = 1f / 30f;
	static readonly CultureInfo s_inv = CultureInfo.InvariantCulture;

	/// <summary>Frames take at least their 1/30 s of real time (web requests run in real time); tests may turn it off.</summary>
	public bool RealTime = true;
	/// <summary>
	/// Restarted at the end of every Frame, so the time it reads covers the last step plus whatever
	/// the caller did between frames, such as reading and running the next command.
	/// </summary>
	readonly Stopwatch m_clock = Stopwatch.StartNew();

	/// <summary>Runs one frame of 1/30 s.</summary>
	public void Frame()
	{
		Simulation.Step(FrameTime);
		if (RealTime)
		{
			// The part of the frame's 1/30 s not yet used, in milliseconds. For example, a step
			// taking 10 ms gives (int)(33.33 - 10) = 23, so the thread sleeps 23 ms. A step slower
			// than a frame gives zero or less, and nothing is slept or made up later.
			int rest = (int)(FrameTime * 1000 - m_clock.ElapsedMilliseconds);
			if (rest > 0) Thread.Sleep(rest);
		}
		m_clock.Restart();
	}

	/// <summary>Runs frames for a_seconds of game time (at least one frame).</summary>
	public void Wait(float a_seconds)
	{
		// Rounds to whole frames with a floor of one: 1 s gives 30 frames, 0.5 s gives 15, and
		// 0.01 s or any negative value rounds down to zero and is then raised to 1.
		for (int i = Math.Max(1, (int)Math.Round(a_seconds / FrameTime)); i > 0; i--) Frame();
	}

	/// <summary>Executes one command line; false on quit (or when the game asked to quit).</summary>
	public bool Run(string a_line, TextWriter a_out)
	{
		// Splits on spaces only, so a tab stays inside a word. A blank line or one starting with
		// "#" does nothing and returns true.
		string[] w = a_line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		// Everything after the first word with its inner spacing kept, so object paths and row
		// labels may contain spaces: "row My Town btn2" gives "My Town btn2".
		string rest = w.Length > 1 ? a_line.Trim().Substring(w[0].Length).Trim() : "";
		switch (w[0].ToLowerInvariant())
		{
			case "click":
			case "press":
			case "release":
				GameObject go = Need(rest, a_out);
				if (!go) break;
				UIEventListener l = UIEventListener.Get(go);
				// A disabled target still gets the event; the note only tells the reader the game
				// may ignore it.
				if (!l.TakesInput) a_out.WriteLine("(" + rest + " is disabled)");
				// "release" falls through to Press(false).
				if (w[0] == "click") l.Click(); else l.Press(w[0] == "press");
				// One frame after the event so the game has reacted before the next command or a
				// "show" runs.
				Frame();
				break;
			case "row":
				// A final word "btn2" picks the row's second button, but only when at least one
				// label word comes before it.
				bool second = w.Length > 2 && w[w.Length - 1] == "btn2";
				// Drops the four letters of "btn2" and then the space before them: "My Town btn2"
				// becomes "My Town".
				string text = second ? rest.Substring(0, rest.Length - 4).Trim() : rest;
				// An exact label match wins, and the case-insensitive search runs only when none
				// exists, so of two rows differing only in case the exact one is chosen.
				ListItem row = Rows().FirstOrDefault(r => RowLabel(r) == text) ?? Rows().FirstOrDefault(r => string.Equals(RowLabel(r), text, StringComparison.OrdinalIgnoreCase));
				UIButton btn = row ? (second ? row.m_btn2 : row.m_btn) : null;
				// The message tells a missing row apart from a row that lacks the requested
				// button.
				if (!btn) { a_out.WriteLine("(no list row \"" + text + "\"" + (row ? " with that button" : "") + ")"); break; }
				UIEventListener.Get(btn.gameObject).Click();
				Frame();
				break;
			case "type":
				GameObject input = Need(w.Length > 1 ? w[1] : "", a_out);
				if (!input) break;
				// The value is all text after the field name, spaces included, so "type Name My
				// Town" sets "My Town".
				string value = rest.Substring(w[1].Length).Trim();
				UIInput field = input.GetComponent<UIInput>();
				UIPopupList popup = input.GetComponent<UIPopupList>();
				// When the object has both an input field and a popup list, the input field takes
				// the value.
				if (field) field.value = value;
				else if (popup) popup.selection = value;
				else a_out.WriteLine("(" + w[1] + " is no input field)");
				Frame();
				break;
			case "slide":
				GameObject sliderObj = Need(w.Length > 1 ? w[1] : "", a_out);
				UISlider slider = sliderObj ? sliderObj.GetComponent<UISlider>() : null;
				if (!slider || w.Length < 3) { a_out.WriteLine("(slide needs a slider and a value)"); break; }
				// As a player drags it: press, move, release.
				UIEventListener sl = UIEventListener.Get(sliderObj);
				sl.Press(true);
				// Num reads the value with the invariant culture, so "0.5" is accepted regardless
				// of the machine's locale.
				slider.value = Num(w[2]);
				Frame();
				sl.Press(false);
				Frame();
				break;
			case "tap":
				// Press and release at one point, one frame each.
				Vector3 p = new Vector3(Num(w[1]), Num(w[2]), 0);
				Simulation.SetMouse(p, true);
				Frame();
				Simulation.SetMouse(p, false);
				Frame();
				break;
			case "drag":
				Vector3 a = new Vector3(Num(w[1]), Num(w[2]), 0), b = new Vector3(Num(w[3]), Num(w[4]), 0);
				Simulation.SetMouse(a, true);
				Frame();
				// Ten held moves at 0.1 to 1.0 of the way, so the pointer already rests on b
				// before the release; a drag takes 13 frames in all.
				for (int i = 1; i <= 10; i++)
				{
					Simulation.SetMouse(Vector3.Lerp(a, b, i / 10f), true);
					Frame();
				}
				Simulation.SetMouse(b, false);
				Frame();
				break;
			case "wait":
				Wait(Num(w[1]));
				break;
			case "online":
			case "offline":
				Simulation.Online = w[0] == "online";
				break;
			case "show":
				Show(a_out);
				break;
			case "quit":
				return false;
			default:
				a_out.WriteLine("(unknown command: " + w[0] + ")");
				break;
		}
		// Any command, not only "quit", ends the loop once the game has asked to quit.
		return !Simulation.QuitRequested;
	}

	/// <summary>
	/// Parses with the invariant culture so a decimal point works on every locale.
	/// </summary>
	static float Num(string a_s) => float.Parse(a_s, s_inv);

	/// <summary>
	/// Unity's FindObjectsOfType returns active objects only, so inactive panels and rows never
	/// appear in searches or in Show.
	/// </summary>
	static IEnumerable<T> All<T>() where T : Object => Object.FindObjectsOfType(typeof(T)).Cast<T>();

	/// <summary>
	/// The active object named a_spec, or "A/B/NAME": one whose ancestors include A then B (nearest first: B, then A).
	/// One with input listeners wins over one without.
	/// </summary>
	public static GameObject FindActive(string a_spec)
	{
		// For "Menu/Panel/Ok" the last part is the name, and the ancestor walk first looks for
		// "Panel", then "Menu". Unrelated ancestors in between are skipped. When i drops below
		// zero, every named ancestor was found in order.
		string[] parts = a_spec.Split('/');
		GameObject found = null;
		foreach (Transform t in All<Transform>())
		{
			if (t.name != parts[parts.Length - 1]) continue;
			int i = parts.Length - 2;
			for (Transform up = t.parent; up && i >= 0; up = up.parent) if (up.name == parts[i]) i--;
			if (i >= 0) continue;
			// The first match carrying a UIEventListener is returned at once; otherwise the first
			// plain match is kept as a fallback.
			if (t.GetComponent<UIEventListener>()) return t.gameObject;
			if (!found) found = t.gameObject;
		}
		return found;
	}

	static GameObject Need(string a_spec, TextWriter a_out)
	{
		GameObject go = FindActive(a_spec);
		if (!go) a_out.WriteLine("(no active object " + a_spec + ")");
		return go;
	}

	/// <summary>Rows shown in a list (active, in a grid).</summary>
	public static IEnumerable<ListItem> Rows() =>
		All<ListItem>().Where(r => r.transform.parent && r.transform.parent.GetComponent<UIGrid>());

	/// <summary>
	/// An empty string when the row has no label, so row searches never match a null.
	/// </summary>
	static string RowLabel(ListItem a_row) => a_row.m_label ? a_row.m_label.text : "";

	static string RowText(ListItem a_row)
	{
		string s = RowLabel(a_row);
		if (a_row is ListItemObject o && o.m_isLocked)
			s += " [locked" + (o.m_labelVC && o.m_labelVC.gameObject.activeInHierarchy ? " " + o.m_labelVC.text + " coins" : "") + "]";
		if (a_row is ListItemBuild b && b.m_labelStars && b.m_labelStars.gameObject.activeInHierarchy) s += " (" + b.m_labelStars.text + " votes)";
		return s;
	}

	/// <summary>
	/// Rounds to two places. Adding 0f turns -0 into +0, so -0.001 prints "0" and not "-0". "0.##"
	/// drops trailing zeros: 1.50 prints "1.5" and 2.004 prints "2".
	/// </summary>
	static string F(float a_v) => ((float)Math.Round(a_v, 2) + 0f).ToString("0.##", s_inv);
	static string V(Vector3 a_v) => "(" + F(a_v.x) + ", " + F(a_v.y) + ", " + F(a_v.z) + ")";

	static string ScreenAt(Camera a_cam, Vector3 a_world)
	{
		if (!a_cam) return "";
		Vector3 s = a_cam.WorldToScreenPoint(a_world);
		// A point with z at or below zero lies behind the camera, where its x and y have no
		// meaning, so only "behind" is printed.
		return s.z <= 0 ? " screen (behind)" : " screen (" + Math.Round(s.x) + ", " + Math.Round(s.y) + ")";
	}

	/// <summary>Prints what a player would see.</summary>
	public static void Show(TextWriter o)
	{
		// The UI part (scene, panels, player, disabled buttons, labels, lists, sliders, choices)
		// is always printed; the world part further down needs a GameController.
		o.WriteLine("scene: " + Application.loadedLevelName + "   time " + F(Time.time) + (Time.timeScale == 0 ? "   PAUSED" : ""));
		o.WriteLine("panels: " + string.Join(", ", All<PanelBase>().Select(p => p.name)));
		GameController gc = GameController.Instance;
		Camera cam = null;
		if (gc)
		{
			GameObject c = gc.GetActiveCamera();
			cam = c ? c.GetComponent<Camera>() : null;
			o.WriteLine("builder: panel " + gc.GetCurrentPanelStatus() + ", tool " + gc.GetCurrentInputStatus() + ", camera " + (c ? c.name : "none")
				+ (cam ? " at " + V(cam.transform.position) : ""));
		}
		ConstantObj co = ConstantObj.Instance;
		if (co)
			o.WriteLine("player: " + (co.GetCurrentPlayer() != null ? co.GetCurrentPlayer().GetName() : "-") + "   town: "
				+ (co.GetCurrentBuild() != null ? co.GetCurrentBuild().GetName() : "-") + "   coins: " + co.GetCurrency());
		// Buttons inside list rows are left out here because the rows are printed under their
		// lists.
		List<string> off = All<UIButton>().Where(b => !b.isEnabled && !b.GetComponentInParent<ListItem>()).Select(b => b.name).ToList();
		if (off.Count > 0) o.WriteLine("disabled: " + string.Join(", ", off));
		Notification n = Notification.Instance;
		if (n && n.IsShowing() && n.m_label) o.WriteLine("notification: " + n.m_label.text);
		foreach (UILabel l in All<UILabel>())
			if (!string.IsNullOrEmpty(l.text) && !l.GetComponentInParent<ListItem>() && !(n && l == n.m_label))
				o.WriteLine("  label " + (l.name == "Label" && l.transform.parent ? l.transform.parent.name : l.name) + ": " + l.text);
		foreach (UIGrid g in All<UIGrid>())
		{
			// Groups rows by the grid that holds them, one "list" line per non-empty grid.
			List<string> rows = Rows().Where(r => r.transform.parent == g.transform).Select(RowText).ToList();
			if (rows.Count > 0) o.WriteLine("list " + g.name + ": " + string.Join(" | ", rows));
		}
		foreach (UISlider s in All<UISlider>()) o.WriteLine("  slider " + s.name + ": " + F(s.value));
		foreach (UIPopupList p in All<UIPopupList>().Where(x => x.items.Count > 0)) o.WriteLine("  choice " + p.name + ": " + p.selection + "   of: " + string.Join(" | ", p.items));
		// Only the builder scene has a GameController, so the menu and loading screens stop here.
		if (!gc) return;
		// Vehicles are left out here and listed further down with speed and their own states.
		foreach (ObjectBase ob in All<ObjectBase>().Where(x => !(x is ObjectVehicle)))
		{
			Transform t = ob.transform;
			Vector3 s = t.localScale;
			// A uniform scale prints as one number, for example "scale 1.2", and any other scale
			// prints as a vector.
			o.WriteLine("object " + ob.name + " pos " + V(t.position) + " rotY " + F(t.eulerAngles.y) + " scale "
				+ (s.x == s.y && s.y == s.z ? F(s.x) : V(s)) + ScreenAt(cam, t.position) + (ob.IsLocked() ? " [blown up]" : "")
				+ (ob.GetRigidbody() && !ob.GetRigidbody().isKinematic ? " [physics]" : "") + (ob.GetMainLight() && ob.GetMainLight().gameObject.activeInHierarchy ? " [light on]" : ""));
		}
		CurvySpline spline = gc.mSpline;
		if (spline)
		{
			o.WriteLine("track: " + spline.ControlPointCount + " points, length " + F(spline.Length) + (spline.Closed ? ", closed" : ", open"));
			foreach (CurvySplineSegment cp in spline.ControlPoints) o.WriteLine("  point " + V(cp.transform.position) + ScreenAt(cam, cp.transform.position));
		}
		foreach (ObjectVehicle v in All<ObjectVehicle>())
			o.WriteLine("vehicle " + v.name + " pos " + V(v.transform.position) + " speed " + F(v.GetSpeed()) + ScreenAt(cam, v.transform.position)
				+ (v.HasCrashed() ? " [crashed]" : "") + (v == gc.GetSelectedVehicle() ? " [selected]" : "")
				+ (v.GetComponentsInChildren<Light>().Any(h => h.name == "HeadLight" && h.enabled) ? " [headlight on]" : ""));
		if (WeatherSystem.Instance)
			o.WriteLine("weather: " + WeatherSystem.Instance.GetWeatherStatus() + ", " + WeatherSystem.Instance.GetTimeOfDayStatus());
	}
}
