/*
 * Keeps the round timer in step across clients: the owner writes the game mode's minutes and
 * seconds left, and receivers apply them in the same order. When offline, the component disables
 * itself and its PhotonView.
 */
using UnityEngine;

public class NetworkGameMode : MonoBehaviour {

    private GameMode gameMode;
  
    void Start () {
        gameMode = GetComponent<GameMode>();
        if(NetworkManager.isOffline){
            this.enabled = false;
            GetComponent<PhotonView>().enabled = false;
        }
    }
	
	void Update () {
	
	}

    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if(stream.isWriting){
            stream.SendNext(gameMode.GetMinutesLeft());
            stream.SendNext(gameMode.GetSecondsLeft());
        }
        if(stream.isReading){
            gameMode.SetMinutesLeft((float)stream.ReceiveNext());
            gameMode.SetSecondsLeft((float)stream.ReceiveNext());
        }
    }
}
