// The lobby's world pieces, and the prefabs that the level and the player spawn. Blank placeholders, each
// wired as its script needs.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    // The level's ParaCratePrefab. World builds it when there is none (again after Host.Reset).
    public static GameObject paraCratePrefab;

    // Along x = 20..80, and the targets in a row at x = -20; clear of the team spawn bounds round the origin.
    public static void World(Transform _root)
    {
        if (paraCratePrefab == null)
        {
            paraCratePrefab = ParaCratePrefab();
        }
        LiftPiece(_root, new Vector3(20, 0, 20));
        RideAlongPiece(_root, new Vector3(30, 0, 20));
        ProceduralPlatformsPiece(_root, new Vector3(60, 0, 40));
        TeleporterPiece(_root, new Vector3(20, 0, -20), new Vector3(75, 1, 0));
        DonationsPiece(_root, new Vector3(30, 0, -20));
        PhysicsTesterPiece(_root, new Vector3(40, 0, -20));
        JeepParts(Obj("Jeep", _root, new Vector3(50, 0, -20)));
        SniperDropParts(Obj("SniperDrop", _root, new Vector3(60, 0, -20)));
        Obj("OverHeadName", _root, new Vector3(70, 2.5f, -20)).AddComponent<DebugOverHeadNameDisplay>();
        TargetPieces(_root);

        GameObject kill = Obj("KillFloor", _root, new Vector3(0, -50, 0));
        kill.AddComponent<LevelKillFallingPlayerBoundry>();
        BoxOn(kill, Vector3.zero, new Vector3(1000, 2, 1000), true);
    }

    // A box collider on the object itself (Box makes a new object).
    static BoxCollider BoxOn(GameObject _gm, Vector3 _center, Vector3 _size, bool _trigger = false)
    {
        BoxCollider col = _gm.AddComponent<BoxCollider>();
        col.center = _center;
        col.size = _size;
        col.isTrigger = _trigger;
        return col;
    }

    // Moves itself up to LiftTop and back down once started; the trigger over its deck catches riders.
    static void LiftPiece(Transform _root, Vector3 _pos)
    {
        Transform top = Obj("LiftTop", _root, _pos + new Vector3(0, 8, 0)).transform;
        Transform bottom = Obj("LiftBottom", _root, _pos).transform;
        GameObject lift = Obj("Lift", _root, _pos);
        lift.AddComponent<NetworkIdentity>();
        PlatformMoveToCheckpoints mover = lift.AddComponent<PlatformMoveToCheckpoints>();
        mover.objectToMove = lift;
        mover.checkpointTransfrorms = new Transform[] { top, bottom };
        BoxOn(lift, new Vector3(0, 0.25f, 0), new Vector3(4, 0.5f, 4));
        BoxOn(lift, new Vector3(0, 1.5f, 0), new Vector3(4, 2, 4), true);
    }

    // RideAlongPlatform parents its riders; its parent RideAlongMover slides it out along z and back. The
    // trigger is a thin layer on the deck: it catches a rider's body, not the colliders the rider carries.
    static void RideAlongPiece(Transform _root, Vector3 _pos)
    {
        GameObject mover = Obj("RideAlongMover", _root, _pos);
        mover.AddComponent<MoveToCheckpointsArray>().checkpointTransforms = new Transform[]
        {
            Obj("RideAlongPoint1", _root, _pos + new Vector3(0, 0, 15)).transform,
            Obj("RideAlongPoint2", _root, _pos).transform
        };
        GameObject deck = Obj("RideAlongPlatform", mover.transform);
        deck.AddComponent<PlatformParentUser>();
        BoxOn(deck, new Vector3(0, 0.25f, 0), new Vector3(4, 0.5f, 4));
        BoxOn(deck, new Vector3(0, 0.6f, 0), new Vector3(4, 0.2f, 4), true);
    }

    // Not started: a Player entering the trigger starts them on the server.
    static void ProceduralPlatformsPiece(Transform _root, Vector3 _pos)
    {
        GameObject plat = Prefab("ProceduralPlatform", typeof(ProceduralPlatform));
        BoxOn(plat, Vector3.zero, new Vector3(3, 0.3f, 3));
        GameObject master = Obj("ProceduralPlatforms", _root, _pos);
        master.AddComponent<NetworkIdentity>();
        ProcedurallyMovePlatformArray array = master.AddComponent<ProcedurallyMovePlatformArray>();
        array.platformPrefab = plat;
        array.setNewTargetsEveryXSeconds = 5;
        array.randDistMin = new Vector3(-10, 2, -10);
        array.randDistMax = new Vector3(10, 8, 10);
        array.isStarted = false;
        BoxOn(master, new Vector3(0, 1.5f, 0), new Vector3(6, 3, 6), true);
    }

    static void TeleporterPiece(Transform _root, Vector3 _pos, Vector3 _dest)
    {
        GameObject tp = Obj("Teleporter", _root, _pos);
        tp.AddComponent<TeleportPlayer>().teleportDestTrans = Obj("TeleportDestination", _root, _dest).transform;
        BoxOn(tp, new Vector3(0, 1.5f, 0), new Vector3(3, 3, 3), true);
    }

    // The canvas starts hidden; the button opens the about page.
    static void DonationsPiece(Transform _root, Vector3 _pos)
    {
        GameObject corner = Obj("DonationsCorner", _root, _pos);
        DonationsPageOnTriggerEnter don = corner.AddComponent<DonationsPageOnTriggerEnter>();
        BoxOn(corner, new Vector3(0, 1.5f, 0), new Vector3(4, 3, 4), true);
        don.donationsCanvas = Add<Canvas>("DonationsCanvas", corner.transform);
        don.donationsCanvas.enabled = false;
        don.donateButton = Add<Button>("DonateButton", don.donationsCanvas.transform);
    }

    // Two falling boxes that go back to their spawn points every 14 s.
    static void PhysicsTesterPiece(Transform _root, Vector3 _pos)
    {
        GameObject tester = Obj("PhysicsTester", _root, _pos);
        PhysicsTester pt = tester.AddComponent<PhysicsTester>();
        pt.testOBJs = new GameObject[2];
        pt.testOBJsSpawnTrans = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            Vector3 at = new Vector3(i * 3 - 1.5f, 5, 0);
            pt.testOBJsSpawnTrans[i] = Obj("TestSpawn" + (i + 1), tester.transform, at).transform;
            pt.testOBJs[i] = Box("TestObject" + (i + 1), tester.transform, at, Vector3.one).gameObject;
            pt.testOBJs[i].AddComponent<Rigidbody>();
        }
    }

    // In a row at x = -20 facing the spawn, a piece for each tag the bullet treats apart (the ground is
    // "Terrain"; players and vehicles carry the others).
    static void TargetPieces(Transform _root)
    {
        GameObject tree = Obj("Tree", _root, new Vector3(-20, 0, -9));
        tree.tag = "Tree";
        tree.AddComponent<NetworkIdentity>();
        tree.AddComponent<Environment_Tree>();
        BoxOn(tree, new Vector3(0, 2, 0), new Vector3(0.6f, 4, 0.6f));

        GameObject piece = Obj("BuildingPiece", _root, new Vector3(-20, 0, -4));
        piece.tag = "BBreakPiece";
        piece.AddComponent<Rigidbody>().isKinematic = true;
        piece.AddComponent<Envi_BreakBuildingPiece>();
        BoxOn(piece, new Vector3(0, 1.25f, 0), new Vector3(0.5f, 2.5f, 2));

        GameObject ball = Obj("Ball", _root, new Vector3(-20, 0, 1));
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>().mass = 5;
        BoxOn(ball, new Vector3(0, 0.75f, 0), new Vector3(1.5f, 1.5f, 1.5f));

        GameObject dummy = Obj("BleedingDummy", _root, new Vector3(-20, 0, 5));
        dummy.tag = "BleedsWhenShot";
        dummy.AddComponent<Rigidbody>().mass = 70;
        BoxOn(dummy, new Vector3(0, 0.9f, 0), new Vector3(0.6f, 1.8f, 0.6f));
    }

    // Not tagged "Vehicle": a shot vehicle is looked up as a Biplane. The server syncs its pose and velocity.
    static GameObject JeepParts(GameObject _jeep)
    {
        _jeep.AddComponent<NetworkIdentity>();
        _jeep.AddComponent<Rigidbody>();
        SyncTransCust2 sync = _jeep.AddComponent<SyncTransCust2>();
        sync.isSyncingVel = true;
        sync.isRawSync = true;
        BoxOn(_jeep, new Vector3(0, 0.75f, 0), new Vector3(2, 1.5f, 4));
        Vehicle_Jeep jeep = _jeep.AddComponent<Vehicle_Jeep>();
        jeep.backAxle = Add<HingeJoint>("BackAxle", _jeep.transform, new Vector3(0, 0.4f, -1.3f)).transform;
        jeep.frontAxle = Add<HingeJoint>("FrontAxle", _jeep.transform, new Vector3(0, 0.4f, 1.3f)).transform;
        return _jeep;
    }

    static GameObject SniperDropParts(GameObject _drop)
    {
        _drop.AddComponent<NetworkIdentity>();
        _drop.AddComponent<Rigidbody>();
        BoxOn(_drop, new Vector3(0, 0.15f, 0), new Vector3(0.2f, 0.3f, 1.2f));
        _drop.AddComponent<Weapon_Drop_Sniper>();
        return _drop;
    }

    // The chute falls apart from the crate (the spring joint is a placeholder). RaycastTransZ sits far enough
    // under the crate that its 1x1x1 landing check (Default layer) does not find the crate's own collider.
    // CrateBroken starts inactive under CrateStatic, as OpenCrate's reparenting and SetActive(true) imply.
    public static GameObject ParaCratePrefab()
    {
        GameObject crate = Prefab("ParaCrate", typeof(NetworkIdentity));
        ParaCrate pc = crate.AddComponent<ParaCrate>();
        pc.mask = 1;

        Transform chute = Obj("Chute", crate.transform, new Vector3(0, 3, 0)).transform;
        pc.Chute = new GameObject[] { chute.gameObject };
        pc.rbCenter = Add<Rigidbody>("rbCenter", chute);
        pc.rbRing1 = new Rigidbody[] { Add<Rigidbody>("rbRing1a", chute, Vector3.right),
            Add<Rigidbody>("rbRing1b", chute, Vector3.left) };
        pc.rbRing2 = new Rigidbody[] { Add<Rigidbody>("rbRing2a", chute, Vector3.forward),
            Add<Rigidbody>("rbRing2b", chute, -Vector3.forward) };

        GameObject box = Obj("CrateStatic", crate.transform);
        BoxOn(box, Vector3.zero, Vector3.one);
        box.AddComponent<Rigidbody>();
        box.AddComponent<SpringJoint>();
        pc.CrateStatic = box;
        pc.CrateBone = Obj("CrateBone", box.transform, new Vector3(0, 0.6f, 0));
        pc.RaycastTransZ = Obj("RaycastTransZ", box.transform, new Vector3(0, -1.05f, 0)).transform;
        pc.SpawnTransM4 = Obj("SpawnTransM4", box.transform).transform;

        GameObject broken = Obj("CrateBroken", box.transform);
        for (int i = 0; i < 4; i++)
        {
            Vector3 at = new Vector3(i % 2 * 0.5f - 0.25f, 0, i / 2 * 0.5f - 0.25f);
            Box("Wood" + (i + 1), broken.transform, at, new Vector3(0.5f, 1, 0.5f)).gameObject
                .AddComponent<Rigidbody>();
        }
        broken.SetActive(false);
        pc.CrateBroken = broken;
        pc.BreakAudio = Add<AudioSource>("BreakAudio", crate.transform);

        // Used: 0 and 3 (with a Rigidbody), 2, and 4 (the cats, local, with a Rigidbody).
        pc.SpawnPrefabsAray = new GameObject[]
        {
            LootPrefab("DropM4"), LootPrefab("DropPogo"), LootPrefab("Coin"), LootPrefab("DropAK"), LootPrefab("Cat")
        };
        return crate;
    }

    static GameObject LootPrefab(string _name)
    {
        GameObject item = Prefab(_name, typeof(NetworkIdentity), typeof(Rigidbody));
        BoxOn(item, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f));
        return item;
    }

    // Tagged "Vehicle": a bullet hit reaches the plane by the collider's name.
    public static GameObject BiplanePrefab()
    {
        GameObject plane = Prefab("Biplane", typeof(NetworkIdentity), typeof(Rigidbody));
        plane.tag = "Vehicle";
        BoxOn(plane, new Vector3(0, 1, 0), new Vector3(6, 2, 5));
        Biplane biplane = plane.AddComponent<Biplane>();
        biplane.pilotPos = Obj("PilotPos", plane.transform, new Vector3(0, 1.2f, -0.5f)).transform;
        biplane.coPilotPos = Obj("CoPilotPos", plane.transform, new Vector3(0, 1.2f, -1.5f)).transform;
        return plane;
    }

    // Tagged "Animal": bullets pass it by.
    public static GameObject OstrichPrefab()
    {
        GameObject ostrich = Prefab("Ostrich", typeof(NetworkIdentity), typeof(Rigidbody));
        ostrich.tag = "Animal";
        BoxOn(ostrich, new Vector3(0, 1, 0), new Vector3(1, 2, 1.5f));
        Transform seat = Obj("PlayerAttach", ostrich.transform, new Vector3(0, 1.6f, 0)).transform;
        ostrich.AddComponent<Animal_Ostrich>().playterAttachTrans = seat;
        return ostrich;
    }

    public static GameObject JeepPrefab()
    {
        return JeepParts(Host.Prefab("Jeep"));
    }

    public static GameObject CloudPrefab()
    {
        return Prefab("Cloud", typeof(NetworkIdentity), typeof(Environment_Cloud));
    }
}
