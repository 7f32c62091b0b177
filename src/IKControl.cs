/*
 * Aims and poses the character's arms and head. Each Update, unless legacy mode is set, the Final
 * IK AimIK solver aims at a point 10 units in front of the player's first-person camera. The arms
 * follow their LimbIK solvers, whose targets come from SetIKLeft, SetIKRight and SetAimIK and
 * whose weights are switched by ToggleIKLeft and ToggleIKRight. In legacy mode, OnAnimatorIK feeds
 * the hand, elbow and look-at targets to the Animator instead. Start saves the first targets, and
 * ResetIK puts them back.
 */
using RootMotion.FinalIK;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class IKControl : MonoBehaviour
{
    private Animator anim;
    private Player player;
    private AimIK aimIK;

    public LimbIK leftArmIK;
    public LimbIK rightArmIK;

    public Transform leftHandRoot;
    public Transform rightHandRoot;

    public HandPoser leftHandPoser;
    public HandPoser rightHandPoser;

    public bool ikActive;
    public bool useLegacyIK;
    public bool leftIkActive;
    public bool rightIkActive;
    /// <summary>
    /// Weight for Animator layer 1. Start sets that layer to 0, and OnAnimatorIK applies this value
    /// once IK is active.
    /// </summary>
    public float layerWeight;

    public Transform leftIKTarget;
    public Transform rightIKTarget;
    public Transform leftElbow;
    public Transform rightElbow;
    public Transform aimTransform;

    private Transform defaultIKLeft;
    private Transform defaultIKRight;
    private Transform defaultLeftElbow;
    private Transform defaultRightElbow;
    private Transform defaultLookObj;

    /// <summary>
    /// Blend for the aim solve and the legacy IK goals; 0 or less skips aiming entirely.
    /// </summary>
    public float ikWeight = 1f;

    private float leftFootWeight = 1f;
    private float rightFootWeight = 1f;

    public Transform lookObj;

    private Transform leftFoot;
    private Transform rightFoot;

    private Vector3 leftFootPos;
    private Vector3 rightFootPos;

    private Quaternion leftFootRot;
    private Quaternion rightFootRot;

    void Start()
    {
        anim = GetComponent<Animator>();
        // Null when the object has no parent; Aiming reads the camera from this player.
        player = (transform.parent != null) ? transform.parent.GetComponent<Player>() : null;
        anim.SetLayerWeight(1, 0);

        defaultIKLeft = leftIKTarget;
        defaultIKRight = rightIKTarget;
        defaultLeftElbow = leftElbow;
        defaultRightElbow = rightElbow;
        defaultLookObj = lookObj;

        aimIK = GetComponent<AimIK>();
    }

    /// <summary>
    /// Restores the saved targets, elbows and look object and points the solvers at them. The hand
    /// pose roots are cleared; the aim transform stays as it is.
    /// </summary>
    public void ResetIK()
    {
        leftIKTarget = defaultIKLeft;
        rightIKTarget = defaultIKRight;
        leftElbow = defaultLeftElbow;
        rightElbow = defaultRightElbow;
        lookObj = defaultLookObj;

        SetAimIK(aimTransform, leftIKTarget, rightIKTarget, leftElbow, rightElbow, null, null);
    }

    /// <summary>
    /// Changes only the flags read in legacy OnAnimatorIK; LimbIK weights change only through
    /// ToggleIKLeft and ToggleIKRight.
    /// </summary>
    public void SetIKActive(bool toggle)
    {
        ikActive = toggle;
        leftIkActive = toggle;
        rightIkActive = toggle;
    }

    public void ToggleIKLeft(bool toggle)
    {
        leftIkActive = toggle;

        if (toggle)
        {
            leftArmIK.solver.SetIKPositionWeight(1);
        }
        else
        {
            leftArmIK.solver.SetIKPositionWeight(0);
        }
    }

    public void ToggleIKRight(bool toggle)
    {
        rightIkActive = toggle;

        if (toggle)
        {
            rightArmIK.solver.SetIKPositionWeight(1);
        }
        else
        {
            rightArmIK.solver.SetIKPositionWeight(0);
        }
    }

    public void SetIKLeft(Transform newLeftIK)
    {
        // Updates both the legacy field and the LimbIK target, so either path uses the new hand
        // target.
        leftIKTarget = newLeftIK;
        leftArmIK.solver.target = newLeftIK;
    }

    public void SetIKRight(Transform newRightIK)
    {
        rightIKTarget = newRightIK;
        rightArmIK.solver.target = newRightIK;
    }

    /// <summary>
    /// Repoints every solver at once; the leftIKTarget and rightIKTarget fields used by the legacy
    /// path are not updated.
    /// </summary>
    public void SetAimIK(Transform newAimTransform, Transform newLeftIK, Transform newRightIK, Transform newElbowL, Transform newElbowR, Transform newHandL, Transform newHandR)
    {
        aimTransform = newAimTransform;
        aimIK.solver.transform = aimTransform;

        leftArmIK.solver.target = newLeftIK;
        leftArmIK.solver.bendGoal = newElbowL;

        rightArmIK.solver.target = newRightIK;
        rightArmIK.solver.bendGoal = newElbowR;

        leftHandRoot = newHandL;
        rightHandRoot = newHandR;

        leftHandPoser.poseRoot = leftHandRoot;
        rightHandPoser.poseRoot = rightHandRoot;
    }

    void Aiming()
    {
        if (ikWeight <= 0)
        {
            return;
        }

        Camera cam = player.GetFPSCam();

        // The camera rotation is saved and put back around the solve, so it points the same way
        // afterwards. With ikWeight 0.5, the aim is half blended toward the point 10 units ahead.
        Quaternion rotationBeforeIK = cam.transform.rotation;
        aimIK.solver.IKPosition = cam.transform.position + cam.transform.forward * 10;
        aimIK.solver.IKPositionWeight = ikWeight;
        aimIK.solver.Update();
        cam.transform.rotation = rotationBeforeIK;
    }

    void Update()
    {
        if (!useLegacyIK)
        {
            Aiming();
        }
    }

    void OnAnimatorIK()
    {
        // Unity calls this for Animator layers with an IK pass; nothing happens until SetIKActive
        // or ikActive turns it on.
        if (anim && ikActive)
        {
            if (anim.layerCount > 1)
            {
                anim.SetLayerWeight(1, layerWeight);
            }

            anim.SetLookAtWeight(ikWeight);

            if (lookObj != null)
            {
                anim.SetLookAtPosition(lookObj.position);
            }

            if (useLegacyIK)
            {
                // Elbow hints read leftElbow and rightElbow, so those need to be set whenever a
                // hand target is set.
                if (leftIkActive && leftIKTarget != null)
                {
                    anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
                    anim.SetIKPosition(AvatarIKGoal.LeftHand, leftIKTarget.position);

                    anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);
                    anim.SetIKRotation(AvatarIKGoal.LeftHand, leftIKTarget.rotation);

                    anim.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, ikWeight);
                    anim.SetIKHintPosition(AvatarIKHint.LeftElbow, leftElbow.position);
                }
                if (rightIkActive && rightIKTarget != null)
                {
                    anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
                    anim.SetIKPosition(AvatarIKGoal.RightHand, rightIKTarget.position);

                    anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
                    anim.SetIKRotation(AvatarIKGoal.RightHand, rightIKTarget.rotation);

                    anim.SetIKHintPositionWeight(AvatarIKHint.RightElbow, ikWeight);
                    anim.SetIKHintPosition(AvatarIKHint.RightElbow, rightElbow.position);
                }
            }
        }
    }
}
