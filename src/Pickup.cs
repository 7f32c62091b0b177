using UnityEngine;
using XInputDotNetPure;
public class Pickup : MonoBehaviour
{

    public enum PickupType
    {
        Gun,
        Equipment
    }
    public PickupType pickupType;//Tag assigned to our collectible
    public string gunType;//Tag assigned to our gun type
    public Player collisionPlayer;//player to check inventory when action button pressed
    public int bulletsLeft; //bullets this gun has left
    public int magsLeft;//mags left in the inventory
    public ActionTextCreator actionText;
    public bool movable = true;
    bool colliding;
    GamePadState gamePadState;
    GamePadState prevGamePadState;

    void Start()
    {
        // Child order matters: child 1 must carry ActionTextCreator, and Remove and Restore switch
        // children 0 and 1.
        actionText = transform.GetChild(1).GetComponent<ActionTextCreator>();
    }
    //Remove gun
    public void Remove()
    {
        // Disabling stops Update, but trigger messages still reach a disabled script, hence the
        // enabled checks in the trigger handlers.
        enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        //If this is a gun dropped by enemy, destroy it instead of keeping it enabled/disabled.
        if (transform.gameObject.tag == "DropPickup")
        {
            // Drop pickups are destroyed, so Restore cannot be used on them afterwards.
            Destroy(transform.gameObject);
        }
    }
    //Restore this gun from removal
    public void Restore()
    {
        enabled = true;
        // Non-movable pickups stay kinematic after Restore.
        GetComponent<Rigidbody>().isKinematic = !movable;
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);
    }
    void PickupAction()
    {
        if (pickupType == PickupType.Gun)
        {
            collisionPlayer.GetInventory().PickupGun(gunType, bulletsLeft, magsLeft);//Pickup this gun for player
        }
        if (pickupType == PickupType.Equipment)
        {
            // Picking up the grenade type already held changes nothing, but the pickup is still
            // removed.
            if (!(collisionPlayer.GetEquipment().GetGrenadeType() == gunType))
            {
                //Replace grenade with new one
                collisionPlayer.GetEquipment().SetGrenadeType(gunType);
            }
        }
    }
    void Update()
    {
        if (colliding)
        {
            //Check for this player's input
            if (collisionPlayer != null)
            {
                // The previous state is kept so X only fires on the frame it goes from Released to
                // Pressed, not while held.
                prevGamePadState = gamePadState;
                gamePadState = GamePad.GetState(collisionPlayer.playerIndex);
            }
            bool canAction = true;
            if (collisionPlayer.GetEquipment().IsHoldingMoneyBag()) { canAction = false; }
            // A full inventory also blocks equipment pickups, since the same check applies to both
            // types.
            if (!(collisionPlayer.GetInventory().CanPickupGun()) || collisionPlayer.GetEquipment().IsPerformingAction()) { canAction = false; }
            if (canAction)
            {
                //Wait for our player to press the action key ( action key on keyboard, X on controller )
                if (Input.GetKeyDown(GameMaster.actionKey) || (gamePadState.Buttons.X == ButtonState.Pressed && prevGamePadState.Buttons.X == ButtonState.Released))
                {
                    // Only the pickup the player last aimed at responds, so overlapping pickups do
                    // not all collect on one press.
                    if (collisionPlayer.objectToGrab == this.gameObject)
                    {
                        ToggleActionText(false);
                        PickupAction();
                        Remove();
                    }

                }
            }


        }
    }
    void ToggleActionText(bool toggle)
    {
        actionText.Toggle(toggle);
        if (!toggle)
        {
            actionText.SetCollisionPlayer(null, false);
        }
        else
        {
            actionText.SetCollisionPlayer(collisionPlayer, true);
        }

    }
    void OnTriggerEnter(Collider col)
    {
        //If it is a player
        if (col.gameObject.GetComponent<Player>() != null)
        {
            //Check if this pickup is enabled and that we have authority over that player in the network
            if (enabled && (NetworkManager.AmOwner(col.gameObject.GetComponent<Player>().pV)))
            {
                TurnPlayerCollisionOn(col.gameObject.GetComponent<Player>());
                ToggleActionText(true);
            }
        }
    }
    void OnTriggerStay(Collider col)
    {
        //If it is a player
        if (col.gameObject.GetComponent<Player>() != null)
        {
            //Check if this pickup is enabled and that we have authority over that player in the network
            if (enabled && (NetworkManager.AmOwner(col.gameObject.GetComponent<Player>().pV)))
            {
                // Claims the pickup once the player looks at it, and reclaims focus when the
                // player's objectToGrab has moved to another pickup and back onto this one.
                if (!colliding || collisionPlayer.objectToGrab != this.gameObject)
                {
                    TurnPlayerCollisionOn(col.gameObject.GetComponent<Player>());
                    ToggleActionText(true);
                }
            }
        }
    }
    void OnTriggerExit(Collider col)
    {
        //If it is a player
        if (col.gameObject.GetComponent<Player>() != null)
        {
            //Check that we have authority over that player in the network
            if (NetworkManager.AmOwner(col.gameObject.GetComponent<Player>().pV))
            {
                ToggleActionText(false);
                // Cleared on exit, so OnTriggerStay claims the pickup again on the next overlap.
                colliding = false;
            }
        }
    }
    public void TurnPlayerCollisionOn(Player player)
    {
        Debug.DrawRay(player.GetFPSCam().transform.position, player.GetFPSCam().transform.forward);
        RaycastHit hit;
        // Claims the pickup only when the camera ray hits something on the pickup's layer; setting
        // objectToGrab hands focus away from any other pickup.
        if (Physics.Raycast(player.GetFPSCam().transform.position, player.GetFPSCam().transform.forward, out hit, Mathf.Infinity, 1 << gameObject.layer))
        {
            collisionPlayer = player;
            collisionPlayer.objectToGrab = this.gameObject;
            colliding = true;
        }
    }
}
