using UnityEngine;

/// <summary>
/// A pickup's prompt on the HUD, shown while the local player is in its range.
/// </summary>
public class ActionTextCreator : MonoBehaviour {
	bool shown;

	public void Toggle(bool toggle) {
		if (!toggle && shown) {
			GameMaster.hud.HideActionText();
			shown = false;
		}
	}

	public void SetCollisionPlayer(Player player, bool toggle) {
		if (toggle && player != null && player == GameMaster.myPlayer) {
			GameMaster.hud.ShowActionText("Press [" + GameMaster.actionKey.ToString() + "] to pick up " + transform.parent.GetComponent<Pickup>().gunType);
			shown = true;
		}
	}
}
