using UnityEngine;

public class Vehicle_Jeep : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public Transform backAxle, frontAxle;
	
	/// <summary>
	/// Drives only the back axle. The motor is a struct copy, so it has to be assigned back to the
	/// hinge before useMotor makes use of it.
	/// </summary>
	void SpinWheels()
	{
		HingeJoint backAxleHinge = backAxle.GetComponent<HingeJoint>();
		JointMotor motor = backAxleHinge.motor;
		motor.force = 2000;
		motor.targetVelocity = 5000;
		motor.freeSpin = false;
		backAxleHinge.motor = motor;
		backAxleHinge.useMotor = true;
	}
}
