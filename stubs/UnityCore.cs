// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop, scenes,
// Resources, PlayerPrefs, Input, Time and Application. Not Unity: just enough for the game's scripts to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine {
	/// <summary>The host's side of the engine: the example program and the tests drive the game through it.</summary>
	public static class Host {
		/// <summary>Runs one frame: Start, FixedUpdate, Physics.Simulate, Update, due Invokes, LateUpdate, pending destroys.</summary>
		public static void Frame() {
			Input.Next();
			BeforeFrame?.Invoke();
			foreach (Component c in Live()) if (c.live && !c.started) { c.started = true; Send(c, "Start"); }
			// Unity may run FixedUpdate zero or several times in one frame to keep pace with
			// fixedDeltaTime. Here FixedUpdate and Physics.Simulate run exactly once per Frame
			// call, whatever the timing.
			Phase("FixedUpdate");
			Physics.Simulate(Time.fixedDeltaTime);
			Phase("Update");
			MonoBehaviour.RunInvokes();
			Phase("LateUpdate");
			Object.RunDestroys();
			// Time.time advances only here, by the fixed 0.02 of deltaTime, after every phase has
			// run. Every script therefore reads the same time all through one frame, which starts
			// at 0 after Reset.
			Time.time += Time.deltaTime;
		}
		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		/// <summary>Raised at the start of every frame (Photon delivers its queued replies here).</summary>
		public static event System.Action BeforeFrame;
		/// <summary>Set by the host: SceneManager.LoadScene calls it with the scene's name after destroying the old roots, before sceneLoaded.</summary>
		public static System.Action<string> BuildScene;
		/// <summary>Sends a message by name to every enabled behaviour of every active object (as PUN's callbacks go out).</summary>
		public static void Broadcast(string message, params object[] args) { foreach (Component c in Live()) if (c.live) Send(c, message, args); }
		/// <summary>What Debug.Log/LogWarning/LogError and logged exceptions wrote, in order; the host prints and clears it.</summary>
		public static readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();
		/// <summary>Set by Application.Quit; the host ends its loop.</summary>
		public static bool HasQuit { get; internal set; }
		/// <summary>A prefab asset: belongs to no scene, its components get no messages until it is instantiated.</summary>
		public static GameObject NewPrefab(string name) { GameObject g = new GameObject(name); g.asset = true; return g; }
		/// <summary>For tests: destroys every object at once and clears Resources, Input, Time, the scene, the log and Photon's state.</summary>
		public static void Reset() {
			foreach (GameObject g in GameObject.all.ToArray()) if (g.transform._parent is null) Object.Kill(g);
			GameObject.all.Clear(); Object.pending.Clear(); MonoBehaviour.invokes.Clear(); Resources.assets.Clear();
			Input.Reset(); Time.time = 0; SceneManager.active = ""; HasQuit = false; PlayerPrefs.prefs = null;
			Screen.SetResolution(1920, 1080, true); Cursor.visible = true; Cursor.lockState = CursorLockMode.None;
			QualitySettings.antiAliasing = 0; QualitySettings.vSyncCount = 1; QualitySettings.SetQualityLevel(3);
			PhotonNetwork.ResetStandIn();
			Log.Clear();
		}
		static void Phase(string m) { foreach (Component c in Live()) if (c.live && c.started) Send(c, m); }
		static List<Component> Live() => GameObject.all.SelectMany(g => g.comps).Where(c => c.live).ToList();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		// A message: the method of that name on the runtime type or a base, private too, taking the args (or none).
		static MethodInfo Method(Type type, string name, int argc) {
			if (methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
			if (m == null && argc > 0) m = Method(type, name, 0);
			return methods[(type, name, argc)] = m;
		}
		/// <summary>Calls the message on one component; an exception is logged. False when it has no such method.</summary>
		internal static bool Send(Component c, string message, params object[] args) {
			MethodInfo m = Method(c.GetType(), message, args.Length);
			if (m == null) return false;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
			catch (Exception e) {
				Exception x = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Log.Add("Exception: " + x.GetType().Name + ": " + x.Message + " " + (x.StackTrace ?? "").Split('\n')[0].Trim());
			}
			return true;
		}
	}
	public class Object {
		static int ids;
		readonly int id = ++ids;
		internal bool dead;
		string _name;
		public virtual string name { get => _name; set => _name = value; }
		public override int GetHashCode() => id;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && dead;
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.dead, bn = b is null || b.dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
		public static void Destroy(Object obj, float t = 0f) { if (!(obj is null)) pending.Add((obj, Time.time + t)); }
		public static void DontDestroyOnLoad(Object o) { GameObject g = o is Component c ? c.gameObject : o as GameObject; if (g) g.transform.root.gameObject.keep = true; }
		public static T[] FindObjectsOfType<T>() where T : Object => GameObject.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().ToArray();
		internal static readonly List<(Object o, float t)> pending = new List<(Object o, float t)>();
		internal static void RunDestroys() {
			List<(Object o, float t)> due = pending.FindAll(p => p.t <= Time.time + 1e-4f);
			pending.RemoveAll(p => p.t <= Time.time + 1e-4f);
			foreach ((Object o, float t) p in due) Kill(p.o);
		}
		/// <summary>Destroys now: OnDisable and OnDestroy, a GameObject with its components and children.</summary>
		internal static void Kill(Object o) {
			if (o.dead) return;
			if (o is GameObject g) {
				foreach (Component c in g.comps.ToArray()) Kill(c);
				foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
				g.dead = true;
				GameObject.all.Remove(g);
				g.transform._parent?.children.Remove(g.transform);
			} else if (o is Component c) {
				if (c.live) { c.live = false; Host.Send(c, "OnDisable"); }
				if (c.awake) Host.Send(c, "OnDestroy");
				c.dead = true;
				if (!(c is Transform)) c.go.comps.Remove(c);
			} else o.dead = true;
		}
		// Instantiate: copies the hierarchy and every field of its components, references into it pointing at the copies.
		static T Clone<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object {
			GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, map);
			if (parent != null) root.transform.Link(parent);
			else { root.transform.localPosition = place ? position : src.transform.position; root.transform.localRotation = place ? rotation : src.transform.rotation; }
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map) if (p.Key is Component c) {
				CopyFields(c, p.Value, map);
				if (c is Behaviour b) ((Behaviour)p.Value).on = b.on;
			}
			foreach (Object c in map.Values) if (c is Component k) Serializer(k);
			root.Refresh();
			return (T)map[original];
		}
		static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map) {
			GameObject n = new GameObject(g.name, g.transform.GetType()) { tag = g.tag, layer = g.layer };
			n.activeSelf = g.activeSelf;
			n.transform.localPosition = g.transform.localPosition; n.transform.localRotation = g.transform.localRotation; n.transform.localScale = g.transform.localScale;
			map[g] = n; map[g.transform] = n.transform;
			foreach (Component c in g.comps) if (!(c is Transform)) map[c] = n.Attach(c.GetType());
			foreach (Transform t in g.transform.children) CopyTree(t.gameObject, map).transform.Link(n.transform);
			return n;
		}
		static bool Engine(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); !Engine(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), f.GetValue(to), map));
		}
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		// own: what the copy's constructor put there. Collections are copied, data classes too; a plain object
		// of the copy's own is kept, as it is not serialized; anything else is shared.
		static object Remap(object v, object own, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
			if (v is Array a && a.Rank == 1) {
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), null, map), i);
				return n;
			}
			Type t = v?.GetType();
			if (t == null || t == typeof(string) || !t.IsClass) return v;
			if (v is Delegate) return own;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Remap(e, null, map));
				return n;
			}
			if (t.Namespace == "System.Collections.Generic") return Activator.CreateInstance(t, v);
			if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) {
				object n = memberwise.Invoke(v, null);
				CopyFields(v, n, map);
				return n;
			}
			return own ?? v;
		}
		/// <summary>As Unity's serializer: a null public or [SerializeField] string, array or List field becomes empty.</summary>
		internal static void Serializer(Component c) {
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					Type ft = f.FieldType;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				}
		}
	}
	public class Component : Object {
		internal GameObject go;
		internal bool awake, started, live;
		internal virtual bool On => true;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
	}
	public class Behaviour : Component {
		internal bool on = true;
		internal override bool On => on;
		public bool enabled { get => on; set { if (on == value) return; on = value; GameObject.Refresh(this); } }
		public bool isActiveAndEnabled => on && go.activeInHierarchy;
	}
	public class MonoBehaviour : Behaviour {
		internal static readonly List<(MonoBehaviour b, string m, float t)> invokes = new List<(MonoBehaviour b, string m, float t)>();
		public void Invoke(string methodName, float time) => invokes.Add((this, methodName, Time.time + time));
		public void CancelInvoke() => invokes.RemoveAll(i => ReferenceEquals(i.b, this));
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => ReferenceEquals(i.b, this) && i.m == methodName);
		internal static void RunInvokes() {
			foreach ((MonoBehaviour b, string m, float t) i in invokes.ToArray())
				if (i.t <= Time.time + 1e-4f && invokes.Remove(i) && !i.b.dead && !Host.Send(i.b, i.m))
					Debug.LogError("Trying to Invoke method: " + i.b.GetType().Name + "." + i.m + " couldn't be called.");
		}
	}
	public sealed class GameObject : Object {
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> comps = new List<Component>();
		internal bool asset, keep;
		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; } = true;
		public string tag = "Untagged";
		public int layer;
		public GameObject(string name, params Type[] components) {
			this.name = name;
			all.Add(this);
			transform = (Transform)Attach(components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}
		internal Component Attach(Type t) { Component c = (Component)Activator.CreateInstance(t, true); c.go = this; comps.Add(c); return c; }
		internal bool isAsset => transform.root.gameObject.asset;
		internal static IEnumerable<GameObject> Scene() => all.Where(g => !g.isAsset);
		public bool activeInHierarchy => activeSelf && (transform._parent is null || transform._parent.go.activeInHierarchy);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t) {
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true)) if (GetComponent(r.type) == null) AddComponent(r.type);
			if (typeof(Transform).IsAssignableFrom(t)) {
				if (!t.IsInstanceOfType(transform)) { // a RectTransform replaces the plain Transform
					Transform n = (Transform)Activator.CreateInstance(t, true);
					n.go = this; n.Take(transform); comps[comps.IndexOf(transform)] = n; transform.dead = true; transform = n;
				}
				return transform;
			}
			Component c = Attach(t);
			Serializer(c);
			Refresh(c);
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => comps.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => includeInactive || activeInHierarchy ? GetComponentsInChildren<T>(includeInactive).FirstOrDefault() : default;
		// The object itself is always searched; its children only when active, unless includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> l = comps.OfType<T>().ToList();
			foreach (Transform t in transform.children) t.go.Collect(l, includeInactive);
			return l.ToArray();
		}
		void Collect<T>(List<T> l, bool inactive) {
			if (!inactive && !activeInHierarchy) return;
			l.AddRange(comps.OfType<T>());
			foreach (Transform t in transform.children) t.go.Collect(l, inactive);
		}
		public void SetActive(bool value) { if (activeSelf == value) return; activeSelf = value; Refresh(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool got = false;
			if (activeInHierarchy) foreach (Component c in comps.ToArray()) got |= Host.Send(c, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public static GameObject Find(string name) {
			string[] p = name.TrimStart('/').Split('/', 2);
			foreach (GameObject g in Scene().ToArray()) if (g.name == p[0] && g.activeInHierarchy) {
				Transform t = p.Length == 1 ? g.transform : g.transform.Find(p[1]);
				if (!(t is null) && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) => Scene().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		// Awake when first active, OnEnable/OnDisable when a component's active-and-enabled state changes.
		internal void Refresh() {
			foreach (Component c in comps.ToArray()) Refresh(c);
			foreach (Transform t in transform.children.ToArray()) t.go.Refresh();
		}
		internal static void Refresh(Component c) {
			GameObject g = c.go;
			if (g is null || c.dead || g.dead) return;
			if (!c.awake && g.activeInHierarchy && !g.isAsset) { c.awake = true; Host.Send(c, "Awake"); }
			bool want = c.awake && !c.dead && c.On && g.activeInHierarchy && !g.isAsset;
			if (want != c.live) { c.live = want; Host.Send(c, want ? "OnEnable" : "OnDisable"); }
		}
	}
	public class Transform : Component {
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position { get => _parent is null ? lp : _parent.TransformPoint(lp); set => lp = _parent is null ? value : _parent.InverseTransformPoint(value); }
		public Quaternion rotation { get => _parent is null ? lr : _parent.rotation * lr; set => lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => _parent is null ? ls : Vector3.Scale(_parent.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Transform parent { get => _parent; set => SetParent(value); }
		public Transform root => _parent is null ? this : _parent.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
			return t;
		}
		public Transform FindChild(string n) => Find(n);
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 wp = position, s = lossyScale;
			Quaternion wr = rotation;
			_parent?.children.Remove(this);
			_parent = null;
			if (p != null) Link(p);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				ls = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
			go.Refresh();
		}
		internal void Link(Transform p) { _parent = p; p.children.Add(this); }
		internal void Take(Transform o) {
			lp = o.lp; lr = o.lr; ls = o.ls; _parent = o._parent;
			if (!(_parent is null)) _parent.children[_parent.children.IndexOf(o)] = this;
			children.AddRange(o.children);
			foreach (Transform c in children) c._parent = this;
		}
		public Vector3 TransformPoint(Vector3 p) { p = lp + lr * Vector3.Scale(ls, p); return _parent is null ? p : _parent.TransformPoint(p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (!(_parent is null)) p = _parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(p.x / ls.x, p.y / ls.y, p.z / ls.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Translate(Vector3 t) => position += TransformDirection(t);
		public void LookAt(Vector3 worldPosition) { if (worldPosition != position) rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up); }
	}
	public class RectTransform : Transform { public Vector2 sizeDelta; }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim, DoubleQuote, Hash, Dollar,
		Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon, Semicolon, Less, Equals, Greater, Question, At,
		LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket, Pipe, RightCurlyBracket, Tilde, Delete,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
		JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
		JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
	}
	public static class Input {
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>(), axesNow = new Dictionary<string, float>(), axesLast = new Dictionary<string, float>();
		/// <summary>Host: holds or releases a key from the next frame on (GetKeyDown/GetKeyUp are true on the frame it changes).</summary>
		public static void SetKey(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }
		/// <summary>Host: sets an axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel") until changed.</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		internal static void Next() { last = now; now = new HashSet<KeyCode>(held); axesLast = axesNow; axesNow = new Dictionary<string, float>(axes); }
		internal static void Reset() { held.Clear(); now.Clear(); last.Clear(); axes.Clear(); axesNow.Clear(); axesLast.Clear(); }
		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !last.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && last.Contains(key);
		public static float GetAxis(string axisName) => axesNow.TryGetValue(axisName, out float v) ? v : 0f;
		/// <summary>
		/// Unity smooths GetAxis values from keys and leaves GetAxisRaw unsmoothed. In this stub
		/// both return the host's value exactly as set, with no smoothing or ramping.
		/// </summary>
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		// A button is an axis the host sets to non-zero while it is pressed.
		public static bool GetButtonDown(string buttonName) => GetAxis(buttonName) != 0f && !(axesLast.TryGetValue(buttonName, out float v) && v != 0f);
	}
	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Unity's deltaTime is the measured length of the last frame. Here it is always 0.02, the
		/// same as fixedDeltaTime, so 50 frames make one second of game time whatever the real
		/// speed.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float fixedDeltaTime => 0.02f;
	}
	public static class Application {
		public static void Quit() { if (Host.HasQuit) return; Host.HasQuit = true; Host.Broadcast("OnApplicationQuit"); }
		/// <summary>
		/// Unity opens the URL in the system browser. This stub opens nothing and only adds an
		/// "OpenURL: " line to Host.Log, so tests can check it.
		/// </summary>
		public static void OpenURL(string url) => Host.Log.Add("OpenURL: " + url);
	}
	public static class Debug {
		public static void Log(object message) => Host.Log.Add(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Host.Log.Add("Warning: " + message);
		public static void LogError(object message) => Host.Log.Add("Error: " + message);
		/// <summary>
		/// Unity draws a line in the Scene view. This stub's body is empty and draws or records
		/// nothing.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}
	public static class Gizmos {
		public static Color color;
		/// <summary>
		/// As with Debug.DrawRay, Unity would draw in the editor. This stub draws nothing and
		/// ignores color.
		/// </summary>
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
	public static class PlayerPrefs {
		/// <summary>
		/// Unity keeps PlayerPrefs in platform storage such as the registry or a plist. This stub
		/// keeps them in a tab-separated text file, resolved against the process's current
		/// directory, and reads it lazily on first use.
		/// </summary>
		const string file = "PlayerPrefs.txt";
		internal static Dictionary<string, object> prefs;
		// One "type<TAB>key<TAB>value" line each, key and value escaped.
		static Dictionary<string, object> P {
			get {
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(file)) foreach (string[] p in File.ReadAllLines(file).Select(l => l.Split('\t')).Where(p => p.Length == 3)) {
					string v = Uri.UnescapeDataString(p[2]);
					prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
				return prefs;
			}
		}
		static T Get<T>(string key, T d) => P.TryGetValue(key, out object v) && v is T t ? t : d;
		/// <summary>
		/// Unity writes prefs to disk on Save or on quit. Here every SetInt, SetFloat or SetString
		/// rewrites the whole file at once.
		/// </summary>
		static void Set(string key, object v) { P[key] = v; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) => P.ContainsKey(key);
		public static void Save() => File.WriteAllLines(file, P.Select(e => (e.Value is int ? "i" : e.Value is float ? "f" : "s") + "\t"
			+ Uri.EscapeDataString(e.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(e.Value, CultureInfo.InvariantCulture))));
	}
	public struct Resolution { public int width, height, refreshRate; }
	public static class Screen {
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen = true;
		/// <summary>
		/// Unity lists the modes the monitor supports. This stub always returns these four fixed
		/// modes, each reporting 60 Hz, whatever SetResolution was given.
		/// </summary>
		public static Resolution[] resolutions => new[] { R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) };
		public static Resolution currentResolution => R(width, height);
		static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}
	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor {
		public static CursorLockMode lockState;
		public static bool visible = true;
	}
	public static class QualitySettings {
		static int level = 3;
		public static int antiAliasing, vSyncCount = 1;
		/// <summary>
		/// In Unity, switching the quality level also applies that level's settings, such as
		/// antiAliasing and vSyncCount. Here only the stored index changes, and those fields keep
		/// their values.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
		public static int GetQualityLevel() => level;
	}
	public static class Resources {
		internal static readonly List<(string path, Object asset)> assets = new List<(string path, Object asset)>();
		/// <summary>Host: registers an asset (a prefab's GameObject, a Sprite, ...) under a Resources path such as "Guns/AK47".</summary>
		public static void Register(string path, Object asset) { assets.RemoveAll(a => a.path == path); assets.Add((path, asset)); }
		// The exact path, or a name alone for an asset in a nested Resources folder.
		public static Object Load(string path, Type type) => assets.Where(a => a.path == path).Concat(assets.Where(a => ("/" + a.path).EndsWith("/Resources/" + path)))
			.Select(a => a.asset).FirstOrDefault(type.IsInstanceOfType);
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static T[] LoadAll<T>(string path) where T : Object => assets.Where(a => a.path.StartsWith(path.TrimEnd('/') + "/")).Select(a => a.asset).OfType<T>().ToArray();
	}
	public class SerializeField : System.Attribute { }
	public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
	public class HideInInspector : System.Attribute { }
	public class RequireComponent : System.Attribute { internal Type type; public RequireComponent(System.Type type) { this.type = type; } }
}
namespace UnityEngine.SceneManagement {
	public struct Scene { public string name { get; internal set; } }
	public enum LoadSceneMode { Single, Additive }
	public static class SceneManager {
		internal static string active = "";
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => new Scene { name = active };
		/// <summary>Loads at once: destroys the roots not kept by DontDestroyOnLoad, has the host build the scene, raises sceneLoaded.</summary>
		public static void LoadScene(string sceneName) {
			// Unity's LoadScene finishes on the next frame. This stub does everything within the
			// call: it destroys the old roots, runs BuildScene and raises sceneLoaded before
			// returning.
			foreach (GameObject g in GameObject.all.ToArray()) if (!g.dead && g.transform._parent is null && !g.keep && !g.asset) Object.Kill(g);
			active = sceneName;
			Host.BuildScene?.Invoke(sceneName);
			sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
		}
	}
}
