// Stand-in for Unity's maths types (UnityEngine): vectors, quaternions, colours, Mathf, Random, LayerMask.
namespace UnityEngine {
	public struct Vector3 { }
	public struct Vector2 { }
	public struct Quaternion { }
	public struct Color { }
	public struct Color32 { }
	public struct LayerMask { }
}
