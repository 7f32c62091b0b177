// Stand-in for the Unity engine's core (UnityEngine): objects, components, the frame loop, scenes,
// Resources, PlayerPrefs, Input, Time and Application. Not Unity: just enough for the game's scripts to run.
namespace UnityEngine {
	/// <summary>The host's side of the engine: the example program and the tests drive the game through it.</summary>
	public static class Host {
		/// <summary>Runs one frame: Start, FixedUpdate, Physics.Simulate, Update, due Invokes, LateUpdate, pending destroys.</summary>
		public static void Frame() { }
		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		/// <summary>Raised at the start of every frame (Photon delivers its queued replies here).</summary>
		public static event System.Action BeforeFrame;
		/// <summary>Set by the host: SceneManager.LoadScene calls it with the scene's name after destroying the old roots, before sceneLoaded.</summary>
		public static System.Action<string> BuildScene;
		/// <summary>Sends a message by name to every enabled behaviour of every active object (as PUN's callbacks go out).</summary>
		public static void Broadcast(string message, params object[] args) { }
		/// <summary>What Debug.Log/LogWarning/LogError and logged exceptions wrote, in order; the host prints and clears it.</summary>
		public static readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();
		/// <summary>For tests: destroys every object at once and clears Resources, Input, Time, the scene, the log and Photon's state.</summary>
		public static void Reset() { }
	}
	public class Object { }
	public class Component : Object { }
	public class Behaviour : Component { }
	public class MonoBehaviour : Behaviour { }
	public class GameObject : Object { }
	public class Transform : Component { }
	public class RectTransform : Transform { }
	public enum KeyCode { None }
	public static class Input {
		/// <summary>Host: holds or releases a key from the next frame on (GetKeyDown/GetKeyUp are true on the frame it changes).</summary>
		public static void SetKey(KeyCode key, bool held) { }
		/// <summary>Host: sets an axis ("Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel") until changed.</summary>
		public static void SetAxis(string axisName, float value) { }
	}
	public static class Resources {
		/// <summary>Host: registers an asset (a prefab's GameObject, a Sprite, ...) under a Resources path such as "Guns/AK47".</summary>
		public static void Register(string path, Object asset) { }
	}
	public class SerializeField : System.Attribute { }
	public class HeaderAttribute : System.Attribute { public HeaderAttribute(string header) { } }
	public class HideInInspector : System.Attribute { }
	public class RequireComponent : System.Attribute { public RequireComponent(System.Type type) { } }
}
namespace UnityEngine.SceneManagement { public static class SceneManager { } }
