/*
 * Mirrors a gun holder's animator speed and sprint state across the network, on top of
 * NetworkObject's transform sync. Each frame the owner copies animator values into fields, and the
 * serialize callback sends them. Other clients store the received values and ease their own
 * animator toward them.
 */
using UnityEngine;

public class NetworkGunHolder : NetworkObject {
    private float speed;
    private bool swap;
    private bool sprinting;
    private Animator animator; 
    [SerializeField]
    private bool syncAnimator = true;
  
	protected new void Start () {
        base.Start();
        speed = 0.0f;
        sprinting = false;
        swap = false;
        animator = GetComponent<Animator>();
	}
	
	protected new void Update () {
        if (!photonView.isMine && target != null)
            ProcessData();
        else if(photonView.isMine)
            SetData();
        base.Update();
	}

    private void ProcessData(){
        if(syncAnimator){
            // A lerp factor of deltaTime*10 smooths speed between network updates instead of
            // jumping. At 60 fps about a sixth of the remaining gap closes each frame.
            animator.SetFloat("speed", Mathf.Lerp(animator.GetFloat("speed"), speed, Time.deltaTime * 10.0f));
            animator.SetBool("sprinting", sprinting);
        }
    }

    private void SetData(){
        speed = animator.GetFloat("speed");
        sprinting = animator.GetBool("sprinting");
    }

    private new void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if(target != null){
            if(stream.isWriting && syncAnimator){
                // The three values are read back in the order they are written, and only when
                // syncAnimator is on at both ends, before the base class handles the transform.
                stream.SendNext(speed);
                stream.SendNext(sprinting);
                stream.SendNext(swap);
            }
            if(stream.isReading && syncAnimator){
                speed = (float)stream.ReceiveNext();
                sprinting = (bool)stream.ReceiveNext();
                swap = (bool)stream.ReceiveNext();
            }
        }
        base.OnPhotonSerializeView(stream, info);
    }


}
