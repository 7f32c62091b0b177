using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Rounds, teams, spawning and the round clock. The master client runs the rounds; the round,
/// scores and counters live in room properties so every client reads the same values.
/// </summary>
public abstract class GameMode : MonoBehaviour {

	//Loadout the next spawn starts with
	[HideInInspector]
	public string prevGrenade = string.Empty;
	[HideInInspector]
	public string prevWeapon = string.Empty;
	[HideInInspector]
	public string prevSecondaryWeapon = string.Empty;
	[HideInInspector]
	public int offlineCriminals;

	protected GameObject[] botPrefabs;
	protected PhotonView pV;
	protected bool newRound;
	protected bool won;
	protected bool endGame;
	protected int currentBotID;
	protected float minutesLeft;
	protected float secondsLeft;
	protected string myTeam;

	[SerializeField]
	[Header("Rounds")]
	int totalRounds = 5;

	[SerializeField]
	[Header("Spawns")]
	Transform[] policeSpawns;
	[SerializeField]
	Transform[] criminalSpawns;

	[SerializeField]
	[Header("Pools")]
	ObjectPool bulletPool, shellPool, sgShellPool, bulletHitPool, bloodPool, bloodSplatPool, grenadePool, audioSrcPool, thumpNadePool;

	SpectatorCameraControl spectatorControl;
	bool paused;

	protected virtual void Awake () {
		GameMaster.gameMode = this;
		pV = GetComponent<PhotonView>();
		spectatorControl = GetComponent<SpectatorCameraControl>();
		GameMaster.SetArrays();
		GameMaster.SetPools(bulletPool, shellPool, sgShellPool, bulletHitPool, bloodPool, bloodSplatPool, grenadePool, audioSrcPool, thumpNadePool);
		GameMaster.SetBulletHolePrefab(bulletHitPool.prefab);
	}

	protected virtual void Start () {
		HideCursor();

		// The offline test level has no rounds: the player plays the criminal side at once.
		if (NetworkManager.isOffline) {
			myTeam = "Criminals";
			GameMaster.hud.ToggleInGameScreen(true);
			AskForCharacter();
			return;
		}

		myTeam = (string)NetworkManager.GetPlayerProperty("team");
		NetworkManager.UpdatePlayerProperties("score", 0);
		NetworkManager.UpdatePlayerProperties("kills", 0);
		NetworkManager.UpdatePlayerProperties("deaths", 0);
		NetworkManager.UpdatePlayerProperties("alive", false);

		// A player who joined a game in progress picks a side first.
		if (NetworkManager.joinInProgress) {
			GameMaster.hud.ToggleSidesScreen(true);
			ShowCursor();
		}
		else if (NetworkManager.IsMasterClient()) {
			OnHostStartGame();
		}
	}

	protected virtual void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			TogglePause(!paused);
		}

		if (!GameMaster.hud.GetChatInput().interactable && Input.GetKeyDown(GameMaster.chatKey)) {
			GameMaster.hud.ToggleChatBox(true);
		}
		else if (GameMaster.hud.GetChatInput().interactable && Input.GetKeyDown(KeyCode.Return)) {
			GameMaster.hud.ToggleChatBox(false);
			NetworkManager.SubmitNewChatText(GameMaster.hud.GetChatInput());
		}

		if (NetworkManager.isOffline || !NetworkManager.IsMasterClient() || won || newRound || (string)NetworkManager.GetRoomProperty("state") != "game") {
			return;
		}

		secondsLeft -= Time.deltaTime;
		if (secondsLeft < 0) {
			if (minutesLeft > 0) {
				minutesLeft--;
				secondsLeft += 60f;
			}
			else {
				secondsLeft = 0;
				OnHostRoundEnd("Police");
				return;
			}
		}

		if (GetCriminalsLeft() <= 0) {
			OnHostRoundEnd("Police");
		}
	}

	//----Game and rounds----//

	[PunRPC]
	public virtual void OnGameStart() {
		NetworkManager.instance.CheckForCops();
		GameMaster.hud.ToggleInGameScreen(true);
		AskForCharacter();
	}

	protected virtual void OnHostStartGame() {
		NetworkManager.SetupDestruction();
		NetworkManager.SendRPC("OnGameStart", pV, PhotonTargets.All);
		OnHostRoundStart();
	}

	public abstract void RPC_StartNewRound();

	protected abstract void RPC_ShowNewRoundInfo();

	public virtual void OnHostRoundStart () {
		RPC_StartNewRound();
	}

	void HideNewRoundInstructions() {
		GameMaster.hud.ToggleNewRoundInstructions(false);
		newRound = false;
	}

	/// <summary>
	/// Every client: the old player, ragdoll and bots go, then everybody spawns again.
	/// </summary>
	protected virtual void RestoreLevel() {
		GameMaster.hud.ToggleDeathScreen(false);
		GameMaster.hud.ToggleSpectateScreen(false);
		spectatorControl.spectating = false;
		spectatorControl.TurnOffAllSpectateCameras();

		if (GameMaster.myPlayer != null) {
			NetworkManager.DestroyObject(GameMaster.myPlayer.gameObject);
		}
		if (GameMaster.myRagdoll != null) {
			NetworkManager.DestroyObject(GameMaster.myRagdoll);
		}
		if (NetworkManager.IsMasterClient()) {
			foreach (AIPlayer bot in FindObjectsOfType<AIPlayer>()) {
				NetworkManager.DestroyObject(bot.gameObject);
			}
		}

		GameMaster.hud.ToggleInGameScreen(true);
		AskForCharacter();
	}

	/// <summary>
	/// Runs on the master client. A player joining a game in progress is added to their team's count.
	/// </summary>
	protected virtual void GetNewPlayer(string team, bool joinInP) {
		if (joinInP) {
			NetworkManager.UpdateRoomProperties("numOf" + team, (int)NetworkManager.GetRoomProperty("numOf" + team) + 1);
			if (team == "Criminals") {
				SetCriminalsLeft(GetCriminalsLeft() + 1);
			}
		}
	}

	protected abstract void RPC_GetNewPlayer(string team, bool joinInP);

	/// <summary>
	/// The sides screen's buttons: a player joining in progress picks a team and spawns.
	/// </summary>
	public void ChooseTeam(string team) {
		myTeam = team;
		NetworkManager.UpdatePlayerProperties("team", team);
		GameMaster.hud.ToggleSidesScreen(false);
		HideCursor();
		RPC_GetNewPlayer(team, true);
		GameMaster.hud.ToggleInGameScreen(true);
		AskForCharacter();
	}

	/// <summary>
	/// Runs on the master client: scores the round, shows the winner and the MVP, then starts the
	/// next round or ends the game after the last one.
	/// </summary>
	public void OnHostRoundEnd(string winningTeam) {
		if (won) {
			return;
		}
		won = true;

		if (winningTeam == "Criminals") {
			SetCriminalScore(GetCriminalScore() + 1);
			NetworkManager.SendRPC("CriminalsWin", pV, PhotonTargets.All);
		}
		else {
			SetCopScore(GetCopScore() + 1);
			NetworkManager.SendRPC("PoliceWin", pV, PhotonTargets.All);
		}

		PhotonPlayer mvp = NetworkManager.MyPlayer();
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			if ((int)NetworkManager.GetOtherPlayerProperty(player, "score") > (int)NetworkManager.GetOtherPlayerProperty(mvp, "score")) {
				mvp = player;
			}
		}
		NetworkManager.SendRPC("ShowMVP", pV, PhotonTargets.All, mvp);

		if (GetRound() < totalRounds) {
			Invoke("OnHostRoundStart", 5f);
		}
	}

	protected virtual void PoliceWin() {
		won = true;
		GameMaster.hud.SetCopScoreText(GetCopScore().ToString());
		GameMaster.hud.ShowPoliceWon();
		CheckEndGame();
	}

	protected virtual void CriminalsWin() {
		won = true;
		GameMaster.hud.SetCriminalScoreText(GetCriminalScore().ToString());
		GameMaster.hud.ShowCriminalsWon();
		CheckEndGame();
	}

	void CheckEndGame() {
		if (GetRound() >= totalRounds) {
			endGame = true;
			GameMaster.hud.ShowEndGame();
			InvokeLeaveGame(5f);
		}
	}

	protected virtual void ShowMVP(PhotonPlayer mvp) {
		GameMaster.hud.ShowAnnouncement("MVP", mvp.NickName, 5f);
	}

	//----Spawning----//

	/// <summary>
	/// Takes the saved character of the player's team and spawns it.
	/// </summary>
	protected virtual void AskForCharacter() {
		GameMaster.CustomCharacter c = myTeam == "Police" ? GameMaster.myCustomPoliceCharacter : GameMaster.myCustomCriminalCharacter;
		SendCharacter(myTeam, c.currentGender, c.currentSkin, c.currentHead, c.currentBody, c.currentLegs, c.hasArmor, c.hasHat, c.hasGlasses, c.hasHelmet, c.torsoTex, c.legTex, new PhotonMessageInfo());
	}

	/// <summary>
	/// Spawns the player prefab of the team and gender at one of the team's spawn points; the player
	/// dresses itself from GameMaster's saved character.
	/// </summary>
	protected virtual void SendCharacter(string team, string gender, string skin, int head, int body, int legs, bool armor, bool hat, bool glasses, bool helmet, int torsoTex, int legTex, PhotonMessageInfo info) {
		string prefabName = (team == "Police" ? "CopPlayer" : "CriminalPlayer") + (gender == "Female" ? "_Female" : string.Empty);
		Transform[] spawns = team == "Police" ? policeSpawns : criminalSpawns;
		Transform spawn = spawns[Random.Range(0, spawns.Length)];
		NetworkManager.CreateObject(Resources.Load<GameObject>(prefabName), spawn.position, spawn.rotation);
		if (!NetworkManager.isOffline) {
			NetworkManager.UpdatePlayerProperties("alive", true);
		}
	}

	/// <summary>
	/// Runs on the master client: criminal bots fill the free slots and count as criminals left.
	/// </summary>
	protected void SpawnBots(int count) {
		if (!GameMaster.spawnBots) {
			return;
		}
		for (int i = 0; i < count; i++) {
			Transform spawn = criminalSpawns[i % criminalSpawns.Length];
			GameObject bot = NetworkManager.CreateSceneObject(botPrefabs[i % botPrefabs.Length], spawn.position, spawn.rotation);
			bot.GetComponent<AIPlayer>().botID = ++currentBotID;
			SetCriminalsLeft(GetCriminalsLeft() + 1);
		}
	}

	/// <summary>
	/// The local player died: the death screen shows, then the spectator cameras.
	/// </summary>
	public void OnDeath() {
		if (!NetworkManager.isOffline) {
			NetworkManager.UpdatePlayerProperties("alive", false);
		}
		if (myTeam == "Criminals") {
			SetCriminalsLeft(GetCriminalsLeft() - 1);
		}
		GameMaster.hud.ToggleInGameScreen(false);
		GameMaster.hud.ToggleDeathScreen(true);
		GameMaster.hud.UpdateDeathText("You will respawn next round");
		spectatorControl.InvokeCamera(3f);
	}

	//----Announcements----//

	[PunRPC]
	protected void SendAnnouncement(string topText, string bottomText, float time) {
		GameMaster.hud.ShowAnnouncement(topText, bottomText, time);
	}

	public void RPC_SendAnnouncement(string topText, string bottomText, float time) {
		if (NetworkManager.isOffline) {
			SendAnnouncement(topText, bottomText, time);
		}
		else {
			NetworkManager.SendRPC("SendAnnouncement", pV, PhotonTargets.All, topText, bottomText, time);
		}
	}

	//----Pause, leave and cursor----//

	public void TogglePause(bool toggle) {
		paused = toggle;
		if (GameMaster.myPlayer != null) {
			GameMaster.myPlayer.receiveInput = !toggle;
		}
		if (toggle) {
			ShowCursor();
		}
		else {
			HideCursor();
			GameMaster.hud.ToggleConfirmScreen(false);
		}
		GameMaster.hud.TogglePauseScreen(toggle);
	}

	public void ToggleConfirm(bool toggle) {
		GameMaster.hud.ToggleConfirmScreen(toggle);
	}

	public void InvokeLeaveGame(float time) {
		Invoke("LeaveGame", time);
	}

	public void LeaveGame() {
		ShowCursor();
		// The menu starts as it does on a fresh start: disconnected, ready to connect again.
		if (!NetworkManager.isOffline) {
			NetworkManager.Disconnect();
			NetworkManager.isOffline = true;
		}
		SceneManager.LoadScene("menu");
	}

	public void ShowCursor() {
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void HideCursor() {
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}

	//----Room values----//

	public string GetTeam() {
		return myTeam;
	}

	public int GetRound() {
		if (NetworkManager.isOffline) {
			return 0;
		}
		return (int)NetworkManager.GetRoomProperty("round");
	}

	public void SetRound(int round) {
		NetworkManager.UpdateRoomProperties("round", round);
	}

	public int GetCriminalScore() {
		return (int)NetworkManager.GetRoomProperty("criminalScore");
	}

	public void SetCriminalScore(int score) {
		NetworkManager.UpdateRoomProperties("criminalScore", score);
	}

	public int GetCopScore() {
		return (int)NetworkManager.GetRoomProperty("copScore");
	}

	public void SetCopScore(int score) {
		NetworkManager.UpdateRoomProperties("copScore", score);
	}

	public int GetCriminalsLeft() {
		if (NetworkManager.isOffline) {
			return offlineCriminals;
		}
		return (int)NetworkManager.GetRoomProperty("CL");
	}

	public void SetCriminalsLeft(int left) {
		if (NetworkManager.isOffline) {
			offlineCriminals = left;
		}
		else {
			NetworkManager.UpdateRoomProperties("CL", left);
		}
	}

	public float GetMinutesLeft() {
		return minutesLeft;
	}

	public void SetMinutesLeft(float minutes) {
		minutesLeft = minutes;
	}

	public float GetSecondsLeft() {
		return secondsLeft;
	}

	public void SetSecondsLeft(float seconds) {
		secondsLeft = seconds;
	}
}
