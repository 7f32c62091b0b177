using UnityEngine;

public class DestructableObject : MonoBehaviour {
}
