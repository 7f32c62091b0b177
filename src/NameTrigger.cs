/*
 * Shows a player's name above them as a 3D text label that appears only for the local human
 * player, while they stand in its trigger and have a clear line of sight. The client that owns the
 * parent Player sends the name once in Start, buffered so players who join later also receive it.
 * The trigger callbacks record the watching player and switch the label on or off, and Update
 * turns the label to face that player's camera.
 */
using UnityEngine;

public class NameTrigger : MonoBehaviour {


    private Player player;
    private MeshRenderer mesh;
    private Player lookAtPlayer;
    private bool colliding;

    void Awake() {
        // The trigger sits on a child of the Player object, so the owning Player is read from the
        // parent transform.
        player = transform.parent.GetComponent<Player>();
        mesh = GetComponent<MeshRenderer>();
    }

	void Start () {
        // Only the owning client sends the name: bots send their stored username, humans send
        // their network name.
        if(NetworkManager.AmOwner(player.pV) && !player.IsBot()){
            RPC_SendName(PhotonNetwork.player.name);
        }else if(NetworkManager.AmOwner(player.pV) && player.IsBot()){
            RPC_SendName(player.username);
        }
	}

    [PunRPC]
    void SendName(string _name){
        GetComponent<TextMesh>().text = _name;
    }
    void RPC_SendName(string _name){
        if(NetworkManager.isOffline)
            SendName(_name);
        else
            NetworkManager.SendRPC("SendName", GetComponent<PhotonView>(), PhotonTargets.AllBuffered, _name);
    }

	void Update () {
        if(colliding && lookAtPlayer != null){
            Vector3 dir = lookAtPlayer.transform.position - transform.position;
            dir.x = dir.z = 0.0f;
            transform.LookAt(dir);
            transform.Rotate(0.0f, 180.0f, 0.0f);
            // Copying the viewer's camera rotation makes the label face the same way the camera
            // looks, so the text reads front-on.
            transform.rotation = lookAtPlayer.GetFPSCam().transform.rotation;
        }else if(lookAtPlayer == null){
            colliding = false;
            mesh.enabled = false;
        }
	}

    void OnTriggerStay(Collider col){
        if (!GameMaster.hud.gameObject.activeInHierarchy) return;
        Player col_player = col.gameObject.GetComponent<Player>();
        // Layer mask 1 tests only the Default layer, between points 2.5 units up on both objects.
        // A hit means the view is blocked, so the label stays hidden. The !colliding check keeps
        // the first viewer until they leave.
        if(col_player != null && NetworkManager.AmOwner(col_player.pV) && !col_player.IsBot() &&
            !Physics.Linecast(transform.position + transform.up * 2.5f, col_player.transform.position + col_player.transform.up * 2.5f, 1) && !colliding){
            lookAtPlayer = col_player;
            colliding = true;
            mesh.enabled = true;         
        }      
    }

    void OnTriggerExit(Collider col){
        Player col_player = col.gameObject.GetComponent<Player>();
        if(col_player != null && NetworkManager.AmOwner(col_player.pV) && !col_player.IsBot()){
            colliding = false;
            mesh.enabled = false;
        }
    }
}
