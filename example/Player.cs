// The host's part: the player prefab and the effect prefabs its weapons spawn, as Unity holds them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Looks up an instance field by name, public or not, and writes the value into it. This lets
    /// the prefab builders below fill private fields as a scene file would. A name that matches no
    /// instance field leaves GetField returning null, so the SetValue call throws
    /// NullReferenceException.
    /// </summary>
    public static void Set(object _target, string _field, object _value)
    {
        _target.GetType().GetField(_field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_target, _value);
    }

    /// <summary>
    /// Builds the player template in three passes. First the root's collider, body, network
    /// identity and every player component; then the child objects those components reference; then
    /// the effect prefabs they spawn. MainMenuScene hands the result to the network manager as its
    /// player prefab.
    /// </summary>
    public static GameObject PlayerPrefab()
    {
        GameObject player = Host.Prefab("Player");
        player.tag = "Player";
        Transform root = player.transform;
        BoxCollider body = player.AddComponent<BoxCollider>();
        // The box is 1.8 tall and centred 0.9 up, so it spans from 0 to 1.8 and its bottom sits on
        // the root's origin.
        body.size = new Vector3(0.8f, 1.8f, 0.8f);
        body.center = new Vector3(0f, 0.9f, 0f);
        Rigidbody rb = player.AddComponent<Rigidbody>();
        rb.mass = 50f;
        // With local player authority, the owning client rather than the server has authority over
        // this object in UNet.
        player.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
        // Player_ID names the object in its Start, before Player_Spawn's Start uses the name.
        foreach (Type t in new[] { typeof(Player_ScriptsRef), typeof(Player_ID), typeof(Player_Team), typeof(Player_Health),
            typeof(Player_Death), typeof(Player_Admin), typeof(Player_TestForConnection), typeof(PlayerMovement), typeof(Player_Camera),
            typeof(Player_PickupItems), typeof(Player_Meshes), typeof(Player_Vehicles), typeof(Player_RideOstrich),
            typeof(Player_StartMovingPlatforms), typeof(Player_PreBreakWallsForCol), typeof(Player_Shoot_secondAttempt),
            typeof(Player_ThrowGrenade), typeof(Player_Weapon_Bazooka), typeof(Player_KickBall), typeof(Player_2DScaling),
            typeof(Player_Score), typeof(Player_Ragdoll), typeof(Player_PushedByRocket), typeof(Player_ManageParenting),
            typeof(Player_TreeSeeds), typeof(Player_SpawnBot), typeof(Debug_NameNetID), typeof(Dev_Teleport),
            typeof(Player_OptimizeForFPS), typeof(Player_Spawn) })
        {
            // Components go on in the array's order, so Player_Spawn is added last.
            player.AddComponent(t);
        }
        Player_ScriptsRef pScripts = player.GetComponent<Player_ScriptsRef>();
        // Fills each public field of Player_ScriptsRef whose type is a Component with a component
        // on the root that is an instance of that type. This gives every script one place to reach
        // its siblings.
        foreach (FieldInfo fi in typeof(Player_ScriptsRef).GetFields())
        {
            // _LevelSettingsToPlayer is not among the root's components; Level puts it on the
            // scene's LevelSettings object, so it is skipped here.
            if (typeof(Component).IsAssignableFrom(fi.FieldType) && fi.FieldType != typeof(_LevelSettingsToPlayer))
            {
                fi.SetValue(pScripts, player.components.Find(c => fi.FieldType.IsInstanceOfType(c)));
            }
        }

        // The body: bones with hitboxes (ragdoll), head, held items, meshes.
        GameObject bones = Obj("Bones", root);
        bones.AddComponent<Animator>();
        // The spine takes plain damage: a multiplier of 1.
        Hitbox("Hitbox Spine", bones.transform, new Vector3(0f, 1.1f, 0f), new Vector3(0.5f, 0.6f, 0.3f), player).DamageMultiplier = 1f;
        // A close head shot deals over 100 and takes the head off.
        Player_Hitboxes headHitbox = Hitbox("Hitbox Head", bones.transform, new Vector3(0f, 1.6f, 0f), new Vector3(0.3f, 0.3f, 0.3f), player);
        // The head box is flagged as head and doubles damage, against the spine's 1.
        headHitbox.isHead = true;
        headHitbox.DamageMultiplier = 2f;
        // Only the left upper leg and the right foot get leg hitboxes, each marked by its own
        // flag.
        Hitbox("Hitbox LegUpL", bones.transform, new Vector3(-0.15f, 0.65f, 0f), new Vector3(0.2f, 0.3f, 0.2f), player).isLegUpL = true;
        Hitbox("Hitbox FootR", bones.transform, new Vector3(0.15f, 0.15f, 0f), new Vector3(0.2f, 0.3f, 0.2f), player).isFootR = true;
        // A grenade on the belt: a bullet sets it off.
        Box("BeltGrenade", bones.transform, new Vector3(-0.2f, 0.9f, 0.45f), new Vector3(0.2f, 0.2f, 0.2f)).tag = "BeltGrenade";
        player.GetComponent<Player_Ragdoll>().BonesParrent = bones;
        // The head sits at 1.6 up, the same height as the head hitbox.
        GameObject head = Obj("Head", root, new Vector3(0f, 1.6f, 0f));
        // A kinematic body keeps the head in place until something else moves it.
        head.AddComponent<Rigidbody>().isKinematic = true;
        player.GetComponent<Player_Death>().Head = head;

        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        // The weapon holder sits right of centre (0.3), at chest height (1.3) and ahead (0.4).
        // Held items and the recoil base hang from it, so they move with it.
        movement.WeaponHolder = Obj("WeaponHolder", root, new Vector3(0.3f, 1.3f, 0.4f));
        movement.grabLedgeLHandTrans = Obj("GrabLedgeLHand", root).transform;
        movement.grabLedgeRHandTrans = Obj("GrabLedgeRHand", root).transform;
        Player_Shoot_secondAttempt shoot = player.GetComponent<Player_Shoot_secondAttempt>();
        // The recoil base is 0.6 ahead of the holder, in the holder's local space.
        shoot.RecoilBaseTrans = Obj("RecoilBase", movement.WeaponHolder.transform, new Vector3(0f, 0f, 0.6f)).transform;

        Player_PickupItems pickup = player.GetComponent<Player_PickupItems>();
        // Nothing worn and one body shown until Player_Spawn chooses; each body has a blank renderer.
        pickup.helmet = Obj("Helmet", head.transform);
        pickup.helmet.SetActive(false);
        pickup.supHat = Obj("SupHat", head.transform);
        pickup.supHat.SetActive(false);
        // Slot i holds items[i]: 0 is the M4, 1 the AK, 2 the Bazooka, 3 the Grenade and 4 the
        // Sniper.
        pickup.heldItems = new GameObject[5];
        string[] items = { "M4", "AK", "Bazooka", "Grenade", "Sniper" };
        for (int i = 0; i < items.Length; i++)
        {
            pickup.heldItems[i] = Obj(items[i], movement.WeaponHolder.transform);
            // Each held item carries the ShootPlayerItem tag and starts hidden.
            pickup.heldItems[i].tag = "ShootPlayerItem";
            BoxOn(pickup.heldItems[i], Vector3.zero, new Vector3(0.1f, 0.2f, 0.8f));
            pickup.heldItems[i].SetActive(false);
        }
        // Drop prefabs go through NetPrefab, so each has a NetworkIdentity, which UNet needs on
        // any object it spawns. Only the sniper drop gets an extra script.
        pickup.dropM4GM = NetPrefab("Drop M4", typeof(Rigidbody), typeof(BoxCollider));
        pickup.dropAKGM = NetPrefab("Drop AK", typeof(Rigidbody), typeof(BoxCollider));
        pickup.dropBazookaGM = NetPrefab("Drop Bazooka", typeof(Rigidbody), typeof(BoxCollider));
        pickup.dropGrenadeGM = NetPrefab("Drop Grenade", typeof(Rigidbody), typeof(BoxCollider));
        pickup.dropSniperGM = NetPrefab("Drop Sniper", typeof(Rigidbody), typeof(BoxCollider), typeof(Weapon_Drop_Sniper));
        Player_Meshes meshes = player.GetComponent<Player_Meshes>();
        // Two bodies, each a blank MeshRenderer: the US body starts shown and the rebel body
        // hidden.
        meshes.usBodyGM = Add<MeshRenderer>("US Body", root).gameObject;
        meshes.rebelBodyGM = Add<MeshRenderer>("Rebel Body", root).gameObject;
        meshes.rebelBodyGM.SetActive(false);

        Player_Camera cam = player.GetComponent<Player_Camera>();
        // The player camera sits 2 up and 3 behind the root. It holds the AudioListener and the
        // MainCamera tag, so Camera.main finds it.
        cam.PlayerCam = Add<Camera>("PlayerCam", root, new Vector3(0f, 2f, -3f));
        cam.PlayerCam.gameObject.AddComponent<AudioListener>();
        cam.PlayerCam.tag = "MainCamera";
        cam.HeadMeshesToHideInFP = Obj("HeadMeshes", head.transform);
        cam.playersPermBulletCamHitTrans = Obj("BulletCamHit", root).transform;
        // The bullet-cam target starts where the camera is, at (0, 2, -3) in the root's space.
        cam.BulletCamTargetTrans = Obj("BulletCamTarget", root, cam.PlayerCam.transform.localPosition).transform;
        cam.camLookAtLerpToTrans = Obj("CamLookAt", root).transform;

        Player_PushedByRocket pushed = player.GetComponent<Player_PushedByRocket>();
        // The rocket that carries a pushed player, live while it flies: a bullet can shoot it down.
        pushed.pushRocketGM = Obj("PushRocket", root);
        pushed.pushRocketGM.tag = "LiveRocket";
        BoxOn(pushed.pushRocketGM, new Vector3(0f, 1.1f, 0f), new Vector3(0.3f, 0.3f, 1.2f));
        pushed.pushRocketGM.AddComponent<Weapon_Rocket>();
        // The shoot-down script points back at the rocket object and at the player's script hub.
        ShootLiveRocketOutOfAir live = pushed.pushRocketGM.AddComponent<ShootLiveRocketOutOfAir>();
        live.RocketGM = pushed.pushRocketGM;
        live.pScripts = pScripts;
        pushed.pushRocketGM.SetActive(false);
        // The attach point sits at 1.1 up, the same height as the spine hitbox.
        pushed.spineToAttachRocketTo = Obj("Spine", root, new Vector3(0f, 1.1f, 0f)).transform;
        // A mask value of 1 sets only bit 0, so the wall cast hits only layer 0 (Default).
        pushed.castForWallMask = new LayerMask { value = 1 };
        player.GetComponent<Player_PreBreakWallsForCol>().relVelArrowTrans = Obj("RelVelArrow", root).transform;

        // The explosions are plain prefabs, with no NetworkIdentity; the tree seed and the bot
        // below are net prefabs.
        player.GetComponent<Player_ThrowGrenade>().explosionPrefab = Prefab("Grenade Explosion");
        player.GetComponent<Player_Weapon_Bazooka>().explosionPrefab = Prefab("Rocket Explosion");
        player.GetComponent<Player_TreeSeeds>().treeSeedPrefab = NetPrefab("TreeSeed", typeof(Rigidbody), typeof(BoxCollider));
        // The follower bot stands on its hitbox; a shot at it kills the bot.
        GameObject bot = NetPrefab("AI Player", typeof(Rigidbody), typeof(AI_Player_Movement), typeof(AI_Player_Death));
        // The bot's hitbox is a child box spanning 0 to 1.8 up, tagged so that shots can tell it
        // apart from player hitboxes.
        BoxCollider botHitbox = Box("Hitbox Body", bot.transform, new Vector3(0f, 0.9f, 0f), new Vector3(0.6f, 1.8f, 0.6f));
        botHitbox.tag = "AIHitboxes";
        // playerID points at the bot's root, so a hit on this box leads back to the bot and not to
        // a player.
        botHitbox.gameObject.AddComponent<Player_Hitboxes>().playerID = bot;
        player.GetComponent<Player_SpawnBot>().aiPlayerPrefab = bot;
        // The debug canvas is a tagged template with one Text child, cloned per player by
        // Debug_NameNetID.
        GameObject debugCanvas = Prefab("DebugCanvas");
        debugCanvas.tag = "Debug";
        Add<Text>("DebugCanvas Text", debugCanvas.transform);
        player.GetComponent<Debug_NameNetID>().debugCanvasPrefab = debugCanvas;
        // Dev_Teleport's audio source sits on its own child of the root.
        player.GetComponent<Dev_Teleport>().lehmanBros = Add<AudioSource>("LehmanBros", root);

        // Each builder call makes a new template. So the hole prefabs here and the ones inside the
        // bullet prefab are separate objects, with the same setup.
        shoot.bulletPrefab = WeaponBulletPrefab();
        shoot.muzzleFlashPrefab = MuzzleFlashPrefab();
        shoot.bulletShellPrefab = BulletShellPrefab();
        // A one-element array holding a single blood prefab.
        shoot.bloodPrefabs = new[] { BloodHitPrefab() };
        shoot.bulletHolePrefab = BulletHolePrefab(true);
        shoot.bulletHoleNoSoundPrefab = BulletHolePrefab(false);
        shoot.metalHitEffectPrefab = Prefab("Metal Hit");
        return player;
    }

    /// <summary>
    /// Builds one body hitbox: a tagged box collider with its own Rigidbody and a Player_Hitboxes
    /// script whose playerID points at the player root. A hit on the box can then be traced back to
    /// its owner.
    /// </summary>
    static Player_Hitboxes Hitbox(string _name, Transform _parent, Vector3 _pos, Vector3 _size, GameObject _player)
    {
        BoxCollider col = Box(_name, _parent, _pos, _size);
        col.tag = "PlayerHitboxes";
        col.gameObject.AddComponent<Rigidbody>();
        Player_Hitboxes hitbox = col.gameObject.AddComponent<Player_Hitboxes>();
        hitbox.playerID = _player;
        return hitbox;
    }

    /// <summary>
    /// Builds a Prefab with the listed components, then adds a NetworkIdentity after them.
    /// </summary>
    public static GameObject NetPrefab(string _name, params Type[] _components)
    {
        GameObject gm = Prefab(_name, _components);
        gm.AddComponent<NetworkIdentity>();
        return gm;
    }

    // Weapon_Bullet: the bullet the shooter fires. Layer 20 (the local player's own body) is not hit.
    public static GameObject WeaponBulletPrefab()
    {
        GameObject bullet = Prefab("Weapon Bullet");
        Weapon_Bullet script = bullet.AddComponent<Weapon_Bullet>();
        // Every bit set except bit 20: the value is -1048577, that is ~1048576.
        script.mask = new LayerMask { value = ~(1 << 20) };
        script.bulletWizzAudio = bullet.AddComponent<AudioSource>();
        script.bulletTracer = Obj("Tracer", bullet.transform);
        // These fields are set by name through Set, as the bullet scripts keep them private.
        Set(script, "bulletTracerMesh", Obj("TracerMesh", script.bulletTracer.transform));
        Set(script, "BulletHolePrefab", BulletHolePrefab(true));
        Set(script, "BulletHoleNoSoundPrefab", BulletHolePrefab(false));
        Set(script, "ImpactFragmentsPrefab", Prefab("Impact Fragments"));
        Set(script, "bloodCharacterHitPrefab", BloodHitPrefab());
        // 2 u ahead, facing back: the exit-hole ray finds the far side of what was hit.
        Transform exitRay = Obj("ExitHoleRayCast", bullet.transform, new Vector3(0f, 0f, 2f)).transform;
        exitRay.localEulerAngles = new Vector3(0f, 180f, 0f);
        Set(script, "ExitHoleRayCastTrans", exitRay);
        Set(script, "metalHitEffectPrefab", Prefab("Metal Hit"));
        return bullet;
    }

    // Bullet: the simple visual bullet.
    public static GameObject VisualBulletPrefab()
    {
        GameObject bullet = Prefab("Bullet");
        Bullet script = bullet.AddComponent<Bullet>();
        // -1 sets every bit, so this bullet's mask takes in all layers.
        script.mask = new LayerMask { value = -1 };
        GameObject tracer = Obj("Tracer", bullet.transform);
        Set(script, "bulletTracer", tracer);
        Set(script, "bulletTracerMesh", Obj("TracerMesh", tracer.transform));
        Set(script, "BulletHolePrefab", BulletHolePrefab(true));
        Set(script, "ImpactFragmentsPrefab", Prefab("Impact Fragments"));
        Set(script, "audioSource", bullet.AddComponent<AudioSource>());
        Set(script, "audioClip", new AudioClip[1]);
        return bullet;
    }

    public static GameObject BulletHolePrefab(bool _playSound)
    {
        // The flag picks both the template's name and the script's playSound, so the two variants
        // differ only in sound.
        GameObject hole = Prefab(_playSound ? "Bullet Hole" : "Bullet Hole No Sound");
        BulletHoles script = hole.AddComponent<BulletHoles>();
        script.playSound = _playSound;
        // There are two hole variants, both inactive in the template.
        script.bulletHolesArray = new[] { Obj("Hole A", hole.transform), Obj("Hole B", hole.transform) };
        script.bulletHolesArray[0].SetActive(false);
        script.bulletHolesArray[1].SetActive(false);
        Set(script, "audioSource", hole.AddComponent<AudioSource>());
        Set(script, "audioClip", new AudioClip[1]);
        return hole;
    }

    public static GameObject BulletShellPrefab()
    {
        GameObject shell = Prefab("Bullet Shell", typeof(Rigidbody), typeof(BoxCollider));
        // The shell's collider is 2 by 2 by 5 centimetres, at one unit per metre.
        shell.GetComponent<BoxCollider>().size = new Vector3(0.02f, 0.02f, 0.05f);
        BulletShells script = shell.AddComponent<BulletShells>();
        Set(script, "audioSource", shell.AddComponent<AudioSource>());
        Set(script, "audioClip", new AudioClip[1]);
        return shell;
    }

    public static GameObject MuzzleFlashPrefab()
    {
        GameObject flash = Prefab("Muzzle Flash");
        weapon_muzzleFlashMedium script = flash.AddComponent<weapon_muzzleFlashMedium>();
        // Both flash variants start inactive; the sprite child stays active.
        script.muzzleFlashes = new[] { Obj("Flash A", flash.transform), Obj("Flash B", flash.transform) };
        script.muzzleFlashes[0].SetActive(false);
        script.muzzleFlashes[1].SetActive(false);
        script.spriteFlash = Obj("Sprite", flash.transform);
        return flash;
    }

    public static GameObject BloodHitPrefab()
    {
        GameObject blood = Prefab("Blood Hit");
        // The blood effect carries its own nested template: a blood bubble with a Rigidbody.
        blood.AddComponent<Player_bloodHitEffect>().bloodBubblePrefab = Prefab("Blood Bubble", typeof(Rigidbody));
        return blood;
    }
}
