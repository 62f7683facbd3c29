using UnityEngine;

public class TeleportPlayer : MonoBehaviour
{
	public Transform teleportDestTrans;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Moves anything tagged Player that enters this trigger to the destination. Its rotation and
	/// velocity are left unchanged.
	/// </summary>
	void OnTriggerEnter( Collider col )
	{
		if(col.CompareTag("Player"))
		{
			col.transform.position = teleportDestTrans.position;
		}
	}
}
