// Stand-in for Photon PUN classic (game server and its client): a loopback server inside the process, one local client.

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using ExitGames.Client.Photon;
public class PunRPC : System.Attribute { }
public class PhotonView : MonoBehaviour {
	public int viewID, ownerId;
	public object[] instantiationData { get; set; }
	internal bool instantiated;
	public static PhotonView Find(int viewID) { return System.Array.Find(FindObjectsOfType<PhotonView>(), v => v.viewID == viewID); }
	public PhotonPlayer owner { get { return PhotonNetwork.Find(ownerId); } }
	// Owned by the local player, or by no one in the room (scene objects, left owners) while we are the master client.
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || PhotonNetwork.Find(ownerId) == null && PhotonNetwork.isMasterClient; } }
	void Awake() { if (viewID == 0) viewID = ++PhotonNetwork.sceneViews; }
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, null, parameters); }
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { PhotonNetwork.RPC(this, methodName, null, targetPlayer, parameters); }
}
public static class Extensions { public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); } }
public class PhotonPlayer {
	public int ID { get; internal set; }
	public string NickName { get; set; } = "";
	public string name { get { return NickName; } set { NickName = value; } }
	public Hashtable CustomProperties { get; } = new Hashtable();
	public Hashtable customProperties { get { return CustomProperties; } }
	/// <summary>
	/// Merges into the local table only. In a room, PUN sends the change to the server and then
	/// calls OnPhotonPlayerPropertiesChanged, which this stub never broadcasts.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) { PhotonNetwork.Merge(CustomProperties, propertiesToSet); }
}
public class NetworkingPeer { public CloudRegionCode CloudRegion { get; internal set; } }
public static class PhotonNetwork {
	public static PhotonPlayer player { get; private set; }
	public static Room room { get; private set; }
	public static bool inRoom { get { return room != null; } }
	public static bool isMasterClient { get { return room != null && room.masterId == player.ID; } }
	public static PhotonPlayer[] playerList { get { return room != null ? room.players.ToArray() : new[] { player }; } }
	/// <summary>
	/// Gives 1 while in the lobby and 0 otherwise, whereas PUN reports how many players are on the
	/// master server.
	/// </summary>
	public static int countOfPlayersOnMaster { get { return lobby ? 1 : 0; } }
	public static int sendRate, sendRateOnSerialize;
	public static bool automaticallySyncScene, CrcCheckEnabled;
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	/// <summary>
	/// Seconds on this process's clock since the last ResetStandIn, whereas PUN's time follows the
	/// server clock shared by everyone in the room.
	/// </summary>
	public static double time { get { return clock.Elapsed.TotalSeconds; } }
	// The round trip: the loopback server's time to handle the last request.
	public static int GetPing() { return ping; }
	static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();
	static readonly List<System.Action> replies = new List<System.Action>();
	static readonly List<GameObject> instantiated = new List<GameObject>();
	static List<Room> rooms;
	static bool online, lobby;
	static int ping, lastView;
	internal static int sceneViews;
	static PhotonNetwork() { ResetStandIn(); }
	/// <summary>Called by Host.Reset: disconnected, no rooms but those of PHOTON_ROOMS, no buffered RPCs.</summary>
	internal static void ResetStandIn() {
		Host.BeforeFrame -= Deliver; Host.BeforeFrame += Deliver;
		player = new PhotonPlayer { ID = -1 }; room = null; rooms = new List<Room>(); replies.Clear(); instantiated.Clear();
		online = lobby = false; ping = lastView = sceneViews = 0; clock.Restart(); networkingPeer.CloudRegion = CloudRegionCode.none;
		sendRate = 20; sendRateOnSerialize = 10; automaticallySyncScene = CrcCheckEnabled = false;
	}
	// Replies reach the client at the start of a later frame, as its network dispatch does.
	static void Reply(long sent, System.Action a) { ping = (int)(clock.ElapsedMilliseconds - sent); replies.Add(a); }
	static void Deliver() {
		List<System.Action> now = new List<System.Action>(replies); replies.Clear();
		foreach (System.Action a in now) try { a(); } catch (System.Exception e) { Host.Log.Add("Exception: " + e.GetType().Name + ": " + e.Message); }
	}
	internal static void Merge(Hashtable to, Hashtable from) { foreach (KeyValuePair<object, object> p in from) if (p.Value == null) to.Remove(p.Key); else to[p.Key] = p.Value; }
	internal static PhotonPlayer Find(int id) { return System.Array.Find(playerList, p => p.ID == id); }

	/// <summary>
	/// The game version is ignored and the region is always us, whereas PUN takes its app id and
	/// region from its server settings.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion) { return Connect(CloudRegionCode.us); }
	/// <summary>
	/// Address, port, app id and version are all ignored, and the region reads none.
	/// </summary>
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return Connect(CloudRegionCode.none); }
	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) { return Connect(region); }
	static bool Connect(CloudRegionCode region) {
		if (online) { Debug.LogWarning("Connect failed: can only connect while disconnected."); return false; }
		long t = clock.ElapsedMilliseconds;
		online = true; rooms = ReadRooms();
		// Only OnJoinedLobby is broadcast. PUN first calls OnConnectedToPhoton, and with its
		// automatic lobby join turned off it calls OnConnectedToMaster instead of joining the
		// lobby.
		Reply(t, () => { networkingPeer.CloudRegion = region; lobby = true; Host.Broadcast("OnJoinedLobby"); });
		return true;
	}
	public static void Disconnect() {
		if (!online) { Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed."); return; }
		long t = clock.ElapsedMilliseconds;
		Room r = room; online = lobby = false;
		if (r != null) Quit(r);
		Reply(t, () => { if (r != null) { LeftRoom(); Host.Broadcast("OnLeftRoom"); } Host.Broadcast("OnDisconnectedFromPhoton"); });
	}
	// Rooms hosted by other players, one a line: name;display name;public;password;players;open. The fields go under the
	// keys the game's hosts list their rooms by ("n", "pu", "pa"); a host keeps its room open while in its lobby.
	static List<Room> ReadRooms() {
		List<Room> list = new List<Room>();
		string file = System.Environment.GetEnvironmentVariable("PHOTON_ROOMS");
		if (string.IsNullOrEmpty(file) || !System.IO.File.Exists(file)) return list;
		foreach (string line in System.IO.File.ReadAllLines(file)) {
			string[] f = line.Split(';');
			if (f.Length < 6 || list.Exists(x => x.Name == f[0])) continue;
			bool open = Flag(f[5]);
			Room r = new Room(f[0], new RoomOptions { IsOpen = open, MaxPlayers = 5, CustomRoomPropertiesForLobby = new[] { "n", "pu", "pa" },
				CustomRoomProperties = new Hashtable { { "n", f[1] }, { "pu", Flag(f[2]) }, { "pa", f[3] }, { "state", open ? "lobby" : "game" } } });
			int.TryParse(f[4], out int n);
			for (int i = 0; i < n; i++) r.Enter(new PhotonPlayer { ID = ++r.lastId });
			r.masterId = n > 0 ? 1 : 0;
			list.Add(r);
		}
		return list;
	}
	static bool Flag(string s) { s = s.Trim().ToLowerInvariant(); return s == "true" || s == "1"; }
	public static RoomInfo[] GetRoomList() { return lobby ? rooms.ConvertAll(r => r.Listing()).ToArray() : new RoomInfo[0]; }
	static bool OnMaster(string op) {
		if (!lobby) Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return lobby;
	}
	static void Failed(long t, string callback, short code, string message) {
		Reply(t, () => { lobby = true; Host.Broadcast(callback, (object)new object[] { code, message }); });
	}
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!OnMaster("CreateRoom")) return false;
		long t = clock.ElapsedMilliseconds;
		string name = roomName ?? System.Guid.NewGuid().ToString();
		lobby = false;
		if (rooms.Exists(x => x.Name == name)) { Failed(t, "OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return true; }
		Room r = new Room(name, roomOptions ?? new RoomOptions());
		rooms.Add(r); r.masterId = ++r.lastId; r.Enter(player);
		Reply(t, () => Entered(r, 1, true));
		return true;
	}
	public static bool JoinRoom(string roomName) {
		if (!OnMaster("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
		long t = clock.ElapsedMilliseconds;
		Room r = rooms.Find(x => x.Name == roomName);
		lobby = false;
		if (r == null) Failed(t, "OnPhotonJoinRoomFailed", 32758, "Game does not exist");
		else if (!r.open) Failed(t, "OnPhotonJoinRoomFailed", 32764, "Game closed");
		else if (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) Failed(t, "OnPhotonJoinRoomFailed", 32765, "Game full");
		else {
			int id = ++r.lastId;
			if (r.PlayerCount == 0) r.masterId = id;
			r.Enter(player);
			Reply(t, () => Entered(r, id, false));
		}
		return true;
	}
	static void Entered(Room r, int id, bool created) {
		player.ID = id; room = r;
		if (created) Host.Broadcast("OnCreatedRoom");
		Host.Broadcast("OnJoinedRoom");
	}
	public static bool LeaveRoom() {
		if (room == null || !room.players.Contains(player)) { Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one."); return false; }
		long t = clock.ElapsedMilliseconds;
		Quit(room);
		// The client goes back to the master server and, a frame later, into the lobby again.
		Reply(t, () => { LeftRoom(); Host.Broadcast("OnLeftRoom"); Reply(t, () => { lobby = true; Host.Broadcast("OnJoinedLobby"); }); });
		return true;
	}
	static void Quit(Room r) {
		r.Leave(player);
		if (r.PlayerCount == 0) rooms.Remove(r);
		else if (r.masterId == player.ID) r.masterId = r.players[0].ID;
	}
	// Leaving cleans up every network-instantiated object.
	static void LeftRoom() {
		foreach (GameObject g in instantiated) if (g != null) Object.Destroy(g);
		instantiated.Clear(); room = null; player.ID = -1;
	}
	public static void LoadLevel(string levelName) {
		if (automaticallySyncScene && isMasterClient) room.SetCustomProperties(new Hashtable { { "curScn", levelName } });
		SceneManager.LoadScene(levelName);
	}

	/// <summary>
	/// group is ignored here, whereas PUN uses it as the interest group that the object's updates
	/// go to.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) { return Spawn(prefabName, position, rotation, player.ID, data); }
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) {
		if (isMasterClient) return Spawn(prefabName, position, rotation, 0, data);
		Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
		return null;
	}
	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, object[] data) {
		GameObject prefab = room == null ? null : Resources.Load<GameObject>(prefabName);
		PhotonView[] pvs = prefab == null ? new PhotonView[0] : prefab.GetComponentsInChildren<PhotonView>(true);
		if (pvs.Length == 0) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + (room == null ? ". Client should be in a room." : prefab == null ? ". Verify the Prefab is in a Resources folder." : ". Prefab must have a PhotonView component."));
			return null;
		}
		// The prefab's views get the new ids, owner and data while it is copied, so the copy has them from Awake on.
		int[] keep = new int[pvs.Length];
		for (int i = 0; i < pvs.Length; i++) { keep[i] = pvs[i].viewID; pvs[i].viewID = owner * 1000 + (owner == 0 ? ++sceneViews : ++lastView); pvs[i].ownerId = owner; pvs[i].instantiationData = data; pvs[i].instantiated = true; }
		GameObject go = Object.Instantiate(prefab, position, rotation);
		for (int i = 0; i < pvs.Length; i++) { pvs[i].viewID = keep[i]; pvs[i].ownerId = 0; pvs[i].instantiationData = null; pvs[i].instantiated = false; }
		instantiated.Add(go);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player, time, go.GetComponent<PhotonView>()), SendMessageOptions.DontRequireReceiver);
		return go;
	}
	public static void Destroy(PhotonView targetView) {
		if (targetView == null) Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
		else Destroy(targetView.gameObject);
	}
	public static void Destroy(GameObject targetGo) {
		PhotonView[] pvs = targetGo == null ? new PhotonView[0] : targetGo.GetComponentsInChildren<PhotonView>(true);
		if (pvs.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because it's null or has no PhotonView components."); return; }
		if (room != null && !(pvs[0].isMine && pvs[0].instantiated)) { Debug.LogError("Failed to 'network-remove' GameObject " + targetGo.name + ": not its owner, or not network-instantiated."); return; }
		if (room != null) room.buffer.RemoveAll(r => System.Array.Exists(pvs, v => ReferenceEquals(v, r.view)));
		instantiated.Remove(targetGo);
		Object.Destroy(targetGo);
	}
	public static void RemoveRPCs(PhotonPlayer targetPlayer) {
		if (room == null) return;
		if (targetPlayer != player && !isMasterClient) Debug.LogError("Error; Only the MasterClient can call RemoveRPCs for other players.");
		else room.buffer.RemoveAll(r => r.sender == targetPlayer.ID);
	}
	public static void RemoveRPCs(PhotonView targetPhotonView) {
		if (room == null) return;
		if (targetPhotonView.ownerId != player.ID && !isMasterClient) Debug.LogError("Cannot remove cached RPCs on a PhotonView thats not ours!");
		else room.buffer.RemoveAll(r => ReferenceEquals(r.view, targetPhotonView));
	}
	// target null: to one player. Buffered ones stay in the room's cache for later joiners; only the local client is here.
	internal static void RPC(PhotonView view, string method, PhotonTargets? target, PhotonPlayer to, object[] args) {
		if (!online) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return; }
		if (room == null) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + method + "\" gets executed locally only, if at all."); return; }
		args = args ?? new object[0];
		if (target is PhotonTargets.AllBuffered or PhotonTargets.OthersBuffered or PhotonTargets.AllBufferedViaServer) room.buffer.Add((player.ID, view, method, args));
		// The local client is the only receiver. Others and OthersBuffered run nowhere, and an RPC
		// for one player runs only when that player is the local one, even in rooms listed with
		// other players; PUN would deliver these to the other clients.
		if (target == null ? to == player : target is PhotonTargets.All or PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient && isMasterClient) Execute(view, method, args);
		else if (target is PhotonTargets.AllViaServer or PhotonTargets.AllBufferedViaServer) Reply(clock.ElapsedMilliseconds, () => Execute(view, method, args));
	}
	// Every [PunRPC] method of that name on the view's components whose parameters take the arguments (plus a PhotonMessageInfo).
	static void Execute(PhotonView view, string method, object[] args) {
		if (view == null) { Debug.LogWarning("Received RPC \"" + method + "\" for a PhotonView that does not exist!"); return; }
		int found = 0, calls = 0;
		foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
			foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
				if (m.Name != method || !m.IsDefined(typeof(PunRPC), false)) continue;
				found++;
				ParameterInfo[] ps = m.GetParameters();
				bool info = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
				if (ps.Length != args.Length && !info) continue;
				bool fit = true;
				for (int i = 0; i < args.Length; i++) fit &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (!fit) continue;
				object[] call = args;
				if (info) { call = new object[ps.Length]; args.CopyTo(call, 0); call[args.Length] = new PhotonMessageInfo(player, time, view); }
				calls++;
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, call, null);
			}
		if (calls == 0) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] property" + (found > 0 ? " that takes " + args.Length + " argument(s)" : "") + "!");
	}
}
public class PhotonStream {
	readonly bool write;
	readonly List<object> data;
	int next;
	public PhotonStream(bool write, object[] incomingData) { this.write = write; data = new List<object>(incomingData ?? new object[0]); }
	public bool isWriting { get { return write; } }
	public bool isReading { get { return !write; } }
	public void SendNext(object obj) { if (write) data.Add(obj); else Debug.LogError("Error: you cannot write/send to a stream that you are reading from!"); }
	public object ReceiveNext() {
		if (!write) return data[next++];
		Debug.LogError("Error: you cannot read this stream that you are writing!");
		return null;
	}
	public object[] ToArray() { return data.ToArray(); }
}
public struct PhotonMessageInfo {
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;
	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; this.timestamp = timestamp; photonView = view; }
}
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
public class RoomOptions {
	public bool IsOpen = true;
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}
public class RoomInfo {
	internal RoomInfo(string name, Hashtable properties, int maxPlayers, bool open) {
		Name = name; MaxPlayers = maxPlayers; this.open = open;
		if (properties != null) PhotonNetwork.Merge(CustomProperties, properties);
	}
	public string Name { get; private set; }
	public string name { get { return Name; } }
	public Hashtable CustomProperties { get; } = new Hashtable();
	public Hashtable customProperties { get { return CustomProperties; } }
	public int PlayerCount { get; internal set; }
	public int playerCount { get { return PlayerCount; } }
	public int MaxPlayers { get; internal set; }
	public bool open { get; internal set; }
}
public class Room : RoomInfo {
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly List<(int sender, PhotonView view, string method, object[] args)> buffer = new List<(int sender, PhotonView view, string method, object[] args)>();
	internal readonly string[] lobbyKeys;
	internal int masterId, lastId;
	internal Room(string name, RoomOptions o) : base(name, o.CustomRoomProperties, o.MaxPlayers, o.IsOpen) { lobbyKeys = o.CustomRoomPropertiesForLobby ?? new string[0]; }
	public int maxPlayers { get { return MaxPlayers; } set { MaxPlayers = value; } }
	/// <summary>
	/// Merges locally at once. PUN sends the change through the server and then calls
	/// OnPhotonCustomRoomPropertiesChanged on the clients, which this stub never broadcasts.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet) { PhotonNetwork.Merge(CustomProperties, propertiesToSet); }
	internal void Enter(PhotonPlayer p) { players.Add(p); PlayerCount = players.Count; }
	internal void Leave(PhotonPlayer p) { players.Remove(p); PlayerCount = players.Count; }
	// What the lobby lists: the room with only its lobby properties.
	internal RoomInfo Listing() {
		Hashtable h = new Hashtable();
		foreach (string k in lobbyKeys) if (CustomProperties.ContainsKey(k)) h[k] = CustomProperties[k];
		return new RoomInfo(Name, h, MaxPlayers, open) { PlayerCount = PlayerCount };
	}
}
public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, ru, rue, none }
namespace Photon { public class MonoBehaviour : UnityEngine.MonoBehaviour { public PhotonView photonView { get { return GetComponent<PhotonView>(); } } } }
namespace ExitGames.Client.Photon {
	// A missing key reads null.
	public class Hashtable : System.Collections.Generic.Dictionary<object, object> {
		public new object this[object key] { get { object v; TryGetValue(key, out v); return v; } set { base[key] = value; } }
	}
}
