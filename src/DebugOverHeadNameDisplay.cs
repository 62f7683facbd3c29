/*
 * Every two seconds, starting two seconds after Awake, turns this object to face the main camera.
 */
using UnityEngine;

public class DebugOverHeadNameDisplay : MonoBehaviour {
   // Use this for initialization
   void Awake () {
   InvokeRepeating("UpdateName",2,2);
	}
	void UpdateName(){
		transform.LookAt(Camera.main.transform.position);
	}
}
