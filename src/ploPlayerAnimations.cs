/*
 * Wraps the body's Animator. Other scripts set its bool parameters by name through PlayAnim, and
 * during the IK pass it aims the head and both hands at optional target transforms.
 */
using UnityEngine;

public class ploPlayerAnimations : MonoBehaviour
{
    //anim
    public Animator anim;
    public Transform ikTargetLeftHand;
    public Transform ikTargetRightHand;
    public Transform LookAtTarget;
    public float ikWeightRightHand = 1.0f;
    public float ikWeightLeftHand = 1.0f;
    public float LookIKWeight = 1;
    public float BodyWeight = 0.3f;
    public float HeadWeight = 1;
    public float EyesWeight = 0;
    public float ClampWeight = 0.5f;

    // Use this for initialization
    void Start () {
		
	}
	
    //anim
    public void PlayAnim(string _animName, bool _play)
    {
        // The name goes to SetBool as given, so callers must use the controller's exact parameter
        // names.
        anim.SetBool(_animName, _play);
    }

    /// <summary>
    /// Unity calls this during the IK pass of an Animator layer with IK enabled. A null target
    /// skips its goal and leaves that part to the animation.
    /// </summary>
    void OnAnimatorIK()
    {
        if (LookAtTarget != null)
        {
            // Overall, body, head and eyes weights and the clamp all come from the public fields,
            // so they can be tuned per player.
            anim.SetLookAtWeight(LookIKWeight, BodyWeight, HeadWeight, EyesWeight, ClampWeight);
            anim.SetLookAtPosition(LookAtTarget.position);
        }

        if(ikTargetRightHand != null)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeightRightHand);
            anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeightRightHand);
            anim.SetIKPosition(AvatarIKGoal.RightHand, ikTargetRightHand.position);
            anim.SetIKRotation(AvatarIKGoal.RightHand, ikTargetRightHand.rotation);
        }
        if (ikTargetLeftHand != null)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeightLeftHand);
            anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeightLeftHand);
            anim.SetIKPosition(AvatarIKGoal.LeftHand, ikTargetLeftHand.position);
            anim.SetIKRotation(AvatarIKGoal.LeftHand, ikTargetLeftHand.rotation);
        }
    }
}
