/*
 * Runs a per-frame test load and shows the frame rate. Two pivots spin and two objects ease toward
 * targets on them. Rays cast from each target place marker objects, and input drives a rigidbody
 * and an Animator walk flag. OnGUI prints a smoothed frames-per-second figure computed from the
 * average frame time that Update keeps.
 */
using UnityEngine;

public class aStressTestCharacter : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	private float deltaTime = 0.0f;

	public bool isUsingRB = true;

	public Rigidbody rb;

	public Animator anim;

	public Transform lerpTrans_1;
	public Transform lerpTrans_1_Target;

	public Transform lerpTrans_2;
	public Transform lerpTrans_2_Target;

	public Transform lerpOBJ_1;
	public Transform lerpOBJ_2;

	public LayerMask mask;

	public Transform rayHitObj;
	public Transform rayHitObj2;

	// Update is called once per frame
	void Update ()
	{
		// An exponential moving average of frame time that closes 10% of the gap each frame. With
		// an average of 0.020 s and a 0.030 s frame it becomes 0.021 s.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f; 

		float fps = 1.0f / deltaTime; 
		
		// Spins the pivot at 70 degrees a second around its local Y axis, which carries its target
		// around.
		lerpTrans_1.Rotate(new Vector3(0, 70*Time.deltaTime, 0));
		lerpOBJ_1.position = Vector3.Lerp(lerpOBJ_1.position, lerpTrans_1_Target.position, 7.0f*Time.deltaTime);
		lerpOBJ_1.rotation = Quaternion.Lerp(lerpOBJ_1.rotation, lerpTrans_1_Target.rotation, 7.0f*Time.deltaTime);
		
		lerpTrans_2.Rotate(new Vector3(0, 70*Time.deltaTime, 0));
		lerpOBJ_2.position = Vector3.Lerp(lerpOBJ_2.position, lerpTrans_2_Target.position, 7.0f*Time.deltaTime);
		lerpOBJ_2.rotation = Quaternion.Lerp(lerpOBJ_2.rotation, lerpTrans_2_Target.rotation, 7.0f*Time.deltaTime);

		RaycastHit hit;
		// Casts up to 10 units along the target's local down axis against the mask. On a miss the
		// marker keeps its last position.
		if(Physics.Raycast(lerpTrans_1_Target.position, -lerpTrans_1_Target.up, out hit, 10, mask))
		{
			rayHitObj.position = hit.point;
		}

		RaycastHit hit2;
		if(Physics.Raycast(lerpTrans_2_Target.position, -lerpTrans_2_Target.up, out hit2, 10, mask))
		{
			rayHitObj2.position = hit2.point;
		}

		if(isUsingRB)
		{
			if (Input.GetButtonDown("Jump"))
			{
				// A single upward impulse on the frame the button is pressed.
				rb.AddForce(0,500,0, ForceMode.Impulse);
	        }

			if(Input.GetButton("Forward"))
			{
				// The Walk flag is only ever set to true in this method.
				rb.AddRelativeForce(Vector3.forward*1.0f*1000f * Time.deltaTime, ForceMode.Acceleration);

				if(!anim.GetBool("Walk"))
				{
					anim.SetBool("Walk", true);
				}
			}

			if(Input.GetButton("Backwards"))
			{
				rb.AddRelativeForce(Vector3.forward*-1.0f*1000f * Time.deltaTime, ForceMode.Acceleration);
			}
		}
	}

	void OnGUI()
	{
	    int w = Screen.width, h = Screen.height;
	    GUIStyle style = new GUIStyle();
		// A full-width label 2% of the screen tall, with 50-point dark blue text.
		Rect rect = new Rect(0, 0, w, h * 2 / 100);
	    style.alignment = TextAnchor.UpperLeft;
	    style.fontSize = 50;
	    style.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
	    float msec = deltaTime * 1000.0f;
	    float fps = 1.0f / deltaTime; 
		GUI.Label(rect, fps.ToString(), style);
	}
}
