using UnityEngine;

public class ActionTextCreator : MonoBehaviour {
}
