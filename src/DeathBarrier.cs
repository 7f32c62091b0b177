/*
 * Moves any object on the Player layer that enters this trigger to height yPos, keeping its x and
 * z.
 */
using UnityEngine;

public class DeathBarrier : MonoBehaviour {
    public float yPos;

    void OnTriggerEnter(Collider col) {
        if (col.gameObject.layer == LayerMask.NameToLayer("Player")) {
            col.transform.position = new Vector3(col.transform.position.x, yPos, col.transform.position.z);
        }
    }
}
