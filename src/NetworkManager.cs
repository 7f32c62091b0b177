/*
 * Holds the session's connection state and wraps Photon networking for the rest of the game:
 * connecting, changing region, creating and joining rooms, room and player custom properties, team
 * assignment, chat, voice setup and spawning objects. Static fields carry shared settings and the
 * one live instance, which survives scene loads. Many static helpers check isOffline first, so
 * single-player code can call them and fall back to local behaviour. Photon callbacks send errors
 * and join results to the main menu while it exists and to the in-game HUD otherwise. Team
 * assignment starts on the master client, which sends each player its team by RPC; each player
 * then sends an RPC back to the master to raise that team's count.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class NetworkManager : MonoBehaviour {

    //----Room Settings----//
    public static NetworkManager instance;
    /// <summary>
    /// Awake sets this to true, so the game runs offline until ConnectOnline or ConnectLocal clears
    /// it.
    /// </summary>
    public static bool isOffline = false;
    public static string versionNumber = "0.27";
    public static string username = "player";
    public static string hostRoomName = "roomName";
    public static MainMenu mainMenu;
    public static PhotonView pV;
    public static Text chatText;
    public static ScrollRect scrollRect;
    /// <summary>
    /// Start uses this for both the send rate and the serialize rate, giving 64 of each per second.
    /// </summary>
    public const int TICK_RATE = 64;  
    /// <summary>
    /// Raised once for each UpdatePlayersLeft call, which is one per team assignment received.
    /// </summary>
    public static int receivedPlayers = 0;
    public static bool publicRoom = true;
    public static bool allPlayersJoined;
    public static bool joinInProgress = true;
    public static bool isChangingRegion = false;
    public static CloudRegionCode newRegion = CloudRegionCode.us;
    public GameObject voipPrefab;
    private static Dissonance.VoiceBroadcastTrigger voiceTrigger;
    private Dissonance.DissonanceComms voipComms;

    void OnApplicationQuit ()
    {
        GameMaster.OnQuit();
    }

    void Awake () {
        instance = this;
        isOffline = true;
        // Keeping this object across scene loads keeps the static instance and pV valid during a
        // match.
        DontDestroyOnLoad(transform.gameObject);
	}

	void Start () {
        pV = GetComponent<PhotonView>();

        // With automatic scene sync, clients load whichever level the master client loads.
        PhotonNetwork.automaticallySyncScene = true;

        PhotonNetwork.sendRate = TICK_RATE;
        PhotonNetwork.sendRateOnSerialize = TICK_RATE;

        // Photon checks packet checksums and drops packets that fail the check.
        PhotonNetwork.CrcCheckEnabled = true;
	
        if(startOffline){
            GameMaster.SetDefaultInputs();
        }
    }

    public bool startOffline;

    public static void ConnectOnline(){
        PhotonNetwork.ConnectUsingSettings(versionNumber);
        // The flag is cleared as soon as the connect request is made, before the connection
        // completes, so the wrapper helpers switch to network calls at once.
        isOffline = false;
        SetupSteamAcct();
    }

    public static void ConnectLocal(){
        PhotonNetwork.ConnectToMaster("127.0.0.1", 5055, "YOUR_PHOTON_APP_ID", versionNumber);
        isOffline = false;
        SetupSteamAcct();
    }

    //Returns the currently connected region
    public static CloudRegionCode CurrentRegion() {
        return PhotonNetwork.networkingPeer.CloudRegion;
    }

    /// <summary>
    /// Changing region means storing the target region and disconnecting. OnDisconnectedFromPhoton
    /// reconnects to it only if isChangingRegion was set beforehand, which this method does not do.
    /// </summary>
    public static void ChangeRegion(CloudRegionCode _region){
        newRegion = _region;
        Disconnect();
    }

    void FinishChangingRegion(){
        PhotonNetwork.ConnectToRegion(newRegion, versionNumber);
    }

    public static void SetupSteamAcct(){
    }

    void OnDisconnectedFromPhoton(){
        Debug.Log("Disconnected from master server! Changing regions: " + isChangingRegion);
        // When the disconnect is part of a region change, the menu returns to the server screen
        // and the client reconnects. OnJoinedLobby then clears the flag.
        if(isChangingRegion){
            mainMenu.SwitchScreens("Servers", true);
            FinishChangingRegion();
        }
    }

    void OnFailedToConnectToPhoton(){
        if(mainMenu != null)
            mainMenu.ErrorMessage("ERROR: Failed to connect! Exiting...");
        else
            GameMaster.hud.ShowError("Disconnected from server!");
    }

    void OnConnectionFail(){
        if(mainMenu != null)
            mainMenu.ErrorMessage("ERROR: Failed to connect! Exiting...");
        else
            GameMaster.hud.ShowError("Disconnected from server!");
    }

    void OnPhotonMaxCccuReached(){
        if(mainMenu != null)
            mainMenu.ErrorMessage("ERROR: Servers are at capacity. Exiting...");
        else
            GameMaster.hud.ShowError("Servers are at capacity!");
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient){
        // In the menu, only the master client gets the map dropdown and bots toggle.
        if (mainMenu != null){
            mainMenu.ToggleMapDropdown(IsMasterClient());
            mainMenu.botsToggle.gameObject.SetActive(IsMasterClient());
        }
        if(mainMenu == null){
            GameMaster.hud.ShowMessage("HOST MIGRATION...");
            // In game, only the new master starts a fresh round, after a 2 second delay; Invoke
            // finds InvokeNewRound by its name string.
            if (PhotonNetwork.player == newMasterClient){
                Invoke("InvokeNewRound", 2.0f);
            }
        }
    }

    private void InvokeNewRound(){
        GameMaster.gameMode.OnHostRoundStart();
    }

    public static void SetupPlayer(){
        if(SteamManager.s_username != null){
            PhotonNetwork.player.name = SteamManager.s_username;
            username = SteamManager.s_username;
            Debug.Log("[Network Manager] Assigned Steam username");
        }else{
            Debug.Log("[Network Manager] Failed to assign Steam username");
            // Random.Range with ints excludes its upper bound, so the fallback name runs from
            // Player0 to Player100.
            PhotonNetwork.player.name = GenerateRandomUsername();
            username = PhotonNetwork.player.name;
        }
    }

    public static void SendRPC(string method, PhotonView pV, PhotonTargets targets, params object[] param){
        // Offline, the RPC is silently dropped, so callers that need a local effect call the
        // method directly, as the RPC_ wrappers do.
        if(!isOffline) pV.RPC(method, targets, param);
    }

    public static void SendRPC(string method, PhotonView pV, PhotonPlayer target, params object[] param){
        if(!isOffline) pV.RPC(method, target, param);
    }

    private static void SetDefaultRoomProperties(){
        mainMenu.ToggleMapDropdown(true);
        PhotonNetwork.room.maxPlayers = 5;
        UpdateRoomProperties("numOfPolice", 0);
        UpdateRoomProperties("numOfCriminals", 0);
        UpdateRoomProperties("state", "lobby");
        UpdateRoomProperties("round", 0);
    }

    public static void SetupDestruction(){
        // Each destructible gets a key, and its destroyed flag is published as a room property
        // under that key. HandleDestructionOnJoin reads these properties for late joiners.
        GameObject[] _destructables = GameObject.FindGameObjectsWithTag("Destructable");
        for (int i = 0; i < _destructables.Length; i++)
        {           
            _destructables[i].GetComponent<DestructableObject>().GenerateUniqueKey();
            UpdateRoomProperties(_destructables[i].GetComponent<DestructableObject>().uniqueKey, _destructables[i].GetComponent<DestructableObject>().destroyed);
        }
    }

    public static void UpdateRoomProperties(string key, object value){
        // Each call sends a one-entry table, so only this key is set and the other properties stay
        // as they are.
        Hashtable _hash = new Hashtable(){{key, value}};
        PhotonNetwork.room.SetCustomProperties(_hash);
    }

    public static void UpdatePlayerProperties(string key, object value){
        Hashtable _hash = new Hashtable(){{key, value}};
        PhotonNetwork.player.SetCustomProperties(_hash);
    }

    public static object GetRoomProperty(string key){
        if(!isOffline)
            return PhotonNetwork.room.customProperties[key];
        return null;
    }

    public static object GetPlayerProperty(string key){
        if(!isOffline)
            return PhotonNetwork.player.customProperties[key];
        return null;
    }

    //Gets the player at the specified index
    public static PhotonPlayer GetPlayer(int index){
        return PhotonNetwork.playerList[index];
    }
    
    //Get the specified player's properties
    public static object GetOtherPlayerProperty(PhotonPlayer otherPlayer, string key){
        if(!isOffline)
            return otherPlayer.customProperties[key];
        return null;
    }

    private static string GenerateRandomRoomName(){
        // Random.Range with ints gives 0 to 9999 here, for names such as Server42.
        return "Server" + Random.Range(0, 10000);
    }

    private static string GenerateRandomUsername(){
        return "Player" + Random.Range(0, 101);
    }

    public static void CreateRoom(string password){
        // Server time minus local game time, in milliseconds, less the round-trip ping. For
        // example, 1000.5 s server time, 990.0 s game time and a 40 ms ping give 10460.
        int ping = (int)((PhotonNetwork.time - Time.time) * 1000.0 - PhotonNetwork.GetPing());           
        // The default value "roomName" means the host chose no name, so a random Server name is
        // used instead.
        if (hostRoomName == "roomName") {
            RoomOptions roomOptions = new RoomOptions() {IsOpen = true, MaxPlayers = 5, CustomRoomProperties = new Hashtable{{"p", ping}}};
            roomOptions.CustomRoomProperties.Add("n", GenerateRandomRoomName());
            roomOptions.CustomRoomProperties.Add("pu", publicRoom);
            roomOptions.CustomRoomProperties.Add("pa", password);
            // Listing these keys makes them visible in the lobby room list. JoinPrivateRoom reads
            // "n" and JoinRandomRoom reads "pu" from that list.
            roomOptions.CustomRoomPropertiesForLobby = new string[]{"p", "n", "pu", "pa"};
            // A null name lets Photon assign the room's real name. The display name lives in the
            // "n" property.
            PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
        } else {
            RoomOptions roomOptions = new RoomOptions() {IsOpen = true, MaxPlayers = 5, CustomRoomProperties = new Hashtable{{"p", ping}}};
            roomOptions.CustomRoomProperties.Add("n", hostRoomName);
            roomOptions.CustomRoomProperties.Add("pu", publicRoom);
            roomOptions.CustomRoomProperties.Add("pa", password);
            roomOptions.CustomRoomPropertiesForLobby = new string[]{"p", "n", "pu", "pa"};
            PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
        }
    }

    public static void LeaveRoom(){
        if(mainMenu != null) mainMenu.RemovePlayerBtn();
        PhotonNetwork.LeaveRoom();
    }

    public static void Disconnect(){
        PhotonNetwork.Disconnect();
    }

    public static void JoinRoom(string roomName){
        if (roomName == string.Empty) {
            mainMenu.OnFailedJoinRoom();
            return;
        }
        PhotonNetwork.JoinRoom(roomName);
    }

    public static void JoinPrivateRoom(string roomName){
        if (roomName == string.Empty) {
            mainMenu.OnFailedJoinRoom();
            return;
        }
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        for (int i = 0; i < rooms.Length; i++) {
            // Matching is on the display name in "n", and the client then joins by the room's real
            // name. The first match wins.
            if ((string)rooms[i].customProperties["n"] == roomName) {
                PhotonNetwork.JoinRoom(rooms[i].name);
                return;
            }
        }
        mainMenu.OnFailedJoinRoom();
    }

    public static void JoinRandomRoom(){
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        for (int i = 0; i < rooms.Length; i++) {
            // Joins the first listed room that is public, open and below its player limit. If no
            // room qualifies, the menu reports a failure.
            if ((bool)rooms[i].customProperties["pu"] && rooms[i].open && rooms[i].PlayerCount < rooms[i].MaxPlayers){
                PhotonNetwork.JoinRoom(rooms[i].name);
                return;
            }
        }
        mainMenu.OnFailedJoinRandomRoom();
    }

    void OnPhotonJoinRoomFailed(){
        mainMenu.OnFailedJoinRoom();
    }

    void OnPhotonRandomJoinFailed(){
        mainMenu.OnFailedJoinRandomRoom();
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
        // Only the master client announces joins, so each message is sent once.
        if(IsMasterClient()){
            SubmitNewChatText(newPlayer.name + " has joined\n");
            // When a game is already underway, the master catches the late joiner up instead of
            // letting them into the lobby.
            if((string)GetRoomProperty("state") != "lobby"){
                HandleNewPlayerJoin(newPlayer);
            }
        }
    }

    private void HandleNewPlayerJoin(PhotonPlayer newPlayer){
        GameObject[] _destructables = GameObject.FindGameObjectsWithTag("Destructable");
        for (int i = 0; i < _destructables.Length; i++)
        {           
            _destructables[i].GetComponent<DestructableObject>().RPC_SendUniqueKeyDestruct(newPlayer, _destructables[i].GetComponent<DestructableObject>().uniqueKey);
        }
        GameObject[] _moneybags = GameObject.FindGameObjectsWithTag("MoneyBag");
        for (int i = 0; i < _moneybags.Length; i++)
        {           
            _moneybags[i].GetComponent<InteractableObject>().RPC_SendUniqueKey(newPlayer, _moneybags[i].GetComponent<InteractableObject>().uniqueKey);
        }
        // This call is issued after the key RPCs to the same player, so JoinedInProgress runs
        // there after the destructibles and money bags have their keys.
        pV.RPC("JoinedInProgress", newPlayer);   
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer){
        if(IsMasterClient()){
            SubmitNewChatText(oldPlayer.NickName + " left\n");
        }
        if(mainMenu != null){
            // In the menu nothing more is needed; in game, only the master client cleans up after
            // the player who left.
            return;    
        }
        else if(PhotonNetwork.isMasterClient){
            HandlePlayerLeaving(oldPlayer);
        }
    }

    public void CheckForCops(){
        if((int)GetRoomProperty("numOfPolice") < 1){
            GameMaster.hud.ShowError("COP LEFT! Leaving game...");
        }
    }

    private void HandlePlayerLeaving(PhotonPlayer oldPlayer){
        PhotonNetwork.RemoveRPCs(oldPlayer);

        // Team, alive flag and the player object's name (CriminalPlayer or CopPlayer plus the
        // Photon ID) identify what to clean up.
        string _team = (string)oldPlayer.CustomProperties["team"];

        Player _player = null;
        if(_team == "Criminals"){
            GameObject _criminalPlayer = GameObject.Find("CriminalPlayer" + oldPlayer.ID);
            if(_criminalPlayer != null) _player = _criminalPlayer.GetComponent<Player>();
        }else if(_team == "Police"){
            GameObject _copPlayer = GameObject.Find("CopPlayer" + oldPlayer.ID);
            if(_copPlayer != null) _player = _copPlayer.GetComponent<Player>();
        }
        if(_player != null && _player.GetEquipment().IsHoldingMoneyBag()){
            Vector3 _spawnPos = _player.transform.position;
            // A money bag the leaver was holding is dropped 5 units above where they stood.
            _spawnPos.y += 5.0f;
            DropPrefab("MoneyBag", _spawnPos, _player.transform.rotation);
        } 
        if (!string.IsNullOrEmpty(_team)){
            // The team name builds the counter key. For example, Criminals gives numOfCriminals,
            // and a count of 3 becomes 2. A leaver who was a living criminal also lowers CL by
            // one.
            UpdateRoomProperties("numOf" + _team, (int)GetRoomProperty("numOf" + _team) - 1);
            if((bool)oldPlayer.CustomProperties["alive"] && _team == "Criminals")
                UpdateRoomProperties("CL", (int)GetRoomProperty("CL") - 1);
        }
        if(_team == "Police"){
             GameMaster.hud.ShowError("COP LEFT! Leaving game...");
        }
    }

    public void SetupTeams(){
        int total = PhotonNetwork.playerList.Length;
        // The cop is picked at random from the player list. Holding 1 forces the local player to
        // be the cop. Holding 2 while the local player was picked moves the role to a neighbouring
        // index: rand 3 gives index 2, and rand 0 gives index 1.
        int rand = Random.Range(0, total);
        PhotonPlayer cop = PhotonNetwork.playerList[rand];
        if(Input.GetKey(KeyCode.Alpha1)){
            cop = PhotonNetwork.player;
        }
        if (Input.GetKey(KeyCode.Alpha2) && PhotonNetwork.playerList.Length > 1 && cop == PhotonNetwork.player) {
            if (rand > 0){
                cop = PhotonNetwork.playerList[rand - 1];
            }
            else if (rand < Room().PlayerCount){
                cop = PhotonNetwork.playerList[rand + 1];
            }
        }
        RPC_SetTeamForPlayer("Police", cop);
        // Every player other than the chosen cop is sent the Criminals team.
        for (int i = 0; i < total; i++){
            if(PhotonNetwork.playerList[i] != cop)
                RPC_SetTeamForPlayer("Criminals", PhotonNetwork.playerList[i]);
        }
    }

    private void SetNewPlayerTeam(string team){
        UpdatePlayerProperties("team", team);
    }
 
    //RPC that is sent to the player from the master client with the team that has been assigned
    [PunRPC]
    private void SetTeamForPlayer(string team){
        SetNewPlayerTeam(team);
        // The player stores its team as a player property and then tells the master to raise that
        // team's count.
        RPC_UpdatePlayersLeft(team);
    }

    //RPC that is sent to the master client to update the number of players for each team
    [PunRPC]
    private void UpdatePlayersLeft(string team){
        // Each call adds one to the team count. For example, numOfPolice goes from 0 to 1 after
        // the cop reports in.
        if(!isOffline) UpdateRoomProperties("numOf" + team, (int)GetRoomProperty("numOf" + team) + 1);
        receivedPlayers++;
    }

    private void RPC_UpdatePlayersLeft(string team){
        if(isOffline)
            UpdatePlayersLeft(team);           
        else
            SendRPC("UpdatePlayersLeft", pV, PhotonTargets.MasterClient, team);
    }

    private void RPC_SetTeamForPlayer(string team, PhotonPlayer player){
        if(isOffline)
            SetTeamForPlayer(team);
        else
            SendRPC("SetTeamForPlayer", pV, player, team);
    }

     //PHOTON CALLBACK TO JOIN LOBBY
    void OnJoinedLobby(){
        // A normal lobby join shows the menu and sets a player name if none is set yet. A join
        // that ends a region change clears the flag and refreshes the server list after one second
        // instead.
        if (isChangingRegion == false) {
            mainMenu.OnConnect();
            if(string.IsNullOrEmpty(PhotonNetwork.player.name)) SetupPlayer();
        } else {
            isChangingRegion = false;
            mainMenu.InvokeServerList(1.0f);
        }
        joinInProgress = true;
    } 

    void OnJoinedRoom () {
        // A voice object is created for each room, using the saved volume and push-to-talk key.
        // OnLeftRoom destroys it.
        voiceTrigger = Instantiate(voipPrefab).GetComponent<Dissonance.VoiceBroadcastTrigger>();
        voipComms = voiceTrigger.GetComponent<Dissonance.DissonanceComms>();
        voipComms.audioVolume = AudioManager.voipVolume;
        voiceTrigger.pushToTalkKey = GameMaster.pushToTalkKey;
        // The master client writes the default room properties on joining, which also sets state
        // to "lobby".
        if(PhotonNetwork.isMasterClient) SetDefaultRoomProperties();
        // Only a room still in the lobby opens the room menu. Otherwise joinInProgress stays true
        // and the master's JoinedInProgress RPC catches this client up.
        if((string)GetRoomProperty("state") == "lobby"){
            mainMenu.OnJoinRoom();
            joinInProgress = false;
        }
    }

    void OnLeftRoom(){
        Destroy(voiceTrigger.gameObject);
    }

    [PunRPC]
    private void JoinedInProgress(){
        HandleDestructionOnJoin();
        HandleMoneyBagsOnJoin();
    }

    [PunRPC]
    private void DropPrefab(string prefab, Vector3 pos, Quaternion rot){
        // Only the owner of this manager's view instantiates, so one copy is made. Scene objects
        // belong to the room, not to a player.
        if(pV.isMine){
            PhotonNetwork.InstantiateSceneObject(prefab, pos, rot, 0, null);
        }
    }

    [PunRPC]
    private void DropMoneyBag(string prefab, Vector3 pos, Quaternion rot, object[] data){
        if(pV.isMine){
            GameObject o = PhotonNetwork.InstantiateSceneObject(prefab, pos, rot, 0, data);
            GameMaster.heistGameMode.AddMoneybagToList(o);
        }
    }

    //Loops the Destructable tagged objects and handles the destruction
    private void HandleDestructionOnJoin(){
        GameObject[] _destructables = GameObject.FindGameObjectsWithTag("Destructable");
        for (int i = 0; i < _destructables.Length; i++)
        {           
            // A true room property under an object's key marks it destroyed. The object is
            // destructed and then deleted here to match the room's state.
            if((bool)GetRoomProperty(_destructables[i].GetComponent<DestructableObject>().uniqueKey)){
                _destructables[i].GetComponent<DestructableObject>().Destruct(false);
                _destructables[i].GetComponent<DestructableObject>().Delete();           
            }
        }
    }

    //Loops the MoneyBag tagged objects and handles their existance
    private void HandleMoneyBagsOnJoin(){
        GameObject[] _moneybags = GameObject.FindGameObjectsWithTag("MoneyBag");
        for (int i = 0; i < _moneybags.Length; i++)
        {           
            // A money bag whose key is set to true in the room properties is removed, so the late
            // joiner does not see it.
            if((bool)GetRoomProperty(_moneybags[i].GetComponent<InteractableObject>().uniqueKey)){
              _moneybags[i].GetComponent<InteractableObject>().Remove();           
            }
        }
    }

    public static void SubmitNewChatText(InputField input){
        // Empty input sends nothing. Otherwise the sender's name is prefixed and the box is
        // cleared before the RPC goes out.
        if(input.text != string.Empty){
            string _text = PhotonNetwork.player.name + ": " + input.text + "\n";
            input.text = string.Empty;
            SendRPC("SendChatText", pV, PhotonTargets.All, _text);
        }
    }

    public static void SubmitNewChatText(string _text){
        SendRPC("SendChatText", pV, PhotonTargets.All, _text);
    }

    [PunRPC]
    public void SendChatText(string _text){
        chatText.text += _text;
        // A value of 0 scrolls the chat to the bottom so the newest line shows.
        scrollRect.verticalNormalizedPosition = 0.0f;
        // In game, a hidden chat box is shown when a message arrives.
        if(mainMenu == null && !GameMaster.hud.GetChatBoxActive()){
            GameMaster.hud.ToggleChatBox(false);
            GameMaster.hud.ShowChatBox();
        }
    }

    public static void Remove(){
        Destroy(instance.gameObject);
    }

    public static int GetTickRate(){
        return TICK_RATE;
    }

    public static string GetRoomName(){
        return (string)PhotonNetwork.room.customProperties["n"];
    }

    public static int GetTotalPlayers(){
        return PhotonNetwork.countOfPlayersOnMaster;
    }

    public static bool AmOwner(PhotonView pV){
        // Offline, every view counts as owned, so owner-only code runs locally.
        if(!isOffline) return pV.isMine;
        return true;
    }

    public static int GetPlayerID(){
        if(!isOffline) return PhotonNetwork.player.ID;
        // Offline, the local player always has ID 1.
        return 1;
    }

    public static bool AmInRoom(){
        if(!isOffline)
            return PhotonNetwork.inRoom;
        else
            return true;
    }

    public static Room Room(){
        return PhotonNetwork.room;
    }

    public static string RoomName(){
        if(isOffline) return "Offline Room";
        return PhotonNetwork.room.name;
    }

    public static int GetPing(){
        if(isOffline) return 0;
        return PhotonNetwork.GetPing();
    }

    public static bool IsMasterClient(){
        return PhotonNetwork.isMasterClient;
    }

    public static PhotonPlayer MyPlayer(){
        return PhotonNetwork.player;
    }

    public static GameObject CreateObject(GameObject prefab, Vector3 position, Quaternion rotation){
        // Offline, a plain local Instantiate is used. Online, Photon spawns the prefab by its
        // name, so the prefab must be loadable from Resources.
        if(isOffline)
            return Instantiate(prefab, position, rotation);
        else
            return PhotonNetwork.Instantiate(prefab.name, position, rotation, 0);
    }

    public static GameObject CreateObject(GameObject prefab, Vector3 position, Quaternion rotation, object[] data){
        // Offline, the data array is not passed on to the local copy.
        if(isOffline)
            return Instantiate(prefab, position, rotation);
        else
            return PhotonNetwork.Instantiate(prefab.name, position, rotation, 0, data);
    }

    public static GameObject CreateSceneObject(GameObject prefab, Vector3 position, Quaternion rotation){
        if(isOffline)
            return Instantiate(prefab, position, rotation);
        else
            return PhotonNetwork.InstantiateSceneObject(prefab.name, position, rotation, 0, null);
    }

    public static void DestroyObject(GameObject obj){
        if(isOffline){
            Destroy(obj); return;
        }
        // Online removal goes through the object's PhotonView so every client destroys it.
        PhotonNetwork.Destroy(obj.GetPhotonView());
    }

    public static bool IsUsingVOIP(){
        return voiceTrigger.IsTransmitting;
    }

}
