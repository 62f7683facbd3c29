/*
 * Drives a rigidbody character from direction flags set elsewhere, by applying forces in its local
 * frame until a per-axis speed cap is reached. Update first runs a menu mode that walks the
 * character across a strip and wraps it back. It then stops unless a controlling master is set,
 * and otherwise refreshes the grounded state before moving. PlayerJump uses that grounded state
 * and a short cooldown.
 */
using UnityEngine;

public class ploPlayerMove : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isMenuRunning)
		{
			if(transform.position.x > 20)
			{
				// Once past x = 20 the character wraps to x = -20. The integer overloads of
				// Random.Range give y from 1 to 3 and z from 1 to 19.
				transform.position = new Vector3(-20, Random.Range(1, 4), Random.Range(1, 20));
			}

			PlayerMove();

			if(!PIPScript.ploPlayerAnimScript.anim.GetBool("Walk"))
			{
				// Each time walking restarts, a new speed factor between 0.8 and 1.3 scales both
				// the speed cap and the force.
				moveSpeedMultiplyer = Random.Range(0.8f, 1.3f);
				isForward = true;
				PIPScript.ploPlayerAnimScript.PlayAnim("Walk", true);
			}
		}

		// Only a character with a controlling master gets the grounded check and the normal
		// movement.
		if(!PIPScript.playerWhoIsControllingMeMasterScript)
		{return;}
		
		PlayerGrounded();

		PlayerMove();
	}
	
	public bool isForward;
	public bool isBackwards;
	public bool isStrafeLeft;
	public bool isStrafeRight;
	public bool isDiagonalForwardLeft;
	public bool isDiagonalForwardRight;
	public bool isDiagonalBackwardsLeft;
	public bool isDiagonalBackwardsRight;
	
	public bool isRuning;
	
	private float WalkForce = 850.0f;
	private float WalkMaxSpeed = 3.3f;
	
	private float RunForce = 650.0f;
	private float RunMaxSpeed = 5.8f;
	
	
	private float current_force = 0.0f;
	private float current_max_speed = 0.0f; 
	
	public float rotateSpeed = 15.0f;
	
	public bool isDriving = false;
	public Transform RotateX_Trans;

	public bool isMenuRunning = false;

	public Collider playerMoveCol;

	private Vector3 relVelocity;
	public playerPlugInScript PIPScript;
	
	private float JumpForce = 250.0f;
	private float currentJumpForce = 250.0f;
	private float WallJumpForce = 300.0f;
	
	private float InAirControl = 270.0f;
	
	private bool canJump = true;
	
	public float moveSpeedMultiplyer = 1.0f;
	
	public bool is_grounded = true;
	
	// Handle Moving -----------

	void PlayerMove()
	{
		// The velocity is put in local space, so z is forward speed and x is sideways speed for
		// the caps below.
		relVelocity = PIPScript.trans.InverseTransformDirection(PIPScript.rb.velocity);

		// Running needs to be grounded and moving forward without backwards. Otherwise walk values
		// apply: with factor 1, a cap of 3.3 and a force of 850 * deltaTime, about 14.2 at 60 fps.
		if(isRuning && is_grounded && isForward && !isBackwards)
		{
			current_max_speed = RunMaxSpeed * moveSpeedMultiplyer;
			current_force = RunForce * moveSpeedMultiplyer * 1.0f * Time.deltaTime;
		}
		else
		{
			current_max_speed = WalkMaxSpeed * moveSpeedMultiplyer;
			current_force = WalkForce * moveSpeedMultiplyer * 1.0f * Time.deltaTime;
		}

			// Forwards
			if(relVelocity.z < current_max_speed && is_grounded)
			{
				if(isForward)
				{
					if(isStrafeLeft || isStrafeRight) // Diagonal Forward
					{
						// On a diagonal each axis gets 70% of the force and 70% of the cap. At
						// walk speed, forward push stops at 2.31.
						if(relVelocity.z < current_max_speed*0.7f)
						{
							PIPScript.rb.AddRelativeForce(Vector3.forward*current_force*0.7f, ForceMode.Acceleration);
						}
						
					}
					else // Forwards
					{
						PIPScript.rb.AddRelativeForce(Vector3.forward*current_force, ForceMode.Acceleration);
					}
				}
			}
			
			// Backwards
			if(relVelocity.z > -current_max_speed && is_grounded)
			{
				if(isBackwards)
				{
					if(isStrafeLeft || isStrafeRight) // Diagonal Backwards  
					{
						if(relVelocity.z > -current_max_speed*0.7f)
						{
							PIPScript.rb.AddRelativeForce(-Vector3.forward*current_force*0.7f, ForceMode.Acceleration);
						}
					}
					else // Backwards
					{
						PIPScript.rb.AddRelativeForce(-Vector3.forward*current_force, ForceMode.Acceleration);
					}
				}
			}
		
			// Left
			if(relVelocity.x > -current_max_speed && is_grounded)
			{
				if(isStrafeLeft)
				{							
					// Only forward counts as diagonal for strafing, so backwards plus strafe still
					// strafes at full force and cap.
					if(isForward) // Diagonal Left
					{
						if(relVelocity.x > -current_max_speed*0.7f)
						{
							PIPScript.rb.AddRelativeForce(Vector3.left*current_force*0.7f, ForceMode.Acceleration);
						}
					}
					else // Left
					{
						PIPScript.rb.AddRelativeForce(Vector3.left*current_force, ForceMode.Acceleration);
					}
				}
				
			}
			
			// Right
			if(relVelocity.x < current_max_speed && is_grounded)
			{
				if(isStrafeRight)
				{						
					if(isForward) // Diagonal Right
					{
						if(relVelocity.x < current_max_speed*0.7f)
						{
							PIPScript.rb.AddRelativeForce(-Vector3.left*current_force*0.7f, ForceMode.Acceleration);
						}
					}
					else // Right
					{
						PIPScript.rb.AddRelativeForce(-Vector3.left*current_force, ForceMode.Acceleration);
					}
				}
				
			}
	}
	
	public void PlayerJump()
	{
		if(is_grounded && canJump)
		{			
			RaycastHit hit;
			 
		    // The ray starts at the collider's minimum x and z at world height 0 and reaches 0.33
		    // units down on the grounded mask.
		    if(Physics.Raycast(playerMoveCol.bounds.min-new Vector3(0, playerMoveCol.bounds.min.y, 0), -Vector3.up, out hit, 0.33f, PIPScript.groundedMask))
		    {
		    	// On a hit, half the impulse follows the surface normal with its horizontal part
		    	// halved, and half goes along the character's up. Each half is scaled by up.y
		    	// clamped to 0..1, so a character tilted 60 degrees gets half the impulse and an
		    	// upside-down one gets none.
		    	PIPScript.rb.AddForce(new Vector3(hit.normal.x*0.5f, hit.normal.magnitude, hit.normal.z*0.5f)*(currentJumpForce/2)*moveSpeedMultiplyer*Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);
		    	PIPScript.rb.AddForce(transform.up*(currentJumpForce/2)*moveSpeedMultiplyer*Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);
			}
			else // Normal
			{
				PIPScript.rb.AddForce(transform.up*currentJumpForce*moveSpeedMultiplyer*Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);
			}

			
			canJump = false;
			// Jumping stays blocked for 0.2 s until PlayerJumpDelay clears it.
			Invoke("PlayerJumpDelay", 0.2f);
		}
	}
	void PlayerJumpDelay()
	{
		canJump = true;
	}

	void PlayerGrounded()
	{
		// Checks a capsule of radius 0.2 from the collider's centre down to 0.1 below its bottom
		// against the grounded mask.
		is_grounded = Physics.CheckCapsule( playerMoveCol.bounds.center, new Vector3( playerMoveCol.bounds.center.x, playerMoveCol.bounds.min.y-0.1f, playerMoveCol.bounds.center.z ), 0.2f, PIPScript.groundedMask );
	}
}
