using UnityEngine;

public class SpectatorCamera : MonoBehaviour {
}
