// Stand-in for Unity's rendering, animation and audio (UnityEngine): they only hold what is set.
using System.Collections.Generic;
namespace UnityEngine {
	public class Camera : Behaviour { public float fieldOfView = 60f; }
	public class Light : Behaviour { }
	public class AudioListener : Behaviour { }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour {
		public RenderMode renderMode;
		/// <summary>
		/// Does nothing in this stub; Unity rebuilds canvas layouts and graphics at this call.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}
	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		Material[] shared = new Material[0], inst;
		public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); inst = null; } }
		// The first use gives this renderer its own copies of the shared materials, as Unity does.
		public Material[] materials {
			get {
				if (inst == null) { inst = new Material[shared.Length]; for (int i = 0; i < inst.Length; i++) inst[i] = shared[i] == null ? null : new Material(shared[i]); }
				return (Material[])inst.Clone();
			}
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
	public class TextMesh : Component { public string text; }
	public class Mesh : Object { }
	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader in this stub, while Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}
	public class Material : Object {
		public Shader shader;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
	}
	public class Texture : Object { }
	public class Texture2D : Texture {
		public readonly int width, height;
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels() => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors) => System.Array.Copy(colors, pixels, pixels.Length);
		/// <summary>
		/// Empty here, because SetPixels writes straight into the array that GetPixels reads; Unity
		/// needs this call to upload the pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}
	public class Sprite : Object { }
	public class Avatar : Object { }
	public class AnimationClip : Object { public float length { get; set; } }
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
	public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }
	public class Animator : Behaviour {
		public Avatar avatar;
		/// <summary>
		/// Always true in this stub, even with no avatar set; Unity reports false until the
		/// animator has been set up.
		/// </summary>
		public bool isInitialized => true;
		public int layerCount { get; set; } = 4;
		// Parameters, layer weights and IK goals by name.
		Dictionary<string, object> V = new Dictionary<string, object>();
		T Get<T>(string key, T otherwise = default(T)) => V.TryGetValue(key, out object v) && v is T t ? t : otherwise;
		public void SetFloat(string name, float value) => V[name] = value;
		public float GetFloat(string name) => Get<float>(name);
		public void SetBool(string name, bool value) => V[name] = value;
		public bool GetBool(string name) => Get<bool>(name);
		public void SetTrigger(string name) => V[name] = true;
		public void ResetTrigger(string name) => V[name] = false;
		public void SetLayerWeight(int layer, float weight) => V["layer " + layer] = weight;
		public float GetLayerWeight(int layer) => Get("layer " + layer, layer == 0 ? 1f : 0f);
		public void SetIKPosition(AvatarIKGoal goal, Vector3 p) => V["IKPosition " + goal] = p;
		public void SetIKPositionWeight(AvatarIKGoal goal, float w) => V["IKPositionWeight " + goal] = w;
		public void SetIKRotation(AvatarIKGoal goal, Quaternion r) => V["IKRotation " + goal] = r;
		public void SetIKRotationWeight(AvatarIKGoal goal, float w) => V["IKRotationWeight " + goal] = w;
		public void SetIKHintPosition(AvatarIKHint hint, Vector3 p) => V["IKHintPosition " + hint] = p;
		public void SetIKHintPositionWeight(AvatarIKHint hint, float w) => V["IKHintPositionWeight " + hint] = w;
		public void SetLookAtPosition(Vector3 p) => V["LookAtPosition"] = p;
		public void SetLookAtWeight(float w) => V["LookAtWeight"] = w;
	}
	public class AudioClip : Object { public float length { get; set; } }
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool on; float start;
		/// <summary>For the host: names of the clips played (Play and PlayOneShot), in order.</summary>
		public List<string> played = new List<string>();
		public bool isPlaying => on && clip != null && (loop || Time.time - start < clip.length);
		public void Play() {
			if (!isActiveAndEnabled || clip == null) return;
			on = true; start = Time.time; played.Add(clip.name);
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { if (clip != null && isActiveAndEnabled) played.Add(clip.name); }
	}
	public class ParticleSystem : Component {
		bool on;
		public bool isPlaying => on;
		public bool isStopped => !on;
		public void Play() { on = true; }
		public void Stop() { on = false; }
	}
}
