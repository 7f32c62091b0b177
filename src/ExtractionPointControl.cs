/*
 * Trigger volume where money bags are handed in: on the master client, each entering MoneyBag
 * object scores 200 through its colliding player unless that player is a bot, is destroyed over
 * the network and lowers the heist's bags-left count by one, while an entering player gets a
 * drop-off prompt.
 */
using UnityEngine;

public class ExtractionPointControl : MonoBehaviour {
	 void OnTriggerEnter(Collider col) {
		if (col.gameObject.tag == "MoneyBag") {		
			if (NetworkManager.IsMasterClient()) {
				InteractableObject moneyBag = col.gameObject.GetComponent<InteractableObject>();
				
				if (moneyBag != null) {
					// A counted bag can't be taken again before it is gone at the end of the frame.
					moneyBag.enabled = false;
					if (!moneyBag.collisionPlayer.IsBot()) {
						moneyBag.collisionPlayer.RPC_AddScore(moneyBag.ownerPlayer, 200);
					}
				}
				else {
					Debug.LogError("No money bag found!");
				}
				
				NetworkManager.DestroyObject(col.gameObject);

				// The decrement also runs when no InteractableObject was found, so any
				// MoneyBag-tagged object counts toward the round.
				GameMaster.heistGameMode.SetMoneyBagsLeft(GameMaster.heistGameMode.GetMoneyBagsLeft()-1);
			}			
		}
		else if(col.gameObject.tag == "Player") {
			GameMaster.hud.ChangeCriminalInstructions("Press [" + GameMaster.actionKey.ToString() + "] to dropoff moneybag");
		}
	}
}
