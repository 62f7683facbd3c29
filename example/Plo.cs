// The pre-loaded-objects prototype scene, its pMaster net player and a host start for it; the stress-test scene.
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    // Run as UNet host through PloHost (or a persistent NetManagerPlayerSelector from the menu).
    public static void PreLoadedObjectsScene()
    {
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        Camera cam = Add<Camera>("Main Camera", null, new Vector3(5, 8, -12));
        cam.tag = "MainCamera";
        cam.transform.LookAt(new Vector3(5, 0, 5));

        GameObject master = Obj("NetworkSceneMaster");
        master.AddComponent<NetworkIdentity>();
        NetworkSceneMaster nsm = master.AddComponent<NetworkSceneMaster>();
        nsm.nsmBotsScript = master.AddComponent<NetworkSceneMasterBots>();

        PreLoadedObjects plo = Add<PreLoadedObjects>("PreLoadedObjects");
        plo.netSceneMasterScript = nsm;
        plo.playerPrefab = PloPlayerPrefab();
        plo.lightPloPrefab = Prefab("LightPLO", typeof(Light)).GetComponent<Light>();
        plo.lazerBlastPrefab = LazerBlastPrefab();
    }

    // A pooled character. Root: the Player-tagged move collider, the body (a person's mass, for the jump
    // impulse), the plug-in and ploPlayer* scripts and the Animator. Layer 11, so that the grounded mask
    // (Default) finds the ground and not the character; the hitboxes (kinematic until ragdolled) sit inside
    // the move collider.
    public static GameObject PloPlayerPrefab()
    {
        GameObject player = Prefab("PloPlayer");
        player.tag = "Player";
        player.layer = 11;
        BoxCollider col = BoxOn(player, new Vector3(0, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f));
        Rigidbody rb = player.AddComponent<Rigidbody>();
        rb.mass = 70;
        playerPlugInScript pip = player.AddComponent<playerPlugInScript>();
        ploPlayerMove move = player.AddComponent<ploPlayerMove>();
        Animator anim = player.AddComponent<Animator>();
        ploPlayerAnimations anims = player.AddComponent<ploPlayerAnimations>();
        ploPlayerHealth health = player.AddComponent<ploPlayerHealth>();
        ploPlayerInventory inventory = player.AddComponent<ploPlayerInventory>();
        ploPlayerAttack attack = player.AddComponent<ploPlayerAttack>();

        Transform rotX = Obj("RotateX", player.transform, new Vector3(0, 1.5f, 0)).transform;
        pip.player = player;
        pip.trans = player.transform;
        pip.rb = rb;
        pip.camTrans = Obj("CamMount", rotX, new Vector3(0, 0.5f, -3)).transform;
        pip.ploPlayerMoveScript = move;
        pip.ploPlayerAnimScript = anims;
        pip.ploPlayerHealthScript = health;
        pip.ploPlayerInventoryScript = inventory;
        pip.ploPlayerAttackScript = attack;
        pip.groundedMask = 1;

        move.RotateX_Trans = rotX;
        move.playerMoveCol = col;
        move.PIPScript = pip;
        anims.anim = anim;
        anims.LookAtTarget = Obj("LookAtTarget", rotX, new Vector3(0, 0, 5)).transform;
        anims.ikTargetRightHand = Obj("IKTargetRightHand", rotX, new Vector3(0.3f, -0.3f, 0.5f)).transform;
        anims.ikTargetLeftHand = Obj("IKTargetLeftHand", rotX, new Vector3(-0.3f, -0.3f, 0.5f)).transform;
        health.PIPScript = pip;
        inventory.PIPScript = pip;
        attack.PIPScript = pip;

        BoxCollider head = Box("HitboxHead", player.transform, new Vector3(0, 1.6f, 0), Vector3.one * 0.25f);
        BoxCollider body = Box("HitboxBody", player.transform, new Vector3(0, 1, 0), new Vector3(0.4f, 0.7f, 0.3f));
        health.hitboxCols = new Collider[] { head, body };
        health.hitboxRBs = new Rigidbody[2];
        for (int i = 0; i < 2; i++)
        {
            health.hitboxRBs[i] = health.hitboxCols[i].gameObject.AddComponent<Rigidbody>();
            health.hitboxRBs[i].isKinematic = true;
            health.hitboxCols[i].gameObject.layer = 11;
        }
        return player;
    }

    // Saved inactive; the pool activates blasts. A blast flies by its transform: its body has no gravity.
    public static GameObject LazerBlastPrefab()
    {
        GameObject blast = Prefab("LazerBlast", typeof(ploProjectileLazerBlast), typeof(Rigidbody));
        blast.GetComponent<Rigidbody>().useGravity = false;
        BoxOn(blast, Vector3.zero, new Vector3(0.2f, 0.2f, 0.6f));
        blast.SetActive(false);
        return blast;
    }

    // The net player: it binds to a pooled character and moves its camera onto the character's CamMount.
    public static GameObject PMasterPlayerPrefab()
    {
        GameObject player = Prefab("pMasterPlayer");
        NetworkIdentity id = player.AddComponent<NetworkIdentity>();
        id.localPlayerAuthority = true;
        pMaster master = player.AddComponent<pMaster>();
        pMove move = player.AddComponent<pMove>();
        NetPlayer_Attack attack = player.AddComponent<NetPlayer_Attack>();
        Camera cam = Add<Camera>("PlayerCam", player.transform, new Vector3(0, 1.6f, 0));
        cam.gameObject.AddComponent<AudioListener>();
        master.playerCam = cam;
        master.pMoveScript = move;
        master.netID = id;
        master.npAttackScript = attack;
        move.pmScript = master;
        attack.pmScript = master;
        return player;
    }

    // Starts the plo scene as host with a local pMaster player, as the scene's network manager HUD does: through the
    // manager that persists from an earlier scene, if there is one. Call between frames, with the scene registered
    // as "PreLoadedObjects".
    public static void PloHost()
    {
        NetworkManager net = NetworkManager.singleton != null ? NetworkManager.singleton : Add<NetManagerPlayerSelector>("NetManagerPlayerSelector");
        net.onlineScene = "PreLoadedObjects";
        net.playerPrefab = PMasterPlayerPrefab();
        net.StartHost();
        ClientScene.AddPlayer(ClientScene.readyConnection, 0);
    }

    // The Animator sits on Model with the IK script; the character script drives the root's body (a person's
    // mass, for the jump impulse of 500) and reads the Animator.
    public static void StressTestScene()
    {
        Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        Camera cam = Add<Camera>("Main Camera", null, new Vector3(0, 5, -10));
        cam.tag = "MainCamera";
        cam.transform.LookAt(Vector3.zero);

        GameObject body = Obj("StressCharacter");
        BoxOn(body, new Vector3(0, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f));
        aStressTestCharacter character = body.AddComponent<aStressTestCharacter>();
        character.rb = body.AddComponent<Rigidbody>();
        character.rb.mass = 70;
        character.mask = 1;
        GameObject model = Obj("Model", body.transform);
        character.anim = model.AddComponent<Animator>();
        aStressTestAnimIK ik = model.AddComponent<aStressTestAnimIK>();
        ik.anim = character.anim;

        character.lerpTrans_1 = Obj("Pivot1", null, new Vector3(-4, 1, 4)).transform;
        character.lerpTrans_1_Target = Obj("Pivot1Target", character.lerpTrans_1, new Vector3(2, 0, 0)).transform;
        character.lerpTrans_2 = Obj("Pivot2", null, new Vector3(4, 1, 4)).transform;
        character.lerpTrans_2_Target = Obj("Pivot2Target", character.lerpTrans_2, new Vector3(2, 0, 0)).transform;
        character.lerpOBJ_1 = Obj("Follower1", null, new Vector3(-2, 1, 4)).transform;
        character.lerpOBJ_2 = Obj("Follower2", null, new Vector3(6, 1, 4)).transform;
        character.rayHitObj = Obj("RayHit1").transform;
        character.rayHitObj2 = Obj("RayHit2").transform;
        ik.lerpOBJ_1 = character.lerpOBJ_1;
    }
}
