/*
 * Keeps a networked player's transform parent in step across server and clients by the parent's
 * object name. The owning client checks its parent each frame and, on a change, sends the name by
 * Command; the server relays it to every client by ClientRpc.
 */
using UnityEngine;
using UnityEngine.Networking;
 
 [NetworkSettings (channel = 0, sendInterval = 0.1f)]	
public class Player_ManageParenting : NetworkBehaviour
{

	/// <summary>
	/// Empty means no parent; otherwise this holds the parent's object name.
	/// </summary>
	public string parrentName = string.Empty;

	void Update ()
	{
		// Only the owning client reports its parent; other copies just receive it.
		if (!isLocalPlayer) {
			return;
		}
		
		if (transform.parent == null) {
			
			if (parrentName != string.Empty) {
				parrentName = string.Empty;
				CmdChangeParrentNameString (parrentName);
			}
		} else {
			// Sends only on a change, so the Command is not repeated each frame.
			if (parrentName != transform.parent.name) {
				parrentName = transform.parent.name;
				CmdChangeParrentNameString (parrentName);
			}	
		}
		
	}

	[Command]
	public void CmdParentByName (string _parentName)
	{
		// On a host the local player already has its parent, so only a remote copy is moved here.
		if(!isLocalPlayer)
		{
			GameObject parentObject = GameObject.Find (_parentName);
			Transform newTransform = parentObject != null ? parentObject.transform : null;

			if (newTransform != null) {
				transform.parent = newTransform;
			}
		}
		
		RpcParentByName (_parentName);
	}

	[ClientRpc]
	public void RpcParentByName (string _parentName)
	{
		if(isLocalPlayer)
		{
			return;
		}
		
		// If no object has this name, the parent is left as it was.
		GameObject parentObject = GameObject.Find (_parentName);
		Transform newTransform = parentObject != null ? parentObject.transform : null;
		
		if (newTransform != null) {
		
			transform.parent = newTransform;
		}
	}

	[Command]
	public void CmdParentToNull ()
	{
		RpcParentToNull ();

		if(!isLocalPlayer)
			transform.parent = null;
	}

	[ClientRpc]
	public void RpcParentToNull ()
	{
		if(isLocalPlayer)
		{
			return;
		}

		transform.parent = null;
	}

	[ClientRpc]
	public void RpcHaveLocalPlayerBrodcastParent ()
	{
		// Only the owning copy answers, by pushing its current parent through the matching
		// Command.
		if (isLocalPlayer) {
			if (transform.parent == null) {
				
				CmdParentToNull ();
				
			} else {
				
				CmdParentByName (transform.parent.name);
			}
		}
	}

	[Command]
	void CmdChangeParrentNameString (string _parrentName)
	{
		if(!isLocalPlayer)
		parrentName = _parrentName;
		RpcChangeParrentNameString(_parrentName);
	}

	[ClientRpc]
	void RpcChangeParrentNameString (string _parrentName)
	{
		if(!isLocalPlayer)
			parrentName = _parrentName;

	}
	
}
