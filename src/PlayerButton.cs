using UnityEngine;

public class PlayerButton : MonoBehaviour {
}
