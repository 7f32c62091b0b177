/*
 * While the mouse is held on this object's collider, horizontal mouse movement spins the object
 * about its y axis, with the cursor locked.
 */
using UnityEngine;

public class RotateModel : MonoBehaviour {
    bool isMouseDown;
    
    void OnMouseDown() {
        isMouseDown = true;
        Cursor.lockState = CursorLockMode.Locked;
    }

    void OnMouseUp() {
        isMouseDown = false;
        Cursor.lockState = CursorLockMode.None;
    }

	void Update() {
        if (isMouseDown) {
            transform.Rotate(0, (Input.GetAxis("Mouse X") * -10), 0);
        }
    }
}
