/*
 * Tests the pooled-character "plo" game through the test host's frame stepping, simulated input
 * and captured GUI labels, on three scenes: the PreLoadedObjects scene, the hosted plo network
 * scene and the StressTest scene. Static helpers find the pool and scene master by type, load or
 * host a scene, and map a blast kind to its ring array. Each test begins by loading or hosting a
 * scene, and time advances only through Host.Step and Host.Run. Because of that, asserted
 * positions, speeds and angles depend on the exact number of frames or seconds each test runs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PloTests : GameTest
{
    /// <summary>
    /// Looks the pool up by type on every call instead of caching it, so it follows whichever scene
    /// the current test loaded.
    /// </summary>
    static PreLoadedObjects Pool() => Object.FindObjectOfType<PreLoadedObjects>();

    static NetworkSceneMaster SceneMaster() => Object.FindObjectOfType<NetworkSceneMaster>();

    /// <summary>
    /// Valid for indexes 0 to 99. After PloHost, slot 0 is the local player's character and the
    /// other slots stay bots.
    /// </summary>
    static playerPlugInScript Character(int _id) => Pool().playerPLO_PIPScripts[_id];

    static PreLoadedObjects LoadPool()
    {
        // The load alone fills the pool; G1 asserts on it with no extra step.
        Host.LoadScene("PreLoadedObjects");
        return Pool();
    }

    // Hosts the plo scene; the local pMaster asks for a character in its Start.
    static pMaster PloHost()
    {
        Scenes.PloHost();
        // Two frames give Start time to bind a character. FullPool steps the same two frames.
        Host.Step(2);
        // Single throws unless exactly one pMaster is local, so this also checks that hosting made
        // only one local player.
        return Object.FindObjectsOfType<pMaster>().Single(p => p.isLocalPlayer);
    }

    static GameObject[] Blasts(PreLoadedObjects _pool, int _kind)
    {
        // Kind 0 is the local player's ring, 1 the dummies' ring, and any other value the server
        // bots' ring. This matches the third argument of UseALazerBlast.
        return _kind == 0 ? _pool.lazerBlastsLocalPlayer : _kind == 1 ? _pool.lazerBlastsDummys : _pool.lazerBlastsServerBots;
    }

    // The bound character, moved into the open, facing +z.
    static playerPlugInScript OpenCharacter()
    {
        playerPlugInScript pip = PloHost().PIPScript;
        // Only the position is changed, so the character keeps its spawned rotation.
        pip.trans.position = new Vector3(-30, 0, -30);
        return pip;
    }

    // Average velocity over 1 s, after 0.75 s to reach the cap.
    static Vector3 Speed(playerPlugInScript _pip)
    {
        Host.Run(0.75f);
        Vector3 start = _pip.trans.position;
        // Displacement over exactly one second is the mean velocity in units per second, so a z of
        // 3.3 means 3.3 forward per second.
        Host.Run(1);
        return _pip.trans.position - start;
    }

    static Animator Anim(playerPlugInScript _pip) => _pip.ploPlayerAnimScript.anim;

    [Fact]
    public void G1_AwakeFillsThePool()
    {
        PreLoadedObjects pool = LoadPool();

        Assert.Equal(100, pool.playersPLO.Length);
        Assert.Equal("playerPLO23", pool.playersPLO[23].name);
        Assert.Equal(new Vector3(3, 0, 2), pool.playersPLO[23].transform.position);
        Assert.Equal(23, pool.playerPLO_PIPScripts[23].playerArrayID);
        // Every pooled character starts as a bot that points back at this pool.
        Assert.All(pool.playerPLO_PIPScripts, p => Assert.True(p.isBot && p.ploScript == pool));
        Assert.Equal(10, pool.lightsPLO.Length);
        Assert.All(pool.lightsPLO, l => Assert.False(l.enabled));
        // Ring sizes are 30 for kind 0, 200 for kind 1 and 100 for kind 2; the ring-buffer theory
        // below reuses these numbers.
        Assert.Equal(new[] { 30, 200, 100 }, new[] { 0, 1, 2 }.Select(k => Blasts(pool, k).Length));
        Assert.All(pool.lazerBlastsDummys, b => Assert.True(b.GetComponent<ploProjectileLazerBlast>().isDummy && !b.activeSelf));
        Assert.All(pool.lazerBlastsLocalPlayer, b => Assert.False(b.GetComponent<ploProjectileLazerBlast>().isDummy));
        // Server-bot blasts share the scene master's bot script.
        Assert.All(pool.lazerBlastsServerBots, b => Assert.Same(SceneMaster().nsmBotsScript, b.GetComponent<ploProjectileLazerBlast>().nsmBotsScript));
        Assert.All(pool.lazerBlastsServerBots, b => Assert.True(b.GetComponent<ploProjectileLazerBlast>().isServerBot));
    }

    [Fact]
    public void G2_UseALazerBlastPlacesALitBlast()
    {
        PreLoadedObjects pool = LoadPool();

        // The first kind-0 shot takes local blast slot 0 and light slot 0, and copies the given
        // position and euler rotation.
        pool.UseALazerBlast(new Vector3(1, 2, 3), new Vector3(0, 90, 0), 0);

        GameObject blast = pool.lazerBlastsLocalPlayer[0];
        Light light = pool.lightsPLO[0];
        Assert.True(blast.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), blast.transform.position);
        Assert.Equal(90, blast.transform.eulerAngles.y, 3);
        Assert.True(light.enabled);
        Assert.Equal(LightShadows.None, light.shadows);
        // The light is parented to the blast so it travels with it, and it casts no shadows.
        Assert.Same(blast.transform, light.transform.parent);
        Assert.Equal(new Vector3(1, 2, 3), light.transform.position);
        Assert.False(pool.lightsPLO[1].enabled);
    }

    // One shot of another kind first: the ten lights are shared, the blasts are not.
    [Theory]
    [InlineData(0, 30)]
    [InlineData(1, 200)]
    [InlineData(2, 100)]
    public void Pool_RingBuffersWrapAndShareTenLights(int _kind, int _size)
    {
        PreLoadedObjects pool = LoadPool();
        // Worked case for kind 0 with size 30: this shot takes light 0, then shot i takes light
        // (i+1) mod 10. Shot 29 gets light 0 and shot 30 gets light 1.
        pool.UseALazerBlast(Vector3.up, Vector3.zero, (_kind + 1) % 3);

        // Using <= gives size+1 shots, so the last shot wraps back into slot 0. For size 30, slot
        // 0 ends at x 30 and slot 29 keeps x 29.
        for (int i = 0; i <= _size; i++)
        {
            pool.UseALazerBlast(new Vector3(i, 5, 0), Vector3.zero, _kind);
        }

        GameObject[] blasts = Blasts(pool, _kind);
        Assert.Equal(new Vector3(_size, 5, 0), blasts[0].transform.position);
        Assert.Equal(new Vector3(_size - 1, 5, 0), blasts[_size - 1].transform.position);
        Assert.True(blasts[_size - 1].activeSelf);
        Assert.Same(blasts[0].transform, pool.lightsPLO[1].transform.parent);
        Assert.Same(blasts[_size - 1].transform, pool.lightsPLO[0].transform.parent);
        Assert.All(pool.lightsPLO, l => Assert.True(l.enabled));
    }

    [Fact]
    public void G3_LocalPlayerBindsToTheNextPooledCharacter()
    {
        pMaster master = PloHost();
        PreLoadedObjects pool = Pool();

        // The first bind takes slot 0 and advances the iterator from 0 to 1.
        Assert.Same(pool.playerPLO_PIPScripts[0], master.PIPScript);
        Assert.False(master.PIPScript.isBot);
        Assert.Same(master, master.PIPScript.playerWhoIsControllingMeMasterScript);
        Assert.Equal(1, pool.playerSelectorItterator);
        Assert.Equal(1, SceneMaster().numOfPlayers);
        Assert.All(pool.lazerBlastsLocalPlayer, b => Assert.Same(master, b.GetComponent<ploProjectileLazerBlast>().pmScriptOfPlayer));
        Assert.Same(master.PIPScript.camTrans, master.playerCam.transform.parent);
        Assert.Equal(master.PIPScript.camTrans.position, master.playerCam.transform.position);
        Assert.True(master.playerCam.enabled);

        // A remote player's camera and audio listener are turned off, so only the local view
        // renders and listens.
        Camera remoteCam = RemotePlayer(Vector3.zero).GetComponent<pMaster>().playerCam;
        Assert.False(remoteCam.enabled);
        Assert.False(remoteCam.GetComponent<AudioListener>().enabled);
    }

    [Fact]
    public void FullPool_LeavesANewPlayerUnattached()
    {
        Scenes.PloHost();
        // Set before stepping, so Start finds no free slot left.
        Pool().playerSelectorItterator = 100;
        Host.Step(2);

        pMaster master = Object.FindObjectOfType<pMaster>();
        Assert.Null(master.PIPScript);
        Assert.Equal(1, SceneMaster().numOfPlayers);
        Assert.Equal(100, Pool().playerSelectorItterator);
        Assert.All(Pool().playerPLO_PIPScripts, p => Assert.True(p.isBot));
        // With no character to follow, the camera stays under the pMaster's own transform.
        Assert.Same(master.transform, master.playerCam.transform.parent);
        Assert.False(Logged("Exception"));
    }

    [Fact]
    public void G4_ButtonsAndMouseDriveTheCharacterAndCopiesSnapToTheRelay()
    {
        playerPlugInScript pip = OpenCharacter();
        Host.SetAxis("Mouse X", 1);
        Host.SetAxis("Mouse Y", 1);
        // Six frames at +1 on both axes should give yaw 5 and pitch 355. localEulerAngles reads 0
        // to 360, so 355 is -5: positive Mouse Y pitches negative.
        Host.Step(6);
        Host.SetAxis("Mouse X", 0);
        Host.SetAxis("Mouse Y", 0);
        Assert.Equal(5, pip.trans.eulerAngles.y, 2);
        Assert.Equal(355, pip.ploPlayerMoveScript.RotateX_Trans.localEulerAngles.x, 2);

        Host.PressButton("Forward");
        // Starting at z -30, half a second forward must pass z -29.5.
        Host.Run(0.5f);
        Assert.True(pip.ploPlayerMoveScript.isForward);
        Assert.True(Anim(pip).GetBool("Walk"));
        Assert.True(pip.trans.position.z > -29.5f);
        Host.ReleaseButton("Forward");
        Host.Step();
        Assert.False(pip.ploPlayerMoveScript.isForward);
        Assert.False(Anim(pip).GetBool("Walk"));

        pMaster remote = RemotePlayer(Vector3.zero).GetComponent<pMaster>();
        // This binds the remote player to character 5. The three commands then copy position,
        // rotation and animation code 11, which is expected to set Falling.
        remote.RpcConnectNetPlayerToPloCharacter(5);
        remote.pMoveScript.CallCmdSendPos(new Vector3(4, 0, 7));
        remote.pMoveScript.CallCmdSendRot(new Vector3(0, 90, 0));
        remote.pMoveScript.CallCmdAnimPlay(11);
        Host.Step();
        Assert.Equal(new Vector3(4, 0, 7), Character(5).trans.position);
        Assert.Equal(90, Character(5).trans.eulerAngles.y, 2);
        Assert.True(Anim(Character(5)).GetBool("Falling"));
    }

    [Theory]
    [InlineData(1, 270)]
    [InlineData(-1, 90)]
    public void G4_MouseYPitchStopsAtStraightUpOrDown(float _mouseY, float _pitch)
    {
        playerPlugInScript pip = OpenCharacter();
        Host.SetAxis("Mouse Y", _mouseY);
        // Three seconds of full input saturates the pitch: +1 stops at 270 (straight up) and -1 at
        // 90 (straight down).
        Host.Run(3);

        // Still turning, frame after frame: never past vertical (which reads as yaw 180).
        for (int i = 0; i < 4; i++)
        {
            Host.Step();
            Vector3 angles = pip.ploPlayerMoveScript.RotateX_Trans.localEulerAngles;
            Assert.Equal(_pitch, angles.x, 1);
            Assert.Equal(0, angles.y, 1);
        }
    }

    [Fact]
    public void G5_WalkCapAndJumpImpulse()
    {
        playerPlugInScript pip = OpenCharacter();

        Host.PressButton("Forward");
        // The walk cap is expected near 3.3 per second.
        Assert.InRange(Speed(pip).z, 3.2f, 3.75f);
        Host.ReleaseButton("Forward");
        Host.TapButton("Jump");
        // 250 divided by 70 is about 3.57, which sits just above the asserted range once gravity
        // is taken off.
        Host.Step(2);

        // 250 on a 70 kg body, less a fixed step or two of gravity.
        Assert.InRange(pip.rb.velocity.y, 3.1f, 3.6f);
    }

    /// <summary>
    /// Walk 3.3 × 0.7 = 2.31 and run 5.8 × 0.7 = 4.06 give the diagonal rows. The backward row
    /// expects walk values even with Run held: 3.3 sideways and 2.31 back.
    /// </summary>
    [Theory]
    [InlineData("Forward,Run", 0, 5.8f)]
    [InlineData("Forward,Strafe Left", -2.31f, 2.31f)]
    [InlineData("Forward,Strafe Right,Run", 4.06f, 4.06f)]
    [InlineData("Backwards,Strafe Right,Run", 3.3f, -2.31f)]
    public void Move_RunCapNeedsForwardAndDiagonalsTake70Percent(string _buttons, float _x, float _z)
    {
        playerPlugInScript pip = OpenCharacter();
        foreach (string button in _buttons.Split(','))
        {
            Host.PressButton(button);
        }

        Vector3 v = Speed(pip);

        // The tolerance is asymmetric, from 0.15 under to 0.45 over the expected magnitude.
        Assert.InRange(Mathf.Abs(v.x), Mathf.Abs(_x) - 0.15f, Mathf.Abs(_x) + 0.45f);
        Assert.InRange(Mathf.Abs(v.z), Mathf.Abs(_z) - 0.15f, Mathf.Abs(_z) + 0.45f);
        // A zero x passes when 0 is expected, but z must strictly share the expected sign.
        Assert.True(_x * v.x >= 0 && _z * v.z > 0);
    }

    // A bot is never ground-checked, so only the lockout stops a second impulse.
    [Fact]
    public void Jump_IsLockedOutFor02Seconds()
    {
        LoadPool();
        ploPlayerMove move = Character(5).ploPlayerMoveScript;
        Rigidbody rb = Character(5).rb;

        move.PlayerJump();
        // Two calls in one frame give one impulse, so the reading stays inside the single-jump
        // range.
        move.PlayerJump();
        Host.Step(2);
        float first = rb.velocity.y;
        Assert.InRange(first, 3.1f, 3.6f);
        Host.Run(0.1f);
        // At 0.1 s the call is ignored, and the speed only decays under gravity.
        move.PlayerJump();
        Host.Step(2);
        Assert.True(rb.velocity.y < first - 1);
        Host.Run(0.1f);
        // At 0.2 s the jump is accepted. The impulse adds to the speed still left, so the result
        // beats the first reading.
        move.PlayerJump();
        Host.Step(2);
        Assert.True(rb.velocity.y > first);
    }

    [Fact]
    public void MenuWalker_WrapsToXMinus20AndWalksOn()
    {
        LoadPool();
        playerPlugInScript walker = Character(99);
        // Placed at x 20.5, past the wrap edge, and facing +x.
        walker.trans.position = new Vector3(20.5f, 0, 40);
        walker.trans.eulerAngles = new Vector3(0, 90, 0);
        walker.ploPlayerMoveScript.isMenuRunning = true;

        // One step wraps x to -20, picks y and z inside the asserted ranges, starts Walk and sets
        // a speed multiplier between 0.8 and 1.3.
        Host.Step();
        Vector3 start = walker.trans.position;
        Assert.Equal(-20, start.x, 1);
        Assert.InRange(start.y, 1, 4);
        Assert.InRange(start.z, 1, 20);
        Assert.True(Anim(walker).GetBool("Walk"));
        Assert.InRange(walker.ploPlayerMoveScript.moveSpeedMultiplyer, 0.8f, 1.3f);
        Host.Run(1);
        Assert.True(walker.trans.position.x > start.x + 1);
    }

    [Fact]
    public void G6_AnimatorIKTakesTheLookAndHandTargets()
    {
        LoadPool();
        ploPlayerAnimations anims = Character(0).ploPlayerAnimScript;
        // With no left-hand target, character 1's left-hand IK position weight drops to 0, while
        // character 0 keeps both hand goals.
        Character(1).ploPlayerAnimScript.ikTargetLeftHand = null;

        Host.Step();

        Assert.Equal(anims.LookAtTarget.position, anims.anim.lookAtPosition);
        Assert.Equal(new[] { 1, 0.3f, 1, 0, 0.5f }, anims.anim.lookAtWeights);
        Assert.Equal(anims.ikTargetRightHand.position, anims.anim.GetIKPosition(AvatarIKGoal.RightHand));
        Assert.Equal(anims.ikTargetLeftHand.position, anims.anim.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(1, anims.anim.GetIKRotationWeight(AvatarIKGoal.LeftHand));
        Assert.Equal(0, Character(1).ploPlayerAnimScript.anim.GetIKPositionWeight(AvatarIKGoal.LeftHand));
    }

    // Same seed on two bots: every peer puts a bot at the same spot. The net player's character stays down.
    [Fact]
    public void G7_BotsRagdollAndRespawnAtTheSeededSpot_NetPlayerDoesNot()
    {
        playerPlugInScript player = PloHost().PIPScript;
        playerPlugInScript bot = Character(3), twin = Character(77);
        foreach (playerPlugInScript pip in new[] { player, bot, twin })
        {
            // All three characters die with the same argument, 42.
            pip.ploPlayerHealthScript.PlayerDie(42);
        }

        ploPlayerHealth health = bot.ploPlayerHealthScript;
        Assert.True(health.isDead);
        Assert.True(bot.rb.isKinematic);
        Assert.False(bot.ploPlayerMoveScript.playerMoveCol.enabled);
        Assert.False(Anim(bot).enabled);
        // Hitbox colliders sit on layer 26 while dead and return to layer 11 after respawn, and
        // the ragdoll bodies go non-kinematic.
        Assert.All(health.hitboxCols, c => Assert.Equal(26, c.gameObject.layer));
        Assert.All(health.hitboxRBs, r => Assert.False(r.isKinematic));

        // Three seconds is enough for both bots to respawn.
        Host.Run(3);

        Assert.False(health.isDead);
        Assert.False(bot.rb.isKinematic);
        Assert.True(bot.ploPlayerMoveScript.playerMoveCol.enabled);
        Assert.All(health.hitboxCols, c => Assert.Equal(11, c.gameObject.layer));
        // The first hitbox is reset to local (0, 1.6, 0) after the ragdoll moved it.
        Assert.Equal(new Vector3(0, 1.6f, 0), health.hitboxCols[0].transform.localPosition);
        Vector3 spot = bot.trans.position;
        Assert.Equal(spot, twin.trans.position);
        // x is a whole number within -10 to 9, and z stays in the same range.
        Assert.Equal(System.Math.Round(spot.x), spot.x);
        Assert.InRange(spot.x, -10, 9);
        Assert.InRange(spot.y, 1.8f, 2.5f);
        Assert.InRange(spot.z, -10, 9);
        Assert.True(player.ploPlayerHealthScript.isDead);
    }

    // The blast starts just in front of bot 9's move collider, facing it, below the hitboxes.
    [Theory]
    [InlineData(0, 0, 1)]
    [InlineData(1, 100, 0)]
    [InlineData(2, 0, 1)]
    public void G8_BlastHitsACharacterByKind(int _kind, int _health, int _kills)
    {
        PloHost();
        playerPlugInScript victim = Character(9);
        GameObject blast = Blasts(Pool(), _kind)[0];
        // A zero rotation makes the blast fly along +z toward bot 9.
        Pool().UseALazerBlast(new Vector3(9, 0.5f, -0.7f), Vector3.zero, _kind);

        Host.Step();
        // One step moves the blast 0.25 units, from -0.7 to -0.45.
        Assert.Equal(-0.45f, blast.transform.position.z, 3);
        Host.Step(2);

        // Two more steps reach the victim and switch the blast off. Kinds 0 and 2 kill; the dummy
        // kind 1 leaves health at 100 and the kill count at 0.
        Assert.False(blast.activeSelf);
        Assert.Equal(_health, victim.ploPlayerHealthScript.health);
        Assert.Equal(_health == 0, victim.ploPlayerHealthScript.isDead);
        Assert.Contains(" Total Kills: " + _kills + " of 100", Host.GuiLabels);
    }

    [Fact]
    public void G9_LocalPlayerDrawsFpsPlayersAndKills()
    {
        PloHost();
        // One second lets the FPS label settle near 60.
        Host.Run(1);

        string fps = Host.GuiLabels.Single(l => l.StartsWith("FPS "));
        Assert.InRange(float.Parse(fps.Substring(4)), 59, 61);
        Assert.Contains("1 Players", Host.GuiLabels);
        Assert.Contains(" Total Kills: 0 of 100", Host.GuiLabels);
        RemotePlayer(Vector3.zero);
        // A remote player adds no second FPS label; only the local player draws it.
        Assert.Single(Host.GuiLabels, l => l.StartsWith("FPS "));
    }

    [Fact]
    public void T1_StressCharacterSpinsFollowsAndTakesInput()
    {
        Host.LoadScene("StressTest");
        aStressTestCharacter character = Object.FindObjectOfType<aStressTestCharacter>();

        Host.Run(1);

        // After one second, both lerp transforms are expected at yaw 70.
        Assert.Equal(70, character.lerpTrans_1.eulerAngles.y, 1);
        Assert.Equal(70, character.lerpTrans_2.eulerAngles.y, 1);
        Assert.True(Vector3.Distance(character.lerpOBJ_1.position, character.lerpTrans_1_Target.position) < 0.5f);
        Vector3 target = character.lerpTrans_2_Target.position;
        // The ray hit follows the target's x and z but is pinned to y 0.
        Assert.Equal(new Vector3(target.x, 0, target.z), character.rayHitObj2.position);
        // The only GUI label in this scene is a bare FPS number.
        Assert.InRange(float.Parse(Host.GuiLabels.Single()), 59, 61);

        Host.TapButton("Jump");
        Host.Step(2);
        // This jump is about twice the plo characters' 3.1 to 3.6 range.
        Assert.InRange(character.rb.velocity.y, 6.5f, 7.2f);
        Host.PressButton("Forward");
        Host.Run(0.3f);
        Assert.True(character.rb.velocity.z > 1);
        Assert.True(character.anim.GetBool("Walk"));
    }

    [Fact]
    public void T2_IKPullsHeadAndHandsToTheFollower()
    {
        Host.LoadScene("StressTest");
        // Three steps give the IK pass time to apply its goals.
        Host.Step(3);

        Animator anim = Object.FindObjectOfType<aStressTestAnimIK>().anim;
        Transform follower = GameObject.Find("Follower1").transform;
        Assert.Equal(follower.position, anim.lookAtPosition);
        // Unlike the plo look weights, all four leading weights are 1 here, and the last is 0.5.
        Assert.Equal(new float[] { 1, 1, 1, 1, 0.5f }, anim.lookAtWeights);
        foreach (AvatarIKGoal hand in new[] { AvatarIKGoal.RightHand, AvatarIKGoal.LeftHand })
        {
            Assert.Equal(follower.position, anim.GetIKPosition(hand));
            Assert.Equal(follower.rotation, anim.GetIKRotation(hand));
            Assert.Equal(1, anim.GetIKPositionWeight(hand));
            Assert.Equal(1, anim.GetIKRotationWeight(hand));
        }
    }
}
