using UnityEngine;

public class ploPlayerInventory : MonoBehaviour
{
    //player inv
    public int selectedItem = 0;
    public playerPlugInScript PIPScript;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
