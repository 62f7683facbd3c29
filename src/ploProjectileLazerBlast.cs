/*
 * Moves a projectile forward at 15 units a second and deactivates it on its first collision.
 * Server-bot and non-dummy projectiles also report damage of 100 when they hit a Player, through
 * the bot master or the shooting player's attack script.
 */
using UnityEngine;

public class ploProjectileLazerBlast : MonoBehaviour
{
	public bool isServerBot = false;
	public pMaster pmScriptOfPlayer;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.position += transform.forward * 15 * Time.deltaTime;
	}

	public NetworkSceneMasterBots nsmBotsScript;

	public bool isDummy = true;

	void OnCollisionEnter( Collision _col )
	{
		// The bot path deactivates the projectile and returns, so the dummy and player branches
		// never run for bots.
		if(isServerBot)
		{
			if(_col.collider.CompareTag("Player"))
			{
				nsmBotsScript.BotDamagePlayer( _col.collider.GetComponent<playerPlugInScript>().playerArrayID, -1, 100, 0);
			}
			gameObject.SetActive(false);
			return;
		}
		if(isDummy)
		{
			gameObject.SetActive(false);	       
		}

		if(!isDummy)
		{
			if(_col.collider.CompareTag("Player"))
			{
				// Apply Damage here
				pmScriptOfPlayer.npAttackScript.CallCmdDamagePlayer( _col.collider.GetComponent<playerPlugInScript>().playerArrayID, pmScriptOfPlayer.PIPScript.playerArrayID, 100, 0);
			}

			gameObject.SetActive(false);
		}
	}
}
