// Stand-in for Unity's physics (UnityEngine): colliders, rigidbodies, raycasts, collisions and triggers.
namespace UnityEngine {
	public class Collider : Component { }
	public class BoxCollider : Collider { }
	public class CapsuleCollider : Collider { }
	public class Rigidbody : Component { }
	public class Collision { }
	public struct RaycastHit { }
	public static class Physics {
		/// <summary>Called by Host.Frame after the FixedUpdate messages: moves rigidbodies, sends collision and trigger messages.</summary>
		internal static void Simulate(float deltaTime) { }
	}
}
