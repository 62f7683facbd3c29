/*
 * F7 toggles debug labels. When turned on, every object with a NetworkIdentity gets a name label
 * that faces the camera, and the count is logged. When turned off, every object tagged Debug is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Debug_NameNetID : NetworkBehaviour {

	public GameObject debugCanvasPrefab;
	bool labelsShown;
	// Update is called once per frame
	void Update () {
	if(Input.GetKeyDown(KeyCode.F7))
		{
			if(!labelsShown){
				AddTextNameDisplaysToNetIDObjects();	
			}else{
				DeleteDebugCanvases();
			}
			labelsShown = !labelsShown;
		}	
	}
	void AddTextNameDisplaysToNetIDObjects()
	{
		int _numOfObjs = 0;
		GameObject[] _objects = GameObject.FindGameObjectsWithTag("Debug");
		// Objects already tagged Debug are cleared first so that labels do not pile up.
		foreach(GameObject _obj in _objects){ Destroy(_obj); }
		foreach (NetworkIdentity _ID in FindObjectsOfType<NetworkIdentity>())
		{
		  GameObject _UI = Instantiate(debugCanvasPrefab, _ID.transform.position + new Vector3(0,0,0), _ID.transform.rotation);
		  _UI.transform.parent = _ID.transform;
		  _UI.GetComponentInChildren<Text>().text = _ID.transform.name;
		  _UI.transform.LookAt(Camera.main.transform.position);
		  // After LookAt, forward points at the camera, so the label is pushed 1.1 units toward
		  // the viewer and out of its object.
		  _UI.transform.position += _UI.transform.forward * 1.1f;
		  _numOfObjs++;
		}
		DebugConsole.Log("Number of Net IDs in scene :" + _numOfObjs);
	}
	void DeleteDebugCanvases()
	{
	    GameObject[] _objects = GameObject.FindGameObjectsWithTag("Debug");
		foreach(GameObject _obj in _objects){ Destroy(_obj); }
	}
}
