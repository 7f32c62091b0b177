// The example: the engine's host part. Builds the scenes, reads one command a line from standard input, runs frames
// and prints the screen after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class Program {
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static void Main() {
		Prefabs.RegisterAll();
		MenuScene.RegisterPrefabs();
		Host.BuildScene = Scenes.Build;
		SceneManager.LoadScene("menu");
		Host.Frame();
		Print();
		string line;
		while (!Host.HasQuit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line);
			try { Run(line.Trim()); } catch (Exception ex) { Console.WriteLine("  error: " + ex.Message); }
			Print();
		}
		if (!Host.HasQuit) { Application.Quit(); Print(); }
		Console.WriteLine("(quit)");
	}

	static void Run(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		int n = w.Length > 2 && int.TryParse(w[w.Length - 1], out int k) ? k : 1;
		switch (w[0]) {
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
			Input.SetKey(key, true); Host.Frames(n); Input.SetKey(key, false);
			break;
		case "axis":
			// The name may hold a space ("Mouse X"): the value is the last number, or the one before the frame count.
			bool counted = w.Length > 3 && float.TryParse(w[w.Length - 2], NumberStyles.Float, inv, out _);
			if (!counted) n = 1;
			string axis = string.Join(" ", w.Skip(1).Take(w.Length - (counted ? 3 : 2)));
			Input.SetAxis(axis, float.Parse(w[w.Length - (counted ? 2 : 1)], inv)); Host.Frames(n); Input.SetAxis(axis, 0);
			break;
		case "click": Click(rest, w[1], w.Length > 2 ? rest.Substring(w[1].Length).Trim() : null); Host.Frame(); break;
		case "set": Set(w[1], rest.Substring(w[1].Length).Trim()); break;
		case "show": Show(rest); break;
		case "wait": Host.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
		case "quit": Application.Quit(); break;
		default: Console.WriteLine("  commands: key K [n] | axis NAME V [n] | click HANDLER [ARG] | set OBJECT VALUE | show OBJECT | wait n | quit"); break;
		}
	}

	// Every object under the roots of the active objects, inactive children too.
	static IEnumerable<Transform> All() { return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root).Distinct().SelectMany(r => r.GetComponentsInChildren<Transform>(true)); }

	static string Path(Transform t) { return t == null ? "" : Path(t.parent) + "/" + t.name; }

	// An object by name or by the end of its path ("malePoliceModel/head"), active ones first.
	static GameObject Find(string name) {
		Transform t = All().Where(x => Path(x).EndsWith("/" + name)).OrderBy(x => !x.gameObject.activeInHierarchy).FirstOrDefault();
		if (t == null) throw new Exception("no object " + name);
		return t.gameObject;
	}

	// A shown button named so or labelled so, with a listener, is pressed. Else, as a UI button wired to it would: the public handler
	// on the first active, enabled behaviour that has it. The mouse messages (OnMouseDown/OnMouseUp) are sent as the
	// engine sends them to the object under the mouse.
	static void Click(string label, string handler, string arg) {
		Button button = All().Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<Button>())
			.FirstOrDefault(b => b != null && Wired(b) && (b.name == label || b.GetComponentsInChildren<Text>().Any(t => t.text == label)));
		if (button != null) { button.onClick.Invoke(); return; }
		foreach (MonoBehaviour b in All().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.GetComponents<MonoBehaviour>()).Where(b => b.enabled)) {
			MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == handler && (x.IsPublic || handler.StartsWith("OnMouse")) && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (m == null) continue;
			try { m.Invoke(b, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, inv) }); }
			catch (TargetInvocationException ex) { Exception x = ex.InnerException; Host.Log.Add("Exception: " + x.GetType().Name + ": " + x.Message + " " + x.StackTrace.Split('\n')[0].Trim()); }
			return;
		}
		throw new Exception("no active handler " + handler);
	}

	static bool Wired(Button b) { return ((System.Collections.ICollection)typeof(UnityEventBase).GetField("calls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b.onClick)).Count > 0; }

	// As a user would: a Toggle, Slider, Dropdown (index or option text) or InputField changed, raising onValueChanged.
	static void Set(string name, string value) {
		GameObject g = Find(name);
		Toggle t = g.GetComponent<Toggle>(); Slider s = g.GetComponent<Slider>(); Dropdown d = g.GetComponent<Dropdown>(); InputField f = g.GetComponent<InputField>();
		if (t != null) t.isOn = bool.Parse(value);
		else if (s != null) s.value = float.Parse(value, inv);
		else if (f != null) f.text = value;
		else if (d != null) {
			// The list the dropdown opens while the user picks.
			GameObject list = new GameObject("Dropdown List");
			list.transform.SetParent(d.transform, false);
			int i = d.options.FindIndex(o => o.text == value);
			d.value = i >= 0 ? i : int.Parse(value);
			if (list) UnityEngine.Object.Destroy(list);
		}
		else throw new Exception(name + " is no Toggle, Slider, Dropdown or InputField");
		Host.Frame();
	}

	static void Show(string name) {
		GameObject g = Find(name);
		string s = "  " + Path(g.transform).Substring(1) + " pos " + g.transform.position + " rot " + g.transform.eulerAngles + (g.activeInHierarchy ? " active" : " inactive");
		Toggle t = g.GetComponent<Toggle>(); Slider sl = g.GetComponent<Slider>(); Dropdown d = g.GetComponent<Dropdown>(); InputField f = g.GetComponent<InputField>();
		SkinnedMeshRenderer r = g.GetComponent<SkinnedMeshRenderer>();
		if (t != null) s += " isOn " + t.isOn;
		if (sl != null) s += " value " + sl.value.ToString(inv);
		if (d != null) s += " value " + d.value + " of " + d.options.Count;
		if (f != null) s += " text '" + f.text + "'";
		if (r != null) s += (r.enabled ? " shown" : " hidden") + (r.sharedMesh ? " mesh " + r.sharedMesh.name : "") + (r.materials.Length > 0 ? " textures " + string.Join(",", r.materials.Select(m => m.mainTexture ? m.mainTexture.name : "-")) : "");
		Console.WriteLine(s);
	}

	// The screen: scene, active menu screen, every visible Text; then what the game logged.
	static void Print() {
		Transform[] all = All().ToArray();
		string screens = string.Join(",", all.Select(x => x.GetComponent<MainMenu>()).Where(m => m != null).SelectMany(m => m.screens).Where(x => x && x.activeSelf).Select(x => x.name));
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name + (screens.Length > 0 ? ", screen " + screens : ""));
		foreach (Text t in all.Where(x => x.gameObject.activeInHierarchy).Select(x => x.GetComponent<Text>()).Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text)))
			Console.WriteLine("  [" + t.name + "] " + t.text.Replace("\n", " | ").Trim(' ', '|'));
		foreach (string l in Host.Log) Console.WriteLine("  log: " + l);
		Host.Log.Clear();
	}
}
