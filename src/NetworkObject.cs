/*
 * Smooths a target transform across the network. The owner writes its position and rotation, and
 * other clients store them as the correct pose and lerp the target toward it each frame.
 * Serialized fields choose which parts sync, whether only the master client writes, and an
 * optional delay after which syncing turns off.
 */
using UnityEngine;

public class NetworkObject : Photon.MonoBehaviour {
    public Transform target;
    [SerializeField]
    protected bool masterOnly;
    [SerializeField]
    private bool syncPosition = true;
    [SerializeField]
    private bool syncRotation = true;
    [SerializeField]
    private float timeToDisable;
    private Vector3 correctPosition;
    private Quaternion correctRotation;

    protected void Start () {
        if(target != null){
            // Seeding the correct pose with the current one keeps non-owners from lerping toward
            // the origin before the first update arrives.
            correctPosition = target.position;
            correctRotation = target.rotation;
        }

        if(timeToDisable > 0.0f)
            Invoke("Disable", timeToDisable);
        
        if(NetworkManager.isOffline){
            this.enabled = false;
            GetComponent<PhotonView>().enabled = false;
         } 
	}

    private void Disable(){
        GetComponent<PhotonView>().enabled = false;
        this.enabled = false;
    }
	
	protected void Update () {
        // Rechecked every frame, so a switch to offline also stops syncing.
        if(NetworkManager.isOffline){
            this.enabled = false;
            GetComponent<PhotonView>().enabled = false;
        } 
        if(!photonView.isMine && target != null){
            // With a factor of deltaTime*10, at 60 fps the target covers about a sixth of the
            // remaining distance each frame, so it approaches the received pose without snapping.
            if(syncPosition) target.position = Vector3.Lerp(target.position, correctPosition, Time.deltaTime * 10.0f);
            if(syncRotation) target.rotation = Quaternion.Lerp(target.rotation, correctRotation, Time.deltaTime * 10.0f);
        }
	}

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if(target != null){
            if(stream.isWriting){
                if(masterOnly && !PhotonNetwork.isMasterClient) return;
                // Position is written before rotation and read back in the same order, so the sync
                // flags must match on sender and receiver.
                if(syncPosition) stream.SendNext(target.position);
                if(syncRotation) stream.SendNext(target.rotation);
            }
            if(stream.isReading){
                if(syncPosition) correctPosition = (Vector3)stream.ReceiveNext();
                if(syncRotation) correctRotation = (Quaternion)stream.ReceiveNext();
            }
        }
    }
}
