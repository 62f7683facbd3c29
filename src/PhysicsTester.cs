/*
 * Every 14 seconds, starting 14 seconds in, moves each test object to the spawn transform at the
 * same index and zeroes its velocity.
 */
using UnityEngine;

public class PhysicsTester : MonoBehaviour {

	public GameObject[] testOBJs;
	public Transform[] testOBJsSpawnTrans;
		
	void Start () {

		InvokeRepeating ("ResetTestOBJsPos", 14f, 14f);
		
	}


	void Update () {
	
	}


	private void ResetTestOBJsPos()
	{
		int i = 0;
		foreach (GameObject g in testOBJs)
		{
			g.transform.position = testOBJsSpawnTrans [i].position;
			g.GetComponent <Rigidbody> ().velocity = Vector3.zero;
			i++;
		}
	}
}
