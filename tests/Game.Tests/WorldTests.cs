using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Each test loads the lobby scene, moves a player or sets fields, advances simulated time through
/// Host.Step or Host.Run, and then asserts on the state of world objects. Three-argument
/// Assert.Equal calls on numbers compare after rounding to the given number of decimal places.
/// </summary>
public class WorldTests : LobbyTest
{
    /// <summary>
    /// Builds the level's crate prefab at the given position and spawns it as a networked object.
    /// The single Step lets its first frame run before the caller inspects it.
    /// </summary>
    static ParaCrate Crate(Vector3 _pos)
    {
        GameObject crate = Object.Instantiate(Level().ParaCratePrefab, _pos, Quaternion.identity);
        NetworkServer.Spawn(crate);
        Host.Step();
        return crate.GetComponent<ParaCrate>();
    }

    [Fact]
    public void C1_CrateLandsOnceFreesTheChuteAndGoesAfter300s()
    {
        HostLevel();
        ParaCrate crate = Crate(new Vector3(-20f, 6f, 20f));

        // The asserts below expect a drop from height 6 to be finished within two simulated
        // seconds.
        Host.Run(2f);

        Assert.True(crate.isLanded);
        // Landing must detach the crate: the spring joint is gone, the bone is unparented with its
        // own Rigidbody, and the static body weighs 50.
        Assert.Null(crate.CrateStatic.GetComponent<SpringJoint>());
        Assert.Null(crate.CrateBone.transform.parent);
        Assert.NotNull(crate.CrateBone.GetComponent<Rigidbody>());
        Assert.Equal(50f, crate.CrateStatic.GetComponent<Rigidbody>().mass);
        Assert.All(crate.CrateStatic.GetComponentsInChildren<Collider>(), c => Assert.Equal("CrateOpen", c.tag));
        Host.Run(10f);
        // Unity's overloaded == reports a destroyed object as null while the C# reference stays
        // set, so Assert.Null would not see the destruction.
        Assert.True(crate.Chute[0] == null);
        Assert.Single(crate.CrateBone.GetComponentsInChildren<BoxCollider>());
        // With one-second frames the wait runs in few steps; 2 + 10 + 290 = 302 seconds in total,
        // just past the 300-second lifetime.
        Host.frameTime = 1f;
        Host.Run(290f);
        Assert.True(crate == null);
    }

    [Fact]
    public void C2_OpenCrateBreaksItOnceWithLootThenRemovesIt()
    {
        HostLevel();
        ParaCrate crate = Crate(new Vector3(-20f, 0.6f, 20f));

        // Opening twice checks that the break happens once: exactly one weapon drop and two or
        // three coins are expected below.
        crate.OpenCrate();
        crate.OpenCrate();
        Host.Step();

        Assert.False(crate.CrateStatic.activeSelf);
        Assert.True(crate.CrateBroken.activeSelf);
        Assert.True(crate.BreakAudio.isPlaying);
        // More than one distinct velocity shows the wood pieces were pushed separately, not all
        // given one shared velocity.
        Assert.True(crate.CrateWood.Select(w => w.velocity).Distinct().Count() > 1);
        Assert.Equal(1, Count("DropM4(Clone)") + Count("DropAK(Clone)"));
        Assert.InRange(Count("Coin(Clone)"), 2, 3);
        // 10.1 seconds lands just past a ten-second removal.
        Host.Run(10.1f);
        Assert.True(crate == null);
    }

    [Fact]
    public void C3_SyncForNewPlayerLandsOnlyALandedCrate()
    {
        HostLevel();
        ParaCrate crate = Crate(new Vector3(-20f, 40f, 20f));

        // Passing false must leave the crate unlanded, and passing true then lands it at the sent
        // position.
        crate.RpcSyncForNewPlayer(new Vector3(-20f, 1f, 20f), false);
        Assert.False(crate.isLanded);
        crate.RpcSyncForNewPlayer(new Vector3(-20f, 1f, 20f), true);

        Assert.True(crate.isLanded);
        Assert.Equal(new Vector3(-20f, 1f, 20f), crate.CrateStatic.transform.position);
        // The chute is checked only after a step because its removal happens in a later frame.
        Host.Step();
        Assert.True(crate.Chute[0] == null);
    }

    [Fact]
    public void C4_PlayerStartsTheLiftWhichGoesUpAndBackThenStops()
    {
        GameObject me = HostLevel();
        PlatformMoveToCheckpoints lift = Find<PlatformMoveToCheckpoints>("Lift");

        // This spot sits on the lift, whose resting position is (20, 0, 20), and two steps let the
        // trigger register the player.
        me.transform.position = new Vector3(20f, 0.6f, 20f);
        Host.Step(2);
        Assert.True(lift.isStarted);
        // The target leaves checkpoint 0 once the lift reaches it and turns back, which the next
        // assert expects at height 8.
        while (lift.moveToTargetTrans == lift.checkpointTransfrorms[0])
        {
            Host.Step();
        }
        Assert.Equal(8f, lift.transform.position.y, 1);
        // The rider steps off at the top: a rider still on the stopped lift starts it again.
        me.transform.position = new Vector3(0f, 1f, -10f);
        // This wait fits a descent of 8 units at 7 units per second, about 1.14 seconds, plus 0.1
        // seconds of slack.
        Host.Run(8f / 7f + 0.1f);

        Assert.Equal(0f, lift.transform.position.y, 1);
        Assert.Null(lift.moveToTargetTrans);
        // Three more seconds confirm that the lift stays stopped at the bottom with no target.
        Host.Run(3f);
        Assert.Equal(0f, lift.transform.position.y, 1);

        // A player joining now finds the lift stopped where it is.
        lift.SyncForNewPlayer();
        Host.Run(1f);
        Assert.Null(lift.moveToTargetTrans);
        Assert.Equal(0f, lift.transform.position.y, 1);
    }

    [Fact]
    public void C4_SyncForNewPlayerResendsOnlyAStartedTarget()
    {
        HostLevel();
        PlatformMoveToCheckpoints lift = Find<PlatformMoveToCheckpoints>("Lift");

        // An unstarted lift must gain no target and stay at its resting position after the sync.
        lift.SyncForNewPlayer();
        Assert.Null(lift.moveToTargetTrans);
        Assert.Equal(new Vector3(20f, 0f, 20f), lift.transform.position);

        lift.isStarted = true;
        lift.SyncForNewPlayer();
        Assert.Same(lift.checkpointTransfrorms[0], lift.moveToTargetTrans);
    }

    [Fact]
    public void C5_RideAlongParentsThePlayerAndMoves()
    {
        GameObject me = HostLevel();
        Transform mover = GameObject.Find("RideAlongMover").transform;

        // Standing on the ride-along platform must parent the player to it and start the mover.
        me.transform.position = new Vector3(30f, 0.6f, 20f);
        Host.Step(2);

        Assert.Equal("RideAlongPlatform", me.transform.parent.name);
        // The ragdoll colliders must stay under Bones even though the player root is reparented.
        Assert.All(me.GetComponent<Player_Ragdoll>().colArray, c => Assert.Equal("Bones", c.transform.parent.name));
        Assert.True(mover.GetComponent<MoveToCheckpointsArray>().StartPlatform);
        Host.Run(1f);
        Assert.True(mover.position.z > 25f);
        // The parent is cleared before moving away, and the step then checks that leaving does not
        // parent the player again.
        me.transform.parent = null;
        me.transform.position = new Vector3(0f, 1f, -10f);
        Host.Step(2);
        Assert.Null(me.transform.parent);
    }

    [Fact]
    public void C6_PlayerStartsTenPlatformsInTheirBox()
    {
        GameObject me = HostLevel();
        ProcedurallyMovePlatformArray array = Find<ProcedurallyMovePlatformArray>("ProceduralPlatforms");

        // This position lies inside the platform box, so ten platforms are spawned with heights
        // from 2 to 8 and targets from x 50 to 70.
        me.transform.position = new Vector3(60f, 0.6f, 40f);
        Host.Step(2);

        Assert.True(array.isStarted);
        Assert.Equal(10, Count("ProceduralPlatform(Clone)"));
        Assert.All(array.platformsTrans, p => Assert.InRange(p.position.y, 2f, 8f));
        Assert.All(array.platformsScript, p => Assert.InRange(p.targetPos.x, 50f, 70f));
    }

    [Fact]
    public void C6_ClientBuildsAutoStartedPlatformsOnTheFirstFormation()
    {
        Host.LoadScene("Level0_Lobby");
        ProcedurallyMovePlatformArray array = Find<ProcedurallyMovePlatformArray>("ProceduralPlatforms");
        // Presetting isStarted makes the array auto-started, and the step lets it set up before
        // the formation arrives.
        array.isStarted = true;
        Host.Step();

        // RpcFormation is non-public, so reflection invokes it directly with seed 42, as though
        // the call had arrived.
        typeof(ProcedurallyMovePlatformArray).GetMethod("RpcFormation", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(array, new object[] { 42 });

        Assert.Equal(10, Count("ProceduralPlatform(Clone)"));
        Assert.All(array.platformsScript, p => Assert.InRange(p.targetPos.y, 2f, 8f));
    }

    [Theory]
    [InlineData("Line")]
    [InlineData("Rand")]
    [InlineData("RandInsideSphere")]
    [InlineData("RandOutsideSphere")]
    public void C6_FormationsAgreeForOneSeed(string _formation)
    {
        HostLevel();
        ProcedurallyMovePlatformArray source = Find<ProcedurallyMovePlatformArray>("ProceduralPlatforms");
        source.isStarted = true;
        // Both copies inherit the same seed and formation, so their layouts must agree apart from
        // where each copy stands.
        source.seed = 42;
        source.formaion = _formation;
        ProcedurallyMovePlatformArray a = Object.Instantiate(source.gameObject, new Vector3(0f, 0f, 100f), Quaternion.identity).GetComponent<ProcedurallyMovePlatformArray>();
        ProcedurallyMovePlatformArray b = Object.Instantiate(source.gameObject, new Vector3(100f, 0f, 100f), Quaternion.identity).GetComponent<ProcedurallyMovePlatformArray>();

        Host.Step();

        for (int i = 0; i < 10; i++)
        {
            // Subtracting each array's position removes the 100-unit offset between the copies
            // before their targets are compared.
            Assert.True(Vector3.Distance(a.platformsScript[i].targetPos - a.transform.position, b.platformsScript[i].targetPos - b.transform.position) < 0.001f);
            Assert.Equal(a.platformsScript[i].platformMoveSpeed, b.platformsScript[i].platformMoveSpeed, 3);
        }
        // The first and last targets must differ, so a formation that put every platform on one
        // point fails.
        Assert.NotEqual(a.platformsScript[0].targetPos - a.transform.position, a.platformsScript[9].targetPos - a.transform.position);
    }

    [Fact]
    public void C7_TeleporterMovesThePlayerToItsDestination()
    {
        GameObject me = HostLevel();

        // Touching the teleporter must place the player within 0.1 of (75, 1, 0) after a single
        // step.
        me.transform.position = new Vector3(20f, 0.6f, -20f);
        Host.Step();

        Assert.True(Vector3.Distance(new Vector3(75f, 1f, 0f), me.transform.position) < 0.1f);
    }

    [Fact]
    public void C8_KillFloorKillsOnlySevenSecondsAfterTheLastDeath()
    {
        GameObject me = HostLevel();
        Player_Health health = me.GetComponent<Player_Health>();

        // Falling just after spawning must not kill, because a death is allowed only seven seconds
        // after the last one.
        me.transform.position = new Vector3(0f, -50f, 0f);
        Host.Step();
        Assert.False(health.isDead);

        me.transform.position = new Vector3(0f, 1f, 0f);
        // After seven seconds at a safe height the same fall kills: health reaches 0 and the death
        // time is set to the current time.
        Host.Run(7f);
        me.transform.position = new Vector3(0f, -50f, 0f);
        Host.Step();
        Assert.True(health.isDead);
        Assert.Equal(0, health.health);
        Assert.Equal(Time.time, me.GetComponent<Player_Death>().timeOfLastDeath, 1);
    }

    [Fact]
    public void C9_DonationsCornerShowsTheLinkWhileInside()
    {
        GameObject me = HostLevel();
        DonationsPageOnTriggerEnter corner = Find<DonationsPageOnTriggerEnter>("DonationsCorner");

        me.transform.position = new Vector3(30f, 0.6f, -20f);
        Host.Step();
        Assert.True(corner.donationsCanvas.enabled);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // The click is checked through the logged URL call.
        Assert.True(Host.Click("DonateButton"));
        Assert.True(Logged("OpenURL: http://www.game-studio.example/about.html"));

        // Leaving the corner must hide the canvas and lock the cursor again.
        me.transform.position = new Vector3(0f, 1f, -10f);
        Host.Step();
        Assert.False(corner.donationsCanvas.enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void C11_DroppedSniperGoesAfter20Seconds()
    {
        HostLevel();
        GameObject drop = GameObject.Find("SniperDrop");

        // The checks at 19.5 and 20.5 seconds bracket a 20-second lifetime.
        Host.Run(19.5f);
        Assert.False(drop == null);
        Host.Run(1f);
        Assert.True(drop == null);
    }

    [Fact]
    public void C12_TestObjectsGoBackEvery14Seconds()
    {
        HostLevel();
        Rigidbody box = GameObject.Find("TestObject1").GetComponent<Rigidbody>();
        Vector3 spawn = GameObject.Find("TestSpawn1").transform.position;

        Host.Run(13.5f);
        Assert.True(box.transform.position.y < 2f);
        // The box is stepped until it jumps back above height 2, which should happen at 14
        // seconds, near its spawn height and almost at rest.
        while (box.transform.position.y < 2f)
        {
            Host.Step();
        }

        Assert.Equal(14f, Time.time, 1);
        Assert.Equal(spawn.y, box.transform.position.y, 1);
        Assert.True(box.velocity.magnitude < 0.5f);
    }

    [Fact]
    public void S1_ServerSendsPoseOnlyPastItsThresholds()
    {
        HostLevel();
        GameObject jeep = GameObject.Find("Jeep");
        SyncTransCust2 sync = jeep.GetComponent<SyncTransCust2>();
        // Gravity is off so that the raised jeep keeps its height while velocity alone moves it.
        jeep.GetComponent<Rigidbody>().useGravity = false;

        jeep.transform.position += new Vector3(0f, 2f, 0f);
        jeep.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        jeep.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 4f);
        Host.Step(10);
        Assert.Equal(jeep.transform.position.z, sync.NetworkPos.z, 1);
        Assert.Equal(90f, ((Vector3)Field(sync, "Rot")).y, 1);
        Assert.Equal(new Vector3(0f, 0f, 4f), (Vector3)Field(sync, "Vel"));

        jeep.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Host.Step(10);
        Vector3 sent = sync.NetworkPos;
        // A 0.02 shift must leave the sent position unchanged while 0.05 must resend it, so the
        // threshold lies between the two.
        jeep.transform.position = sent + new Vector3(0.02f, 0f, 0f);
        Host.Step(10);
        Assert.Equal(sent, sync.NetworkPos);
        jeep.transform.position = sent + new Vector3(0.05f, 0f, 0f);
        Host.Step(10);
        Assert.True(Vector3.Distance(jeep.transform.position, sync.NetworkPos) < 0.001f);
    }

    [Fact]
    public void S1_ClientSnapsToReceivedPoseButSkipsZero()
    {
        Host.LoadScene("Level0_Lobby");
        SyncTransCust2 sync = Find<SyncTransCust2>("Jeep");
        Host.Step();

        sync.NetworkPos = new Vector3(5f, 6f, 7f);
        Host.Step();
        Assert.Equal(new Vector3(5f, 6f, 7f), sync.transform.position);
        sync.transform.position = new Vector3(5f, 0f, 7f);
        // A zero position must be ignored, so the jeep stays at (5, 0, 7).
        sync.NetworkPos = Vector3.zero;
        Host.Step();
        Assert.Equal(new Vector3(5f, 0f, 7f), sync.transform.position);
    }

    [Fact]
    public void S1_ClientLerpsToTheReceivedLocalRotation()
    {
        Host.LoadScene("Level0_Lobby");
        SyncTransCust2 sync = Find<SyncTransCust2>("Jeep");
        sync.isRawSync = false;
        sync.isLerpSync = true;
        sync.transform.parent = new GameObject("JeepCarrier").transform;
        // The carrier is turned 90 degrees, so world yaw and local yaw differ, and the assert
        // shows the received rotation is applied locally.
        sync.transform.parent.rotation = Quaternion.Euler(0f, 90f, 0f);
        Host.Step();

        sync.NetworkRot = new Vector3(0f, 30f, 0f);
        Host.Run(1f);
        Assert.Equal(30f, sync.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void E1_OverHeadNameFacesTheCameraEveryTwoSeconds()
    {
        HostLevel();
        Transform label = GameObject.Find("OverHeadName").transform;

        // 2.1 seconds lies just past the two-second turn interval.
        Host.Run(2.1f);

        Vector3 toCam = (Camera.main.transform.position - label.position).normalized;
        // A dot product above 0.99 means the label's forward is within about 8 degrees of the
        // direction to the camera.
        Assert.True(Vector3.Dot(label.forward, toCam) > 0.99f);
    }
}
