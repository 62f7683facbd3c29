/*
 * Exercises the player in a hosted lobby level: spawning and team dress, scoring, admin-only
 * scaling and spawn keys, tree seeds, parenting, rocket pushes, ragdolls, and the bullet path from
 * the shot to damage, holes, shells, tracers and muzzle flash. LobbyTest holds the shared helpers.
 * Shoot turns the gun's recoil base toward a point, taps Fire1 and runs the clock, while Ahead,
 * Chest and Wall place targets relative to the player. Most tests take the local player from
 * HostLevel and a target from RemotePlayer, and call DevMode before checking features that need
 * admin.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The player's keys and shots and a few world pieces, for PlayerTests and WorldTests.
public abstract class LobbyTest : GameTest
{
    /// <summary>
    /// Only RecoilBaseTrans is turned, not the body. The default 3 seconds lets the shot and its
    /// effects settle. A time of 0 leaves the waiting to the caller, as
    /// B1_ShotDamagesThePlayerAndReportsIt does.
    /// </summary>
    protected static void Shoot(GameObject _shooter, Vector3 _at, float _seconds = 3f)
    {
        _shooter.GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans.LookAt(_at);
        Host.TapButton("Fire1");
        Host.Run(_seconds);
    }

    /// <summary>
    /// A body-shot target 1.1 units above the player's origin.
    /// </summary>
    protected static Vector3 Chest(GameObject _player) => _player.transform.position + new Vector3(0f, 1.1f, 0f);

    /// <summary>
    /// Counts active transforms with exactly this name, so clones are matched by their "(Clone)"
    /// suffix.
    /// </summary>
    protected static int Count(string _name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == _name);

    // A point straight ahead of the player, clear of its own body when shot at from its gun.
    protected static Vector3 Ahead(GameObject _player, float _dist, float _up = 0f) => _player.transform.position + _player.transform.forward * _dist + Vector3.up * _up;

    /// <summary>
    /// A 4 × 4 box collider, 0.02 thick, with no renderer. It is turned so its forward axis is
    /// _facing, and the tag lets a test give it a surface type.
    /// </summary>
    protected static GameObject Wall(string _name, Vector3 _pos, Vector3 _facing, string _tag = "Untagged")
    {
        GameObject wall = new GameObject(_name);
        wall.tag = _tag;
        wall.transform.position = _pos;
        wall.transform.rotation = Quaternion.LookRotation(_facing);
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.02f);
        return wall;
    }
}

public class PlayerTests : LobbyTest
{
    [Fact]
    public void P1_SpawnsOnTeam0WithNothingHeld()
    {
        GameObject me = HostLevel();
        Player_PickupItems items = me.GetComponent<Player_PickupItems>();
        // The player's team comes from the level's choice. Only team 1 wears the helmet, and
        // exactly one of the two body meshes is on.
        int team = Level().team1or2;

        Assert.Equal(team, me.GetComponent<Player_Team>().team1or2);
        // The spawn is within 3 units of the origin on x and z, at height 1.
        Assert.InRange(me.transform.position.x, -3f, 3f);
        Assert.InRange(me.transform.position.z, -3f, 3f);
        Assert.Equal(1f, me.transform.position.y, 1);
        Assert.Equal("None", items.equippedItem);
        Assert.All(items.heldItems, i => Assert.False(i.activeSelf));
        Assert.Equal((team == 1, false), (items.helmet.activeSelf, items.supHat.activeSelf));
        Assert.NotEqual(me.GetComponent<Player_Meshes>().usBodyGM.activeSelf, me.GetComponent<Player_Meshes>().rebelBodyGM.activeSelf);
    }

    [Theory]
    [InlineData("DM")]
    [InlineData("CoOp")]
    public void P1_ModeDressesByTeam(string _mode)
    {
        GameObject me = HostLevel(_mode);
        int team = me.GetComponent<Player_Team>().team1or2;

        Assert.True(Level().PlayerHUD.GetComponent<Canvas>().enabled);
        Assert.Equal(team == 1 ? "US" : "Rebel", me.GetComponent<Player_Meshes>().playerModel);
        Assert.Equal(team == 1 ? "M4" : "AK", me.GetComponent<Player_PickupItems>().equippedItem);
        Assert.Equal(team == 1, me.GetComponent<Player_Meshes>().usBodyGM.activeSelf);
        Assert.Equal((team == 1, false), (me.GetComponent<Player_PickupItems>().helmet.activeSelf, me.GetComponent<Player_PickupItems>().supHat.activeSelf));
        // CoOp always puts the host on team 1.
        if (_mode == "CoOp")
        {
            Assert.Equal(1, team);
        }
    }

    [Theory]
    [InlineData("Green Team", 1, -7f, 0f, "US")]
    [InlineData("Red Team", 2, 7f, 180f, "Rebel")]
    public void P1_CtfTeamButtonSpawnsInTheTeamBounds(string _button, int _team, float _x, float _yaw, string _model)
    {
        HostLevel("CTF");
        // Escape opens the team menu. After a team button is clicked, the spawn takes two steps.
        Host.Tap(KeyCode.Escape);
        Assert.True(Host.Click(_button));
        Host.Step(2);
        GameObject me = Level().localPlayer;

        Assert.Equal(_team, me.GetComponent<Player_Team>().team1or2);
        // Green spawns near x = -7 facing yaw 0, and red near x = 7 facing 180, each within 3
        // units.
        Assert.InRange(me.transform.position.x, _x - 3f, _x + 3f);
        Assert.Equal(_yaw, me.transform.eulerAngles.y, 1);
        Assert.Equal(_model, me.GetComponent<Player_Meshes>().playerModel);
        Assert.Equal((_team == 1, false), (me.GetComponent<Player_PickupItems>().helmet.activeSelf, me.GetComponent<Player_PickupItems>().supHat.activeSelf));
        Assert.True(Level().PlayerHUD.GetComponent<Canvas>().enabled);
    }

    [Fact]
    public void P2_SupporterSeedsCommandGivesThirtyButNoKeyGivesNone()
    {
        GameObject me = HostLevel();
        Player_PickupItems items = me.GetComponent<Player_PickupItems>();
        // Without a supporter key, the spawn gives no seeds.
        Assert.Equal(0, items.numOfTreeSeeds);

        // What the spawn calls behind the supporter check.
        items.CallCmdSupTreeSeeds(30);
        Assert.Equal(30, items.numOfTreeSeeds);
    }

    [Fact]
    public void P3_AfterTwoSecondsTheServerSaysIJoined()
    {
        HostLevel();
        Assert.True(Level().isFirstTimeSpawning);

        // About 2 s after spawning, the first-spawn flag clears and the join message reaches the
        // tooltip.
        Host.Run(2.1f);

        Assert.False(Level().isFirstTimeSpawning);
        Assert.Equal("Alice joined (Tool Tip)", Level().toolTipText.text);
    }

    [Fact]
    public void P4_CtfRedButtonKillsAndMovesToRebels()
    {
        HostLevel("CTF");
        Host.Tap(KeyCode.Escape);
        Host.Click("Green Team");
        Host.Step(2);
        GameObject me = Level().localPlayer;
        // Holding Tab reopens the menu where the team buttons can be pressed. Switching to red
        // kills the player, moves it and the level to team 2, closes the menu and swaps the model.
        Host.Press(KeyCode.Tab);
        Host.Step();

        Assert.True(Host.Click("Red Team"));

        Assert.True(me.GetComponent<Player_Health>().isDead);
        Assert.Equal(2, me.GetComponent<Player_Team>().team1or2);
        Assert.Equal(2, Level().team1or2);
        Assert.False(Level().CanvasEscapeMenu.activeSelf);
        Assert.Equal("Rebel", me.GetComponent<Player_Meshes>().playerModel);
        Assert.True(me.GetComponent<Player_Meshes>().rebelBodyGM.activeSelf);
    }

    [Fact]
    public void P5_KillsTextAtStartAndRoundMinutes()
    {
        GameObject me = HostLevel();
        Assert.Equal("0 Kills", TextOf("Kills Text"));

        // With 0.5 s frames, 121 s is 242 frames. roundTime reads 2, the whole minutes elapsed
        // (121 / 60 rounded down).
        Host.frameTime = 0.5f;
        Host.Run(121f);

        Assert.Equal(2f, me.GetComponent<Player_Score>().roundTime);
    }

    [Fact]
    public void P5_ScoreUpdateReachingTheOwnerKeepsTheServersTotal()
    {
        Player_Score score = HostLevel().GetComponent<Player_Score>();
        // The SyncVar setter marks the score dirty. OnSerialize with initialState false writes the
        // delta form, and reading it back into the same component must keep 2.
        score.Networkplayer_score = 2;

        // The delta update the owner's client reads.
        NetworkWriter writer = new NetworkWriter();
        score.OnSerialize(writer, false);
        score.OnDeserialize(new NetworkReader(writer), false);

        Assert.Equal(2, score.player_score);
    }

    [Fact]
    public void KillPath_ShotToDeathScoresOnceAndNamesTheKiller()
    {
        GameObject me = HostLevel();
        GameObject other = RemotePlayer(Ahead(me, 10f));
        // Wounded already: a first hit knocks the bones away, so a second shot would miss them.
        other.GetComponent<Player_Health>().Networkhealth = 30;

        Shoot(me, Chest(other));

        Assert.True(other.GetComponent<Player_Health>().isDead);
        Assert.Equal(1, me.GetComponent<Player_Score>().player_score);
        Assert.Equal("1 Kills", TextOf("Kills Text"));
        Assert.Equal("Alice killed Player", TextOf("CaseOfDeath Text"));

        // A second report for the target, which is already dead, leaves both the score and the
        // kills text at 1.
        me.GetComponent<Player_Shoot_secondAttempt>().CmdTellServerWhoWasShot(me.name, other.name, 50, Vector3.zero);
        Assert.Equal("1 Kills", TextOf("Kills Text"));
        Assert.Equal(1, me.GetComponent<Player_Score>().player_score);
    }

    [Fact]
    public void KillPath_FriendlyFireOffSparesOnlyTheSameTeam()
    {
        GameObject me = HostLevel("CoOp");
        GameObject other = RemotePlayer(Ahead(me, 10f));
        Player_Health health = other.GetComponent<Player_Health>();
        Assert.False(Level().friendlyFire);

        // On the host's team 1 with friendly fire off, the shot does no damage. Moving the target
        // to team 2 lets the next shot hurt.
        other.GetComponent<Player_Team>().Networkteam1or2 = 1;
        Shoot(me, Chest(other));
        Assert.Equal(100, health.health);

        other.GetComponent<Player_Team>().Networkteam1or2 = 2;
        Shoot(me, Chest(other));
        Assert.True(health.health < 100);
    }

    [Fact]
    public void P6_AdminF10AndEqualsGrowsThePlayer()
    {
        GameObject me = HostLevel();
        DevMode();

        // F10 is held for one step so it registers as down before Equals is tapped. Growing sets
        // health to 12000.
        Host.Press(KeyCode.F10);
        Host.Step();
        Host.Tap(KeyCode.Equals);
        Host.Release(KeyCode.F10);
        Assert.Equal(12000, me.GetComponent<Player_Health>().health);
        Host.Run(1f);

        float scale = me.transform.localScale.x;
        Assert.InRange(scale, 1.9f, 2.1f);
        // Mass follows 50 × scale × 5, so a scale of 2 gives 500.
        Assert.Equal(50f * scale * 5f, me.GetComponent<Rigidbody>().mass, 1);
        // Tapping F10 again stops the scaling, and the scale then stays fixed for 0.5 s.
        Host.Tap(KeyCode.F10);
        scale = me.transform.localScale.x;
        Host.Run(0.5f);
        Assert.False(me.GetComponent<Player_2DScaling>().isScaling);
        Assert.Equal(scale, me.transform.localScale.x);
    }

    [Fact]
    public void P6_ScalingNeedsAdminAndShrinkingCutsHealth()
    {
        GameObject me = HostLevel();
        // Without DevMode, neither the key combination nor the direct command changes health or
        // scale.
        Host.Press(KeyCode.F10);
        Host.Tap(KeyCode.Minus);
        Host.Release(KeyCode.F10);
        // The same command sent straight, by a player who is not admin.
        me.GetComponent<Player_2DScaling>().CallCmdChangeScale(0.19f, me.transform.localScale);
        Host.Run(0.5f);
        Assert.Equal(100, me.GetComponent<Player_Health>().health);
        Assert.Equal(1f, me.transform.localScale.x);

        DevMode();
        Host.Press(KeyCode.F10);
        Host.Step();
        Host.Tap(KeyCode.Minus);
        Host.Release(KeyCode.F10);
        Host.Run(0.5f);

        // Shrinking to about 0.5 cuts health from 100 to 19 and leaves the mass at the base 50.
        Assert.Equal(19, me.GetComponent<Player_Health>().health);
        Assert.InRange(me.transform.localScale.x, 0.45f, 0.55f);
        Assert.Equal(50f, me.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void P6_ResetScaleRestoresSizeAndMass()
    {
        GameObject me = HostLevel();
        DevMode();
        Player_2DScaling scaling = me.GetComponent<Player_2DScaling>();
        // The player grows toward 40 for a second. ResetScale then brings back scale 1 and mass 50
        // and stops the scaling.
        scaling.CallCmdChangeScale(40f, me.transform.localScale);
        Host.Run(1f);

        scaling.ResetScale();
        Host.Run(0.5f);

        Assert.False(scaling.isScaling);
        Assert.Equal(Vector3.one, me.transform.localScale);
        Assert.Equal(50f, me.GetComponent<Rigidbody>().mass);
    }

    [Fact]
    public void Aim_MouseTurnsThePlayerAtTheSliderSensitivity()
    {
        GameObject me = HostLevel();
        // With a sensitivity of 0.8 and Mouse X held at 1 for one second, the player turns 80
        // degrees.
        Level().playerMouseSensitivity.value = 0.8f;
        float yaw = me.transform.eulerAngles.y;

        Host.SetAxis("Mouse X", 1f);
        Host.Run(1f);

        Assert.Equal((yaw + 80f) % 360f, me.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void P7_ThrowsASeedAheadAlongTheAim()
    {
        GameObject me = HostLevel();
        Player_PickupItems items = me.GetComponent<Player_PickupItems>();
        items.numOfTreeSeeds = 3;
        Transform aim = me.GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans;

        // One seed is used, and it leaves at 12 units per second within about 18 degrees of the
        // aim (a dot product above 0.95).
        Host.TapButton("ThrowTreeSeed");
        Host.Step();

        Assert.Equal(2, items.numOfTreeSeeds);
        Rigidbody seed = GameObject.Find("TreeSeed(Clone)").GetComponent<Rigidbody>();
        Assert.Equal(12f, seed.velocity.magnitude, 0);
        Assert.True(Vector3.Dot(seed.velocity.normalized, aim.forward) > 0.95f);
    }

    [Fact]
    public void P7_NoSeedsThrowsNothingUnlessAdmin()
    {
        GameObject me = HostLevel();
        Player_PickupItems items = me.GetComponent<Player_PickupItems>();

        Host.TapButton("ThrowTreeSeed");
        Assert.Null(GameObject.Find("TreeSeed(Clone)"));
        Assert.Equal(0, items.numOfTreeSeeds);

        // In DevMode a throw happens even with no seeds, and the count goes negative to -1.
        DevMode();
        Host.TapButton("ThrowTreeSeed");
        Assert.NotNull(GameObject.Find("TreeSeed(Clone)"));
        Assert.Equal(-1, items.numOfTreeSeeds);
    }

    [Fact]
    public void P8_F2SpawnsABotFollowingThePlayer()
    {
        GameObject me = HostLevel();
        Vector3 at = me.transform.position;

        // F2 spawns a bot 3 units above the player, set to follow this player's transform and
        // name. After 1.5 s it has landed with no vertical speed.
        Host.Tap(KeyCode.F2);

        AI_Player_Movement bot = Object.FindObjectOfType<AI_Player_Movement>();
        Assert.Equal(at.y + 3f, bot.transform.position.y, 1);
        Assert.Same(me.transform, bot.moveToTargetTrans);
        Assert.Equal(me.name, bot.nameOfTransToFollow);
        Host.Run(1.5f);
        Assert.Equal(0f, bot.GetComponent<Rigidbody>().velocity.y, 1);

        // A short shot at the bot's hitbox is enough to kill it.
        Shoot(me, bot.GetComponentInChildren<Player_Hitboxes>().transform.position, 0.3f);
        Assert.True(bot.GetComponent<AI_Player_Death>().isDead);
    }

    [Fact]
    public void P9_DevModeFliesAlongTheAimAndF3DropsWeapons()
    {
        GameObject me = HostLevel();
        DevMode();
        // Pointing the weapon holder straight up at pitch -90 makes the fly button move the player
        // upward, about 35 units in 0.5 s.
        me.GetComponent<PlayerMovement>().WeaponHolder.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
        float y = me.transform.position.y;

        Host.PressMouse(4);
        Host.Run(0.5f);
        Host.ReleaseMouse(4);
        // In DevMode, F3 drops exactly one of each weapon.
        Host.Tap(KeyCode.F3);

        Assert.Equal(y + 35f, me.transform.position.y, 0);
        foreach (string drop in new[] { "Drop M4", "Drop AK", "Drop Bazooka", "Drop Grenade", "Drop Sniper" })
        {
            Assert.Equal(1, Count(drop + "(Clone)"));
        }
    }

    [Fact]
    public void P9_SpawnKeysNeedDevModeAndSeatThePlayer()
    {
        GameObject me = HostLevel();
        int planes = Object.FindObjectsOfType<Biplane>().Length;
        // Without DevMode, flying, weapon drops and the plane key all do nothing.
        me.GetComponent<PlayerMovement>().WeaponHolder.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
        Host.PressMouse(4);
        Host.Step(10);
        Host.ReleaseMouse(4);
        Host.Tap(KeyCode.F3);
        Host.Tap(KeyCode.F4);
        Assert.True(me.transform.position.y < 1.1f);
        Assert.Equal(0, Count("Drop M4(Clone)"));
        Assert.Equal(planes, Object.FindObjectsOfType<Biplane>().Length);

        DevMode();
        int crates = Count("ParaCrate(Clone)");
        // In DevMode, F4 adds a biplane and throws the player at 15 units per second, F5 seats it
        // on an ostrich, and F6 and F7 between them add a crate and a jeep.
        Host.Tap(KeyCode.F4);
        Assert.Equal(planes + 1, Object.FindObjectsOfType<Biplane>().Length);
        Assert.Equal(15f, me.GetComponent<Rigidbody>().velocity.magnitude, 0);
        Host.Tap(KeyCode.F5);
        Assert.Equal(Object.FindObjectOfType<Animal_Ostrich>().playterAttachTrans.position.y, me.transform.position.y, 0);
        Host.Tap(KeyCode.F6);
        Host.Tap(KeyCode.F7);
        Assert.Equal(crates + 1, Count("ParaCrate(Clone)"));
        Assert.Equal(1, Count("Jeep(Clone)"));
    }

    [Fact]
    public void P10_PokeyPlaysTheSoundButAMoveKeyResets()
    {
        GameObject me = HostLevel();
        AudioSource sound = me.GetComponent<Dev_Teleport>().lehmanBros;

        // Inserting the movement key W resets the sequence, so the sound stays off. The
        // uninterrupted sequence then plays it.
        foreach (KeyCode key in new[] { KeyCode.P, KeyCode.O, KeyCode.W, KeyCode.K, KeyCode.E, KeyCode.Y })
        {
            Host.Tap(key);
        }
        Assert.False(sound.isPlaying);
        foreach (KeyCode key in new[] { KeyCode.P, KeyCode.O, KeyCode.K, KeyCode.E, KeyCode.Y })
        {
            Host.Tap(key);
        }
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void P11_F7LabelsEveryNetIdentityThenRemovesThem()
    {
        HostLevel();
        NetworkIdentity[] ids = Object.FindObjectsOfType<NetworkIdentity>();

        // F7 adds one Debug-tagged label per NetworkIdentity, each showing its parent's name, and
        // logs the count. A second F7 removes them after a step.
        Host.Tap(KeyCode.F7);

        GameObject[] labels = GameObject.FindGameObjectsWithTag("Debug");
        Assert.Equal(ids.Length, labels.Length);
        Assert.All(labels, l => Assert.Equal(l.transform.parent.name, l.GetComponentInChildren<UnityEngine.UI.Text>().text));
        Assert.True(Logged("Number of Net IDs in scene :" + ids.Length));
        Host.Tap(KeyCode.F7);
        Host.Step();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Debug"));
    }

    [Fact]
    public void P12_ParentNameFollowsTheRideAlongPlatform()
    {
        GameObject me = HostLevel();
        Player_ManageParenting parenting = me.GetComponent<Player_ManageParenting>();

        // Standing at (30, 0.6, 20) sets parrentName to the platform within two steps. Moving off
        // clears it to empty.
        me.transform.position = new Vector3(30f, 0.6f, 20f);
        Host.Step(2);
        Assert.Equal("RideAlongPlatform", parenting.parrentName);

        me.transform.position = new Vector3(0f, 1f, -10f);
        Host.Step(2);
        Assert.Equal("", parenting.parrentName);
    }

    [Fact]
    public void P12_ParentByNameCallsMoveARemoteCopy()
    {
        HostLevel();
        Player_ManageParenting copy = RemotePlayer(new Vector3(0f, 0f, 10f)).GetComponent<Player_ManageParenting>();

        // An unknown name leaves the current parent unchanged, and CmdParentToNull detaches the
        // player.
        copy.CmdParentByName("Lift");
        Assert.Equal("Lift", copy.transform.parent.name);
        copy.CmdParentByName("NoSuchObject");
        Assert.Equal("Lift", copy.transform.parent.name);
        copy.CmdParentToNull();
        Assert.Null(copy.transform.parent);
    }

    [Fact]
    public void P13_RocketCarriesThePlayerThenExplodes()
    {
        GameObject me = HostLevel();
        Player_PushedByRocket pushed = me.GetComponent<Player_PushedByRocket>();
        // An unknown player name only logs the failure.
        pushed.CmdPushPlayerByRocket("Rocket", "Nobody", Vector3.zero, Vector3.forward, "Shooter");
        Assert.True(Logged("Server Failed to find player Nobody by name"));

        // A valid push places the player at the given start, shows the rocket and carries the
        // player along +z faster than 6.5 units per second. Within a further 7 s the push ends and
        // one rocket explosion spawns.
        pushed.CmdPushPlayerByRocket("Rocket", me.name, new Vector3(0f, 5f, 0f), Vector3.forward, "Shooter");

        Assert.True(pushed.isPlayerBeingPushedByRocket);
        Assert.True(pushed.pushRocketGM.activeSelf);
        Assert.Equal(new Vector3(0f, 5f, 0f), me.transform.position);
        Host.Run(0.5f);
        Assert.True(me.GetComponent<Rigidbody>().velocity.z > 6.5f);
        Host.Run(7f);
        Assert.False(pushed.isPlayerBeingPushedByRocket);
        Assert.False(pushed.pushRocketGM.activeSelf);
        Assert.Equal(1, Count("Rocket Explosion(Clone)"));
    }

    [Fact]
    public void P14_RagdollTogglesBonesLayersAndAnimator()
    {
        GameObject me = HostLevel();
        Player_Ragdoll ragdoll = RemotePlayer(Ahead(me, 10f)).GetComponent<Player_Ragdoll>();
        Animator animator = ragdoll.BonesParrent.GetComponent<Animator>();
        // The local player's bone colliders are on layer 20, and the remote copy starts with
        // kinematic bodies. Enabling the ragdoll frees the bodies, moves the colliders to layer 26
        // and stops the animator. Disabling brings back kinematic bodies, layer 11 and the
        // animator.
        Assert.All(me.GetComponent<Player_Ragdoll>().colArray, c => Assert.Equal(20, c.gameObject.layer));
        Assert.All(ragdoll.rbArray, rb => Assert.True(rb.isKinematic));

        ragdoll.enableRagdoll(true);
        Assert.All(ragdoll.rbArray, rb => Assert.False(rb.isKinematic));
        Assert.All(ragdoll.colArray, c => Assert.Equal(26, c.gameObject.layer));
        Assert.False(animator.enabled);

        ragdoll.enableRagdoll(false);
        Assert.All(ragdoll.rbArray, rb => Assert.True(rb.isKinematic));
        Assert.All(ragdoll.colArray, c => Assert.Equal(11, c.gameObject.layer));
        Assert.True(animator.enabled);

        // After one step, a force of 10 along z leaves every body with a z speed of 10 / mass, so
        // 2.5 for a mass of 4.
        ragdoll.CmdAddForceToRagdoll(new Vector3(0f, 0f, 10f), 0);
        Host.Step();
        Assert.All(ragdoll.rbArray, rb => Assert.Equal(10f / rb.mass, rb.velocity.z, 0));
    }

    [Fact]
    public void B1_ShotDamagesThePlayerAndReportsIt()
    {
        GameObject me = HostLevel();
        GameObject other = RemotePlayer(Ahead(me, 10f));

        // No run time is given. Instead the loop steps until the tooltip mentions damage, up to
        // 300 steps. The reported amount must equal the health lost and be above 19.
        Shoot(me, Chest(other), 0f);
        for (int i = 0; i < 300 && !Level().toolTipText.text.Contains("damage"); i++)
        {
            Host.Step();
        }

        int damage = 100 - other.GetComponent<Player_Health>().health;
        Assert.True(damage > 19);
        Assert.Equal(damage + " damage done to Player! (Tool Tip)", Level().toolTipText.text);
        Assert.NotEmpty(Object.FindObjectsOfType<Player_bloodHitEffect>());
    }

    [Fact]
    public void B1_CloseHeadShotTakesTheHeadOff()
    {
        GameObject me = HostLevel();
        GameObject other = RemotePlayer(Ahead(me, 5f));
        Transform head = other.GetComponent<Player_Death>().Head.transform;

        // A head shot from 5 units detaches the head and kills the player.
        Shoot(me, head.position, 0.5f);

        Assert.Null(head.parent);
        Assert.True(other.GetComponent<Player_Health>().isDead);
    }

    [Fact]
    public void B1_ExitHoleOnTheFarSideAndTheBulletCamBehindTheHit()
    {
        GameObject me = HostLevel();
        Transform piece = GameObject.Find("BuildingPiece").transform;
        Host.Run(1f);

        ShootFacing(me, piece.position + Vector3.up, 0.5f);

        // Sorted by descending x, the two holes sit 0.5 apart, one on each face of the piece. The
        // bullet camera ends 2 units from the one with the larger x.
        Vector3[] holes = piece.gameObject.GetComponentsInChildren<BulletHoles>().Select(h => h.transform.position).OrderBy(p => -p.x).ToArray();
        Assert.Equal(new[] { -19.75f, -20.25f }, holes.Select(p => (float)System.Math.Round(p.x, 2)));
        Transform cam = me.GetComponent<Player_Camera>().PlayerCam.transform;
        Assert.Equal(2f, Vector3.Distance(cam.position, holes[0]), 2);
    }

    [Fact]
    public void B1_LobbyTargetsTakeTheirOwnHits()
    {
        GameObject me = HostLevel();
        Environment_Tree tree = Object.FindObjectOfType<Environment_Tree>();
        Rigidbody ball = GameObject.Find("Ball").GetComponent<Rigidbody>();
        Transform dummy = GameObject.Find("BleedingDummy").transform;

        // The ball is pushed and gets no bullet hole. The tree loses health but keeps between 1
        // and 40. The dummy bleeds.
        ShootFacing(me, ball.transform.position + Vector3.up * 0.75f, 0.2f);
        Assert.True(ball.velocity.magnitude > 1f && ball.GetComponentInChildren<BulletHoles>() == null);
        ShootFacing(me, tree.transform.position + Vector3.up);
        ShootFacing(me, dummy.position + Vector3.up);

        Assert.InRange(tree.health, 1, 40);
        Assert.NotNull(dummy.GetComponentInChildren<Player_bloodHitEffect>());
    }

    [Fact]
    public void B1_ShotsAtAPlayersHeldItemRocketAndBeltGrenade()
    {
        GameObject me = HostLevel();
        // The shooter faces +z and the target, 6 units ahead, faces back, so its held M4, rocket
        // and belt grenade are on the side toward the gun.
        me.transform.rotation = Quaternion.identity;
        GameObject other = RemotePlayer(Ahead(me, 6f));
        other.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Player_PickupItems items = other.GetComponent<Player_PickupItems>();
        items.EquipItem("M4");
        Player_PushedByRocket pushed = other.GetComponent<Player_PushedByRocket>();

        // Hitting the held M4 knocks it out of the hand and drops one copy.
        Shoot(me, items.heldItems[0].transform.position, 0.3f);
        Assert.Equal("None", items.equippedItem);
        Assert.Equal(1, Count("Drop M4(Clone)"));

        // The push starts along -z, so the rocket is shot while still attached. Unity's overloaded
        // == reports it destroyed.
        pushed.CmdPushPlayerByRocket("", other.name, Vector3.zero, -Vector3.forward, "");
        GameObject rocket = pushed.pushRocketGM;
        Shoot(me, rocket.GetComponent<Collider>().bounds.center, 0.3f);
        Assert.True(rocket == null);

        // The belt grenade collider is found by its tag. Hitting it sets off at least one grenade
        // explosion.
        Shoot(me, other.GetComponentsInChildren<Collider>().Single(c => c.tag == "BeltGrenade").bounds.center, 0.3f);
        Assert.NotEqual(0, Count("Grenade Explosion(Clone)"));
    }

    [Fact]
    public void B1_DamageFallsOffWithDistance()
    {
        GameObject me = HostLevel();
        Envi_BreakBuildingPiece piece = Object.FindObjectOfType<Envi_BreakBuildingPiece>();
        Vector3 at = piece.transform.position + Vector3.up;

        // Damage is read from the piece's health: the first shot from 60 units, then a second from
        // 10. near subtracts far, so it is the second hit alone. It must be 70 to 99 and more than
        // 10 above far.
        me.transform.position = piece.transform.position + new Vector3(60f, 0f, 0f);
        ShootFacing(me, at);
        int far = 100 - piece.health;
        me.transform.position = piece.transform.position + new Vector3(10f, 0f, 0f);
        ShootFacing(me, at);
        int near = 100 - far - piece.health;

        Assert.InRange(near, 70, 99);
        Assert.True(near > far + 10);
    }

    // Turned toward the target first, so that the shot leaves the body forward.
    static void ShootFacing(GameObject _shooter, Vector3 _at, float _seconds = 3f)
    {
        Vector3 to = _at - _shooter.transform.position;
        // Only the horizontal direction is used, so the body yaws without tilting, and the gun's
        // aim covers the height.
        _shooter.transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        Shoot(_shooter, _at, _seconds);
    }

    [Fact]
    public void B1_PassesThroughFiveWallsAndStopsOnTerrain()
    {
        GameObject me = HostLevel();
        Vector3 gun = me.GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans.position;
        Vector3 ahead = me.transform.forward, right = me.transform.right;
        // Seven walls stand 3 units apart starting 5 units ahead, all facing the shot. Only the
        // first five get holes, so a bullet passes at most five walls.
        GameObject[] walls = Enumerable.Range(0, 7).Select(i => Wall("Wall" + i, gun + ahead * (5f + 3f * i), ahead)).ToArray();
        // The ground point is 3 units to the right, and a wall sits 3 units beyond it along the
        // shot line, below the terrain. A hole on Ground and none on that wall show the terrain
        // stops the bullet.
        Vector3 ground = new Vector3(gun.x + right.x * 3f, 0f, gun.z + right.z * 3f);
        GameObject under = Wall("UnderGround", ground + (ground - gun).normalized * 3f, ground - gun);

        Shoot(me, walls[0].transform.position);
        Shoot(me, ground);

        Assert.Equal(new[] { true, true, true, true, true, false, false }, walls.Select(w => w.GetComponentInChildren<BulletHoles>() != null));
        Assert.NotNull(GameObject.Find("Ground").GetComponentInChildren<BulletHoles>());
        Assert.Null(under.GetComponentInChildren<BulletHoles>());
    }

    [Fact]
    public void B2_VisualBulletVanishesAtTheHitOrPast350()
    {
        HostLevel();
        Wall("Target", new Vector3(0f, 50f, 30f), Vector3.forward);
        // Both bullets start at height 50. One flies toward a wall 30 units along +z and is gone
        // within 0.5 s. The other flies into open air and is gone within a further 2.5 s. No
        // tracer is left behind.
        GameObject hit = Object.Instantiate(Scenes.VisualBulletPrefab(), new Vector3(0f, 50f, 0f), Quaternion.identity);
        GameObject miss = Object.Instantiate(Scenes.VisualBulletPrefab(), new Vector3(0f, 50f, 0f), Quaternion.Euler(0f, 180f, 0f));
        Assert.InRange(hit.GetComponent<AudioSource>().pitch, 1.6f, 2f);
        Assert.True(hit.GetComponent<AudioSource>().isPlaying);

        Host.Run(0.5f);
        Assert.True(hit == null);
        Assert.False(miss == null);
        Host.Run(2.5f);
        Assert.True(miss == null);
        Assert.Equal(0, Count("Tracer"));
    }

    [Fact]
    public void B3_ShotLeavesAHoleWithOneVariantFor25Seconds()
    {
        GameObject me = HostLevel();
        Wall("Target", Ahead(me, 10f, 1.3f), me.transform.forward);

        Shoot(me, Ahead(me, 10f, 1.3f), 0.5f);

        BulletHoles hole = GameObject.Find("Target").GetComponentInChildren<BulletHoles>();
        // Exactly one of the hole's variants is shown, and every hole is gone after 25 s.
        Assert.Equal(1, hole.bulletHolesArray.Count(h => h.activeSelf));
        Host.Run(25f);
        Assert.Empty(Object.FindObjectsOfType<BulletHoles>());
    }

    [Fact]
    public void B4_ShellSettlesOnTheGround()
    {
        GameObject me = HostLevel();

        // The shell lands on Ground: it becomes Ground's child, turns kinematic, turns off its
        // collider, plays its sound, and is destroyed within 23 s.
        Shoot(me, Ahead(me, 50f, 1.3f));

        BulletShells shell = Object.FindObjectOfType<BulletShells>();
        Assert.Equal("Ground", shell.transform.parent.name);
        Assert.True(shell.GetComponent<Rigidbody>().isKinematic);
        Assert.False(shell.GetComponent<Collider>().enabled);
        Assert.True(shell.GetComponent<AudioSource>().isPlaying);
        Host.Run(23f);
        Assert.True(shell == null);
    }

    [Fact]
    public void B4_UnsettledShellHidesAfterTenSeconds()
    {
        HostLevel();
        GameObject shell = Object.Instantiate(Scenes.BulletShellPrefab(), new Vector3(0f, 50f, 50f), Quaternion.identity);
        // With gravity off it never lands, so only the timer acts: the shell is still active at
        // 9.9 s and inactive by 10.1 s.
        shell.GetComponent<Rigidbody>().useGravity = false;

        Host.Run(9.9f);
        Assert.True(shell.activeSelf);
        Host.Run(0.2f);
        Assert.False(shell.activeSelf);
    }

    [Fact]
    public void B5_MuzzleFlashShowsOneVariantFacingTheCamera()
    {
        GameObject me = HostLevel();
        me.GetComponent<Player_Shoot_secondAttempt>().RecoilBaseTrans.LookAt(Ahead(me, 50f, 1.3f));

        // One frame after firing, exactly one flash variant shows at a scale of about 1.5, and the
        // sprite faces the main camera within about 8 degrees. The flash is gone after three more
        // steps.
        Host.TapButton("Fire1");

        weapon_muzzleFlashMedium flash = Object.FindObjectOfType<weapon_muzzleFlashMedium>();
        GameObject shown = flash.muzzleFlashes.Single(f => f.activeSelf);
        Assert.InRange(shown.transform.localScale.x, 1.4f, 1.6f);
        Vector3 toCam = (Camera.main.transform.position - flash.spriteFlash.transform.position).normalized;
        Assert.True(Vector3.Dot(flash.spriteFlash.transform.forward, toCam) > 0.99f);
        Host.Step(3);
        Assert.True(flash == null);
    }
}
