using UnityEngine;

public class RagdollControl : MonoBehaviour {
}
