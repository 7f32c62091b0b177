// Stand-in for Photon PUN classic (game server and its client): a loopback server inside the process, one local client.
using UnityEngine;
public class PunRPC : System.Attribute { }
public class PhotonView : MonoBehaviour { }
public class PhotonPlayer { }
public static class PhotonNetwork {
	/// <summary>Called by Host.Reset: disconnected, no rooms but those of PHOTON_ROOMS, no buffered RPCs.</summary>
	internal static void ResetStandIn() { }
}
public class PhotonStream { }
public struct PhotonMessageInfo { }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public class Room { }
public class RoomInfo { }
public enum CloudRegionCode { eu, us, asia, jp, au, usw, sa, cae, kr, @in, ru, rue, none }
namespace Photon { public class MonoBehaviour : UnityEngine.MonoBehaviour { } }
namespace ExitGames.Client.Photon { public class Hashtable : System.Collections.Generic.Dictionary<object, object> { } }
