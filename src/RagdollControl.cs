/*
 * Sets up the body object and acts on it. On start, the local owner's copy stores itself as
 * GameMaster.myRagdoll. HitForce pushes every child rigidbody. SetupCustomModel dresses the model.
 * Offline it runs directly; online it is sent buffered, so players who join later see the same
 * outfit. DisableCamera turns off the body's camera and that camera's listener.
 */
using UnityEngine;

/// <summary>
/// The body a player leaves: dressed like the player, pushed by the killing hit, watched by its camera
/// until the spectator cameras take over.
/// </summary>
public class RagdollControl : MonoBehaviour {
	[SerializeField] GameObject modelObject;

	PhotonView pV;
	Camera cam;

	void Awake() {
		pV = GetComponent<PhotonView>();
		// The first child camera is taken, inactive ones included; with no camera under the object
		// the empty array is indexed and Awake throws.
		cam = GetComponentsInChildren<Camera>(true)[0];
	}

	void Start() {
		if (NetworkManager.AmOwner(pV)) { GameMaster.myRagdoll = gameObject; }
	}

	public void HitForce(float force, Vector3 direction, Vector3 position) {
		// Each rigidbody gets the full force, not a share. The direction is normalized first, so
		// only force sets how hard the body is pushed.
		foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>()) { rb.AddForce(direction.normalized * force); }
	}

	public void DisableCamera() {
		cam.enabled = false;
		cam.GetComponent<AudioListener>().enabled = false;
	}

	[PunRPC]
	void SetupCustomModel(string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex) {
		CustomModel cm = modelObject.GetComponent<CustomModel>();
		cm.body.ChangeToMesh(body);
		// The arm and forearm take the body's mesh index and, further down, the torso texture.
		cm.arm.ChangeToMesh(body);
		cm.forearm.ChangeToMesh(body);
		cm.head.ChangeToMesh(head);
		cm.legs.ChangeToMesh(legs);
		if (cm.hat != null) { cm.hat.enabled = hat; }
		if (cm.armor != null) { cm.armor.enabled = armor; }
		if (cm.vest != null) { cm.vest.enabled = armor; }
		if (cm.glasses != null) { cm.glasses.enabled = glasses; }
		if (cm.helmet != null) { cm.helmet.enabled = helmet; }
		cm.body.ChangePartTexture(torsoTex);
		cm.arm.ChangePartTexture(torsoTex);
		cm.forearm.ChangePartTexture(torsoTex);
		cm.legs.ChangePartTexture(legTex);
		cm.ChangeSkin(skin);
	}

	public void RPC_SetupCustomModel(string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex) {
		// Offline the method runs at once. Online, AllBuffered runs it here and keeps it for
		// clients that join the room later.
		if (NetworkManager.isOffline) { SetupCustomModel(skin, head, body, legs, armor, hat, glasses, helmet, torsoTex, legTex); }
		else { NetworkManager.SendRPC("SetupCustomModel", pV, PhotonTargets.AllBuffered, skin, head, body, legs, armor, hat, glasses, helmet, torsoTex, legTex); }
	}
}
