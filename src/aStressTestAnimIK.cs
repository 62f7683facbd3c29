using UnityEngine;

public class aStressTestAnimIK : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public Animator anim;

	public Transform lerpOBJ_1;
	/// <summary>
	/// The Animator calls this during its IK pass. Head look-at (clamped to half its range) and both
	/// hands are pulled fully (weight 1) to lerpOBJ_1's position and rotation.
	/// </summary>
	void OnAnimatorIK()
	{
		anim.SetLookAtWeight(1, 1, 1, 1, 0.5f);
	    anim.SetLookAtPosition(lerpOBJ_1.position);

		anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
        anim.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);   
        anim.SetIKPosition(AvatarIKGoal.RightHand, lerpOBJ_1.position);
        anim.SetIKRotation(AvatarIKGoal.RightHand, lerpOBJ_1.rotation);

	 	anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
        anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);   
        anim.SetIKPosition(AvatarIKGoal.LeftHand, lerpOBJ_1.position);
        anim.SetIKRotation(AvatarIKGoal.LeftHand, lerpOBJ_1.rotation);
	}
}
