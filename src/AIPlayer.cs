/*
 * A bot that thinks only on the client owning its network view. Each frame it first shoots the
 * first living enemy within sightRange that a linecast says it can see, unless it is carrying a
 * bag. A criminal bot in a heist then works down a fixed order: carry a held bag to extraction,
 * else walk to the closed vault and shoot it, else walk to its chosen bag and take it, else choose
 * a bag. At zero health the owner destroys it, clears takenByBot on its chosen bag and, for
 * criminals, lowers the criminals-left count.
 */
using UnityEngine;

/// <summary>
/// A bot: a Player run by the master client. It shoots enemies in view and, as a criminal, opens the
/// vault, takes a bag and carries it to the extraction point, walking in straight lines.
/// </summary>
public class AIPlayer : Player {
	[HideInInspector]
	public int botID;
	[SerializeField]
	float sightRange = 60f;
	[SerializeField]
	float vaultRange = 10f;

	Transform moneyBag;

	void Awake() {
		isBot = true;
		receiveInput = false;
		pV = GetComponent<PhotonView>();
	}

	// The spawner sets botID; the owner then names the bot on every client, so its guns find it.
	new void Start() {
		base.Start();
		if (NetworkManager.AmOwner(pV)) { RPC_SetBotID(botID); }
	}

	[PunRPC]
	void SetBotID(int id) {
		botID = id;
		gameObject.name = (playerType == PlayerType.Police ? "CopPlayer" : "CriminalPlayer") + id;
		username = gameObject.name;
		specCamera.playerName = username;
	}

	void RPC_SetBotID(int id) {
		// Offline there is no network, so the name is set directly; AllBuffered lets clients who
		// join later name it too.
		if (NetworkManager.isOffline) { SetBotID(id); }
		else { NetworkManager.SendRPC("SetBotID", pV, PhotonTargets.AllBuffered, id); }
	}

	void GetGuns() {
		inventoryControl.PickupGun(GameMaster.GetRandomGun());
	}

	public void HitBot(float damage, Vector3 hitPoint, Vector3 hitDirection, bool blood, int newDeathType, bool _bypassArmor) {
		if (blood) { CreateBloodHit(); }
		bool bypassArmor = _bypassArmor;
		// A head hit of 20 deals 30 and skips armor; a hit below the torso point deals 10.
		if (hitPoint.y > headshotPoint.position.y) { damage *= 1.5f; bypassArmor = true; }
		else if (hitPoint.y < torsoPoint.position.y) { damage *= 0.5f; }
		// While armor is above zero, it takes the whole hit and health is untouched.
		if (armor > 0 && !bypassArmor) { armor -= damage; }
		else { health -= damage; }
		// The isAlive check stops later hits from running the death a second time.
		if (NetworkManager.AmOwner(pV) && health <= 0 && isAlive) { BotDeath(); }
	}

	void BotDeath() {
		isAlive = false;
		GiveScoreToLastPlayerHit();
		if (equipmentControl.IsHoldingMoneyBag()) { equipmentControl.DropMoneyBag(); }
		if (moneyBag != null) { moneyBag.GetComponent<InteractableObject>().takenByBot = false; }
		if (playerType == PlayerType.Criminal) { GameMaster.gameMode.SetCriminalsLeft(GameMaster.gameMode.GetCriminalsLeft() - 1); }
		NetworkManager.DestroyObject(gameObject);
	}

	new void Update() {
		base.Update();
		if (!NetworkManager.AmOwner(pV) || !isAlive) { return; }
		bool carrying = equipmentControl.IsHoldingMoneyBag();
		Player enemy = EnemyInView();
		if (enemy != null && !carrying) { Shoot(enemy.transform.position + Vector3.up * 2.5f); return; }
		HeistGameMode heist = GameMaster.heistGameMode;
		if (playerType != PlayerType.Criminal || heist == null) { return; }
		if (carrying) { if (MoveTo(heist.GetExtractionPoint().position, 1f)) { equipmentControl.DropMoneyBag(); } }
		else if (!heist.IsVaultOpen()) { if (MoveTo(heist.GetVaultTransform().position, vaultRange)) { Shoot(heist.GetVaultTransform().position); } }
		else if (moneyBag != null) { if (MoveTo(moneyBag.position, 1.5f)) { moneyBag.GetComponent<InteractableObject>().Take(this); } }
		else if (heist.AreMoneybagsLeft()) { moneyBag = heist.GetMoneybagTransform(); }
	}

	Player EnemyInView() {
		foreach (Player p in FindObjectsOfType<Player>()) {
			Vector3 target = p.transform.position + Vector3.up * 2.5f;
			if (p.GetPlayerType() != playerType && p.IsAlive() && Vector3.Distance(target, fpsCam.transform.position) < sightRange
				&& !Physics.Linecast(fpsCam.transform.position, target, wallLayers)) { return p; }
		}
		return null;
	}

	// Turns toward the target and walks to it; true once within stopDistance.
	bool MoveTo(Vector3 target, float stopDistance) {
		// Flattening the height keeps the bot upright and measures only horizontal distance.
		target.y = transform.position.y;
		transform.LookAt(target);
		if (Vector3.Distance(target, transform.position) <= stopDistance) { return true; }
		// The step is capped, so the bot never overshoots: a moveSpeed of 5 at 0.02 s moves at
		// most 0.1.
		transform.position += Vector3.ClampMagnitude(target - transform.position, moveSpeed * Time.deltaTime);
		return false;
	}

	void Shoot(Vector3 target) {
		// With an infinite stop distance the bot only turns and never walks.
		MoveTo(target, float.MaxValue);
		fpsCam.transform.LookAt(target);
		if (GetCurrentGun() != null && !GetCurrentGun().IsReloading()) { GetCurrentGun().AI_Fire(); }
	}
}
