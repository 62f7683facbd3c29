using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Central holder so other objects reach a player's behaviours through one component. Every field
/// is set in the inspector except levelSettingsToPlayerScript, which is searched for in the scene.
/// </summary>
public class Player_ScriptsRef : NetworkBehaviour {
    //player scripts ref - this is so the objects dont need to have player_script but rather ref_scripts

    //animation script
    public Player_Animation playerAnimScript;

    //shoot script
    public Player_Shoot_secondAttempt playerShootScript;

    //main movement script
    public PlayerMovement playerMovementScript;

    //throw grenade script
    public Player_ThrowGrenade playerThrowGrenadeScript;

    //ride ostrich player script
    public Player_RideOstrich playerRideOstrichScript;

    //face animation script
    public Player_FaceAnimation playerFaceAnimationScript;

    //pick up items script
    public Player_PickupItems playerPickupItemsScript;

    //pogo stick script
    public Player_PogoStick playerPogoStickScript;

    //go cart script
    public Player_Vehicle_GoCart playerGocartScript;

    //vehicles script
    public Player_Vehicles playerVehiclesScript;

    //player push script
    public Player_Push playerPushScript;

    //sniper script
    public Player_Weapon_Sniper playerWeaponSniperScript;

    //player camera script
    public Player_Camera playerCamScript;

    //weapon recoil script
    public Player_Weapon_Recoil playerWeapRecoilScript;

    //level settings player
    public _LevelSettingsToPlayer levelSettingsToPlayerScript;

    //rigidbody targeted down from the player movement script for colliding into objects
    public Rigidbody rb;

    //player death helmet wobble script
    public Player_HelmetWobble playerHelmetWobbleScript;

    //player face animations script
    public Player_FaceAnimation playerFaceAnimScript;

    //player collider script
    public Collider[] playerCol;

    //player hit box collider last script
    public Collider[] playerHitBoxCol;

    //player death script
    public Player_Death playerDeathScript;

    //player look at target 
    public Transform playerLookAtTarget;

    //player look at target lerp trans 1
    public Transform playerLookAtTargetLerpTrans1;

    //player look at target lerp trans 2
    public Transform playerLookAtTargetLerpTrans2;

    //player weapon M4 script
    public Player_Weapon_M4 playerWeaponM4Script;

    //player weapoon AK Script
    public Player_Weapon_AK playerWeaponAKScript;

    //player team script
    public Player_Team playerTeamScript;

    //player health script
    public Player_Health playerHealthScript;

    //player network script
    public Player_Network playerNetworkScript;

    //player kick ball script
    public Player_KickBall playerKickBallScript;

    //player melee script
    public Player_Melee playerMeleeScript;

    //player bazooka script
    public Player_Weapon_Bazooka playerBazookaScript;

    //player pushed by rocket script
    public Player_PushedByRocket playerPushedByRocketScript;

    //player pre break script for break from collision script
    public Player_PreBreakWallsForCol playerPreBreakWallsScript;

    //player manage parenting
    public Player_ManageParenting playerManageParentingScript;

    //player ID script
    public Player_ID playerIDScript;

    //player anim mesh slide correction script
    public Player_AnimMeshSlideCorrection playerAnimMeshSlideCorrectionScript;

    //player ragdoll
    public Player_Ragdoll playerRagdollScript;

    //player respawn
    public Player_Respawn playerRespawnScript;

    //player 2d scaling
    public Player_2DScaling player2dScalingScript;

    //player admin
    public Player_Admin playerAdminScript;

    //player speech bubble 
    public Player_SpeechBubble playerSpeechBubble;

    //player only 1 hit to the hitbox
    public Player_HitboxLimitHits playerHitBoxLimitScript;

    //start moving one platform project
    public Player_StartMovingPlatforms playerStartMovingPlatformScript;

    //player bot script
    public Player_Bots playerBotsScript;

    //player scale size
    public float pScale = 1;

    // Use this for initialization
    void Awake () {
        //player sctipts ref - level settings to player
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
    }
    /// <summary>
    /// Looked up again in case the level settings object did not exist yet during Awake.
    /// </summary>
    void Start()
    {
        //player scripts -  player scripts ref - level setting to player find object of type
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
    }

	// Update is called once per frame
	void Update () {
        // Unity's null check is also true for a destroyed settings object, so the search resumes
        // after it is destroyed. While nothing is found, the scene is scanned and a line is logged
        // every frame.
        if(levelSettingsToPlayerScript == null)
        {
            levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
            Debug.Log("level settings to player in pscripts trying to find in scene");
        }
	}


    private void UNetVersion()
    {
    }

    /// <summary>
    /// This component has no synced state. It writes nothing and reports no change.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    /// <summary>
    /// Reads nothing, matching OnSerialize, which writes nothing.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }

}
