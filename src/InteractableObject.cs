using UnityEngine;

/// <summary>
/// A money bag. A criminal in range of its trigger takes it with the action key; it then leaves the
/// level for everyone and its room property (key = uniqueKey) turns true for players joining later.
/// A dropped bag knows who dropped it, so delivering it scores for them.
/// </summary>
public class InteractableObject : MonoBehaviour {
	[HideInInspector]
	public Player collisionPlayer;
	[HideInInspector]
	public PhotonPlayer ownerPlayer;
	[HideInInspector]
	public bool takenByBot;
	[HideInInspector]
	public string uniqueKey = string.Empty;

	PhotonView pV;
	bool inRange;
	bool wasHolding;

	void Awake() {
		pV = GetComponent<PhotonView>();
	}

	// The drop sends the dropper's view id as instantiation data.
	void OnPhotonInstantiate(PhotonMessageInfo info) {
		uniqueKey = "MoneyBag" + pV.viewID;
		if (NetworkManager.IsMasterClient()) { NetworkManager.UpdateRoomProperties(uniqueKey, false); }
		if (pV.instantiationData != null && PhotonView.Find((int)pV.instantiationData[0]) != null) {
			collisionPlayer = PhotonView.Find((int)pV.instantiationData[0]).GetComponent<Player>();
			ownerPlayer = collisionPlayer.pV.owner;
		}
	}

	void OnTriggerStay(Collider col) {
		if (col.GetComponent<Player>() != null && col.GetComponent<Player>() == GameMaster.myPlayer) {
			collisionPlayer = GameMaster.myPlayer;
			inRange = true;
		}
	}

	void OnTriggerExit(Collider col) {
		if (col.GetComponent<Player>() != null && col.GetComponent<Player>() == collisionPlayer) { inRange = false; }
	}

	// Late, and only when no bag was held last frame, so the press that takes a bag or drops one through
	// EquipmentControl's Update does nothing else.
	void LateUpdate() {
		bool holding = collisionPlayer != null && collisionPlayer.GetEquipment().IsHoldingMoneyBag();
		if (inRange && collisionPlayer != null && collisionPlayer.receiveInput && collisionPlayer.GetPlayerType() == Player.PlayerType.Criminal
			&& !holding && !wasHolding && !collisionPlayer.GetEquipment().IsPerformingAction() && Input.GetKeyDown(GameMaster.actionKey)) {
			Take(collisionPlayer);
		}
		wasHolding = holding;
	}

	/// <summary>
	/// The player (or bot) carries the bag from now on, unless the extraction point has counted it.
	/// </summary>
	public void Take(Player player) {
		if (!enabled) { return; }
		collisionPlayer = player;
		player.GetEquipment().RPC_ToggleMoneyBag(true);
		if (!NetworkManager.isOffline) { NetworkManager.UpdateRoomProperties(uniqueKey, true); }
		RPC_Remove();
	}

	[PunRPC]
	public void Remove() {
		Destroy(gameObject);
	}

	void RPC_Remove() {
		if (NetworkManager.isOffline) { Remove(); }
		else { NetworkManager.SendRPC("Remove", pV, PhotonTargets.All); }
	}

	[PunRPC]
	void SendUniqueKey(string key) {
		uniqueKey = key;
	}

	public void RPC_SendUniqueKey(PhotonPlayer target, string key) {
		NetworkManager.SendRPC("SendUniqueKey", pV, target, key);
	}
}
