/*
 * Heist rules built on GameMode. When the host starts the game, it resets the round and scores and
 * spawns money bags. At each round start, the host resets bags-left to four, counts the criminals,
 * sets a five-minute timer, fills the empty slots with bots and scales the vault's health.
 * Bags-left lives in the room property "ML"; ExtractionPointControl lowers it, and when it reaches
 * zero the round ends in the criminals' favour. Each RPC_ wrapper calls its target directly when
 * offline and otherwise sends it through Photon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HeistGameMode : GameMode {
	/// <summary>
	/// Used both to reset bags-left and as the threshold for the retrieval announcement; it does
	/// not depend on how many spawn points exist.
	/// </summary>
	const int TOTAL_MONEY_BAGS_LEFT = 4;

	[SerializeField]
	[Header("Moneybags")]
	Transform[] moneyBagSpawns;
	[SerializeField]
	List<GameObject> moneyBagList;

	[SerializeField]
	[Header("Extraction and Vault")]
	Transform extractionPoint;

	[SerializeField]
	DestructableObject vault;
	[SerializeField]
	GameObject baseBlockerText;
	[SerializeField]
	GameObject vaultInstructions;

	GameObject moneybagPrefab;

	protected override void Awake () {
		base.Awake();
		// Registers this instance so ExtractionPointControl and other scripts can reach it through
		// GameMaster.
		GameMaster.heistGameMode = this;
		botPrefabs = Resources.LoadAll<GameObject>("Prefabs/AI/Resources");
		moneybagPrefab = Resources.Load<GameObject>("Prefabs/Equipment/Resources/MoneyBag");
		moneyBagList = new List<GameObject>();
	}

	protected override void Start () {	
		base.Start();
	}

	[PunRPC]
	public override void OnGameStart() {
		base.OnGameStart();
	}

	/// <summary>
	/// Round, scores and bags are reset before base.OnHostStartGame runs.
	/// </summary>
	protected override void OnHostStartGame() {	
		NetworkManager.UpdateRoomProperties("state","game");

		SetRound(0);
		SetCriminalScore(0);
		SetCopScore(0);

		SetupMoneyBags();

		base.OnHostStartGame();
	}

	public override void RPC_StartNewRound() {
		if (NetworkManager.isOffline) {
			ClientStartNewRound();
		}
		else {	
			// AllBuffered makes Photon replay the call for players who join later.
			NetworkManager.SendRPC("ClientStartNewRound",pV, PhotonTargets.AllBuffered);
		}
	}
	protected override void RPC_ShowNewRoundInfo() {
		if (NetworkManager.isOffline) {
			ShowNewRoundInfo();
		}
		else {
			NetworkManager.SendRPC("ShowNewRoundInfo",pV, PhotonTargets.AllBuffered);	
		}
	}

	[PunRPC]
	void ClientStartNewRound () {		
		// While newRound is true, repeated or replayed calls do nothing.
		if (!newRound) {
			newRound = true;
			currentBotID = 10;

			GameMaster.hud.SetCriminalScoreText(GetCriminalScore().ToString());
			GameMaster.hud.SetCopScoreText(GetCopScore().ToString());
			
			won = false;
		}
	}

	public override void OnHostRoundStart () {
		base.OnHostRoundStart();
				
		SetRound(GetRound()+1);
		
		// The cast requires the room property to hold an int.
		SetCriminalsLeft((int)NetworkManager.GetRoomProperty("numOfCriminals"));
		SetMoneyBagsLeft(TOTAL_MONEY_BAGS_LEFT);
	
		//Reset round variables
		minutesLeft = 5f;
		secondsLeft = 0f;

		RPC_ShowNewRoundInfo();

		// Example: with 3 players, 2 bots are spawned; with 5 or more players, the count is zero
		// or negative.
		SpawnBots(5-NetworkManager.Room().PlayerCount);	//Leave some room for players

		// Example: with 3 criminals, the vault gets 3000 health.
		vault.SetHealth(1000*GetCriminalsLeft());
	}

	[PunRPC]
	void ShowNewRoundInfo() {
		if (!endGame)
			GameMaster.hud.HideWinner();

		GameMaster.hud.ToggleNewRoundInstructions(true);
		GameMaster.hud.SetRoundDisplayText("ROUND "+GetRound());	
		Invoke("HideNewRoundInstructions",5f);

		// Round 1 starts on a fresh level, so only later rounds restore it.
		if (GetRound() != 1) {
			RestoreLevel();
		}


		//RESTORE OBJECTIVES
		if (myTeam != "Criminals") {
			vaultInstructions.SetActive(false);
			if (baseBlockerText.activeInHierarchy)
				baseBlockerText.SetActive(false);
		}
		else {
			if (!vaultInstructions.activeInHierarchy)
				vaultInstructions.SetActive(true);

			if (!baseBlockerText.activeInHierarchy)
				baseBlockerText.SetActive(true);
		}

		NetworkManager.joinInProgress = false;
	}

	protected override void RestoreLevel() {
		base.RestoreLevel();

		// Only the master client recreates the bags, so each spawn point gets one bag per restore.
		if (NetworkManager.IsMasterClient()) {
			SetupMoneyBags();
		}
	}

	[PunRPC]
	protected override void GetNewPlayer(string team, bool joinInP) {
		base.GetNewPlayer(team, joinInP);
	}

	protected override void RPC_GetNewPlayer(string team, bool joinInP) {	
		if (NetworkManager.isOffline) {
			GetNewPlayer(team,joinInP);
		}
		else {
			NetworkManager.SendRPC("GetNewPlayer",pV, PhotonTargets.MasterClient,team,joinInP);
		}
	}

	[PunRPC]
	protected override void PoliceWin() {
		base.PoliceWin();
	}

	[PunRPC]
	protected override void CriminalsWin() {
		base.CriminalsWin();
	}

	[PunRPC]
	protected override void ShowMVP(PhotonPlayer mvp) {
		base.ShowMVP(mvp);
	}

	[PunRPC]
	protected override void AskForCharacter() {
		base.AskForCharacter();
	}

	[PunRPC]
	protected override void SendCharacter(string team, string gender, string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex, PhotonMessageInfo info) {
		base.SendCharacter(team, gender, skin, head, body, legs, armor, hat, glasses, helmet, torsoTex, legTex, info);
	}

	/// <summary>
	/// Destroys every tagged bag and every bag still in the list, creates one bag at each spawn
	/// point, and then rebuilds the list from a fresh tag search.
	/// </summary>
	void SetupMoneyBags() {
		GameObject[] leftOvers = GameObject.FindGameObjectsWithTag("MoneyBag");

		for (int i = leftOvers.Length-1; i >= 0; i--) {
			NetworkManager.DestroyObject(leftOvers[i]);
		}

		if (moneyBagList.Count > 0) {
			// Walks backwards so that RemoveAt does not shift entries that have not been visited
			// yet.
			for (int i = moneyBagList.Count-1; i >= 0; i--) {
				if (moneyBagList[i] != null) {
					NetworkManager.DestroyObject(moneyBagList[i]);
					moneyBagList.RemoveAt(i);
				}
			}
		}

		moneyBagList.Clear();

		for (int i = 0; i < moneyBagSpawns.Length; i++) {
			NetworkManager.CreateSceneObject(moneybagPrefab, moneyBagSpawns[i].position, transform.rotation); 
		}

		leftOvers = GameObject.FindGameObjectsWithTag("MoneyBag");
		for (int i = 0; i < leftOvers.Length; i++) {
			moneyBagList.Add(leftOvers[i]);
		}
	}

	public void AddMoneybagToList(GameObject g) {
		moneyBagList.Add(g);
	}

	public bool IsVaultOpen() {
		return vault.destroyed;
	}

	public Transform GetVaultTransform() {
		return vault.transform;
	}

	public Transform GetExtractionPoint() {
		return extractionPoint;
	}

	/// <summary>
	/// Claims the first live, unclaimed bag for a bot by setting takenByBot, so two bots are not
	/// sent to the same bag; returns null when none is left.
	/// </summary>
	public Transform GetMoneybagTransform() {
		for (int i = 0; i < moneyBagList.Count; i++) {
			if(moneyBagList[i] != null && !moneyBagList[i].GetComponent<InteractableObject>().takenByBot) {
				moneyBagList[i].GetComponent<InteractableObject>().takenByBot = true;
				return moneyBagList[i].transform;
			}
		}

		return null;
	}

	/// <summary>
	/// Runs the same test as GetMoneybagTransform but claims nothing.
	/// </summary>
	public bool AreMoneybagsLeft() {
		for (int i = 0; i < moneyBagList.Count; i++) {
			if(moneyBagList[i] != null && !moneyBagList[i].GetComponent<InteractableObject>().takenByBot) {
				return true;
			}
		}

		return false; 
	}

	public int GetMoneyBagsLeft() {
		return (int)NetworkManager.GetRoomProperty("ML");
	}

	public void SetMoneyBagsLeft(int _left) {
		NetworkManager.UpdateRoomProperties("ML",_left);

		// The round reset to 4 makes no announcement; a drop from 4 to 3 announces "3 MONEYBAGS
		// LEFT!".
		if (_left < TOTAL_MONEY_BAGS_LEFT) {
            RPC_SendAnnouncement("MONEYBAG RETRIEVED!\n", _left + " MONEYBAGS LEFT!\n", 6f);
		}

		// The newRound check keeps this from ending a round that has already finished.
		if (GetMoneyBagsLeft() <= 0 && !newRound) {
			OnHostRoundEnd("Criminals");
		}
	}
}
