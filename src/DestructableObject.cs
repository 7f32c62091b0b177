using UnityEngine;

/// <summary>
/// The vault. The master client keeps its health; at 0 it is destroyed for everyone and its room
/// property (key = uniqueKey) turns true, so a player joining later destroys it too.
/// </summary>
public class DestructableObject : MonoBehaviour {
	[HideInInspector]
	public bool destroyed;
	[HideInInspector]
	public string uniqueKey = string.Empty;
	[SerializeField]
	float health = 1000f;

	PhotonView pV;

	void Awake() {
		pV = GetComponent<PhotonView>();
	}

	public void GenerateUniqueKey() {
		uniqueKey = "Destructable" + GameMaster.GetNewUniqueKey();
	}

	/// <summary>
	/// The master sets it at every round start, which also rebuilds a destroyed vault.
	/// </summary>
	public void SetHealth(float _health) {
		health = _health;
		if (destroyed) { RPC_Restore(); }
	}

	public void Hit(float damage) {
		if (NetworkManager.isOffline) { TakeDamage(damage); }
		else { NetworkManager.SendRPC("TakeDamage", pV, PhotonTargets.MasterClient, damage); }
	}

	[PunRPC]
	void TakeDamage(float damage) {
		if (destroyed) { return; }
		health -= damage;
		if (health <= 0f) { Destruct(true); }
	}

	/// <summary>
	/// With sync the destroying client records it in the room and tells the others.
	/// </summary>
	[PunRPC]
	public void Destruct(bool sync) {
		destroyed = true;
		Delete();
		if (sync && !NetworkManager.isOffline) {
			NetworkManager.UpdateRoomProperties(uniqueKey, true);
			NetworkManager.SendRPC("Destruct", pV, PhotonTargets.Others, false);
		}
	}

	// The object stays active, so the master still finds it by tag to send its key to joiners.
	public void Delete() {
		Show(false);
	}

	[PunRPC]
	void Restore() {
		destroyed = false;
		Show(true);
	}

	void RPC_Restore() {
		if (NetworkManager.isOffline) { Restore(); }
		else {
			NetworkManager.UpdateRoomProperties(uniqueKey, false);
			NetworkManager.SendRPC("Restore", pV, PhotonTargets.All);
		}
	}

	void Show(bool show) {
		GetComponent<Collider>().enabled = show;
		foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>()) { r.enabled = show; }
	}

	[PunRPC]
	void SendUniqueKeyDestruct(string key) {
		uniqueKey = key;
	}

	public void RPC_SendUniqueKeyDestruct(PhotonPlayer target, string key) {
		NetworkManager.SendRPC("SendUniqueKeyDestruct", pV, target, key);
	}
}
