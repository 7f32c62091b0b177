// Stand-in for Unity's rendering, animation and audio (UnityEngine): they only hold what is set.
namespace UnityEngine {
	public class Camera : Behaviour { }
	public class Light : Behaviour { }
	public class Renderer : Component { }
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class Mesh : Object { }
	public class Shader : Object { }
	public class Texture2D : Object { }
	public class Sprite : Object { }
	public class Animator : Behaviour { }
	public class Avatar : Object { }
	public class AnimationClip : Object { }
	public class AudioSource : Behaviour { }
	public class AudioClip : Object { }
	public class ParticleSystem : Component { }
	public class Canvas : Behaviour { }
}
