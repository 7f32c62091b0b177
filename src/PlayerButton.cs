using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's entry in the lobby's player list, named "playerBtn" + player id.
/// </summary>
public class PlayerButton : MonoBehaviour {

	[PunRPC]
	void SetupButton(string objName, string username, long steamID) {
		gameObject.name = objName;
		GetComponentInChildren<Text>().text = username;
		transform.SetParent(NetworkManager.mainMenu.playerList.transform, false);
	}

	public void RPC_SetupButton(string objName, string username, long steamID) {
		if (NetworkManager.isOffline) {
			SetupButton(objName, username, steamID);
		}
		else {
			NetworkManager.SendRPC("SetupButton", GetComponent<PhotonView>(), PhotonTargets.AllBuffered, objName, username, steamID);
		}
	}
}
