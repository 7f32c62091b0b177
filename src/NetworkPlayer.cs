using UnityEngine;

[RequireComponent(typeof(Player))]
public class NetworkPlayer : NetworkObject
{
    /// <summary>
    /// Gates sending, reading and applying, so the seven animator values are read from the stream
    /// only when this flag is set locally.
    /// </summary>
    [SerializeField] private bool syncAnimator = true;

    /// <summary>
    /// On the owning client these hold the animator's current values; on other clients they hold
    /// the last values received.
    /// </summary>
    private float speed, crouched, direction, strafe;
    private bool inAir, strafing, crouching;

    private Player player;

    private void Start()
    {
        base.Start();
        speed = 0;
        crouched = 0;
        inAir = false;

        player = GetComponent<Player>();
    }

    private void Update()
    {
        // Non-owners with a target apply the received values to their animator, while the owner,
        // or any object without a target, copies its own animator into the fields for the next
        // send.
        if (!photonView.isMine && target != null)
        {
            ProcessData();
        }
        else
        {
            SetData();
        }
        base.Update();
    }

    private void ProcessData()
    {
        if (syncAnimator)
        {
            // The floats move a tenth of a second's worth towards the received values each frame.
            player.GetAnimator().SetFloat("speed", Mathf.Lerp(player.GetAnimator().GetFloat("speed"), speed, Time.deltaTime * 10f));
            // At 60 frames per second the factor is about 0.167, so a parameter at 0 heading for 1
            // reaches about 0.167 after one frame.
            player.GetAnimator().SetFloat("strafe", Mathf.Lerp(player.GetAnimator().GetFloat("strafe"), strafe, Time.deltaTime * 10f));
            player.GetAnimator().SetFloat("direction", Mathf.Lerp(player.GetAnimator().GetFloat("direction"), direction, Time.deltaTime * 10f));
            player.GetAnimator().SetFloat("crouched", Mathf.Lerp(player.GetAnimator().GetFloat("crouched"), crouched, Time.deltaTime * 10f));
            // The flags switch at once, without smoothing.
            player.GetAnimator().SetBool("inAir", inAir);
            player.GetAnimator().SetBool("isStrafing", strafing);
            player.GetAnimator().SetBool("isCrouching", crouching);
        }
    }

    private void SetData()
    {
        // Runs every frame, so the serialize callback always sends the animator's latest state.
        speed = player.GetAnimator().GetFloat("speed");
        strafe = player.GetAnimator().GetFloat("strafe");
        direction = player.GetAnimator().GetFloat("direction");
        crouched = player.GetAnimator().GetFloat("crouched");
        inAir = player.GetAnimator().GetBool("inAir");
        strafing = player.GetAnimator().GetBool("isStrafing");
        crouching = player.GetAnimator().GetBool("isCrouching");
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (target != null)
        {
            if (stream.isWriting) //If the current player is sending data
            {
                if (masterOnly && !PhotonNetwork.isMasterClient) //If sending is limited to the master client and this player is not the master client
                {
                    // Returning here also skips the base serialize call below.
                    return;
                }
                if (syncAnimator) //If the syncAnimator option is turned on
                {
                    // The order of these seven writes, four floats then three bools, must match
                    // the order of the reads below, or the casts there receive the wrong types.
                    stream.SendNext(speed);
                    stream.SendNext(strafe);
                    stream.SendNext(direction);
                    stream.SendNext(crouched);
                    stream.SendNext(inAir);
                    stream.SendNext(strafing);
                    stream.SendNext(crouching);
                }
            }

            if (stream.isReading && syncAnimator) //If the current player is reading data
            {
                speed = (float)stream.ReceiveNext();
                strafe = (float)stream.ReceiveNext(); 
                direction = (float)stream.ReceiveNext();
                crouched = (float)stream.ReceiveNext();
                inAir = (bool)stream.ReceiveNext();
                strafing = (bool)stream.ReceiveNext();
                crouching = (bool)stream.ReceiveNext();
            }
        }
        // Base data goes after these seven values, and is handled even when there is no target.
        base.OnPhotonSerializeView(stream, info);
    }
}
