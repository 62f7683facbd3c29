/*
 * Spawns a bullet for the local player on each press of Fire1 and hands the bullet references back
 * to this component; hits are sent to the server through those references. Commands that change
 * shared state (player, tree and biplane health) act on the server itself. Most other commands are
 * relayed as RPCs that every client except the shooter's own uses to repeat blood, holes, pushes,
 * metal sparks, breakage and AI deaths. Targets travel as GameObject names and are looked up again
 * on each peer, and a failed lookup quietly drops the event. The Call and Invoke methods pack and
 * unpack arguments under IDs registered in the static constructor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The shooter. The local player fires a Weapon_Bullet on "Fire1"; the bullet reports what it hit
/// through the commands below, and the other peers repeat the effects the shooter already made.
/// </summary>
public class Player_Shoot_secondAttempt : NetworkBehaviour
{
    /// <summary>
    /// Muzzle point: bullets, flashes and shells are all spawned at its position and rotation.
    /// </summary>
    public Transform RecoilBaseTrans;

    public GameObject bulletPrefab;
    public GameObject muzzleFlashPrefab;
    public GameObject bulletShellPrefab;

    //effects repeated on the other peers
    public GameObject[] bloodPrefabs;
    public GameObject bulletHolePrefab;
    public GameObject bulletHoleNoSoundPrefab;
    public GameObject metalHitEffectPrefab;

    //a living player knocked over gets up after this long
    public float getUpAfterKnockOverSeconds = 3f;

    /// <summary>
    /// Cached in Start and handed to each bullet; RpcCharacterBloodEffect also reads the blood
    /// setting through it.
    /// </summary>
    Player_ScriptsRef pScripts;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Update()
    {
        // Only the owning client reads input, so the other copies of this player never fire.
        if (isLocalPlayer)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                Shoot();
            }
        }
    }

    void Shoot()
    {
        // Weapon_Bullet.Awake fires the first step and reads the fields set below, so the copy is
        // made inactive and only woken once they are set.
        bulletPrefab.SetActive(false);
        // The clone copies the prefab's inactive state, so its Awake has not run yet.
        GameObject bullet = Instantiate(bulletPrefab, RecoilBaseTrans.position, RecoilBaseTrans.rotation);
        // The prefab itself is turned back on at once, so it isn't left inactive for later uses.
        bulletPrefab.SetActive(true);

        // All four fields are set while the bullet is still inactive, so they are in place when
        // its Awake runs.
        Weapon_Bullet bulletScript = bullet.GetComponent<Weapon_Bullet>();
        bulletScript.Player = gameObject;
        bulletScript.ShootersPlayerScript = this;
        bulletScript.pScripts = pScripts;
        bulletScript.playerCamScript = GetComponent<Player_Camera>();
        //the bullet cam looks along the bullet
        bulletScript.bulletCamTrans = bullet.transform;

        //Awake runs now and fires the first step
        bullet.SetActive(true);

        // Flash and shell are plain local copies, not network spawns, so other peers don't get
        // them from this method.
        Instantiate(muzzleFlashPrefab, RecoilBaseTrans.position, RecoilBaseTrans.rotation);
        Instantiate(bulletShellPrefab, RecoilBaseTrans.position, RecoilBaseTrans.rotation);
    }

    #region CmdDlgts&CliRpc

    //damage to a player; the shooter's client already zeroed friendly fire
    [Command]
    public void CmdTellServerWhoWasShot(string _shooterName, string _playerHitName, int _damage, Vector3 _force)
    {
        // Looked up by name on the server; an unknown name ignores the hit.
        GameObject playerHit = GameObject.Find(_playerHitName);
        if (playerHit == null)
        {
            return;
        }

        Player_Health hitHealthScript = playerHit.GetComponent<Player_Health>();
        // Example: health 30 and _damage 40 assign -10; nothing here clamps the value at zero.
        hitHealthScript.Networkhealth = hitHealthScript.health - _damage;

        // Die gets the shooter's name. A player already marked isDead does not get Die again.
        if (hitHealthScript.health <= 0 && !hitHealthScript.isDead)
        {
            hitHealthScript.Die(_shooterName);
        }
    }

    [Command]
    public void CmdHeadOff(string _playerHitName, Vector3 _force)
    {
        // Only relays. The head comes off in RpcHeadOff on every client, the shooter's included,
        // because that RPC has no local-player check.
        CallRpcHeadOff(_playerHitName, _force);
    }

    [ClientRpc]
    public void RpcHeadOff(string _playerHitName, Vector3 _force)
    {
        // If the name isn't found on this client, the head stays on.
        GameObject playerHit = GameObject.Find(_playerHitName);
        if (playerHit == null)
        {
            return;
        }

        GameObject head = playerHit.GetComponent<Player_Death>().Head;
        // Detached from the body so it can fall on its own; it keeps its current world position.
        head.transform.parent = null;

        Rigidbody headRB = head.GetComponent<Rigidbody>();
        // Kinematic bodies ignore forces, so this must be cleared before the impulse is added.
        headRB.isKinematic = false;
        headRB.AddForce(_force, ForceMode.Impulse);
    }

    [Command]
    public void CmdKnockOverPlayerAndApplyForce(string _playerHitName, Vector3 _force, Vector3 _point)
    {
        // The knock-over is broadcast only if the server can find the player by name.
        GameObject playerHit = GameObject.Find(_playerHitName);
        if (playerHit == null)
        {
            return;
        }

        CallRpcKnockOverPlayer(_playerHitName);

        //the ragdoll's own command pushes it on every peer
        playerHit.GetComponent<Player_Ragdoll>().CmdAddForceToRagdoll(_force, 0);
    }

    [ClientRpc]
    public void RpcKnockOverPlayer(string _playerHitName)
    {
        GameObject playerHit = GameObject.Find(_playerHitName);
        if (playerHit == null)
        {
            return;
        }

        Player_Ragdoll ragdollScript = playerHit.GetComponent<Player_Ragdoll>();
        // Ragdoll turns on at once on each client, the shooter's too, since this RPC has no
        // local-player check.
        ragdollScript.enableRagdoll(true);

        //runs on the knocked player, so it ends with that player
        ragdollScript.StartCoroutine(GetUpAfterKnockOver(ragdollScript, playerHit.GetComponent<Player_Health>()));
    }

    /// <summary>
    /// Both scripts are passed in up front, so the wait needs no new lookups. They belong to the
    /// knocked player, not to this shooter.
    /// </summary>
    IEnumerator GetUpAfterKnockOver(Player_Ragdoll _ragdollScript, Player_Health _healthScript)
    {
        // The delay comes from this shooter's field. Example: with the default 3 seconds, the
        // player stands up 3 seconds after the RPC is handled.
        yield return new WaitForSeconds(getUpAfterKnockOverSeconds);

        // A player who died during the wait stays in ragdoll.
        if (!_healthScript.isDead)
        {
            _ragdollScript.enableRagdoll(false);
        }
    }

    [Command]
    public void CmdCharacterBloodEffect(Vector3 _localPos, Vector3 _normal, string _parentName, int _bloodPrefabIndex)
    {
        // Only relays the hit to all clients; the checks happen in RpcCharacterBloodEffect.
        CallRpcCharacterBloodEffect(_localPos, _normal, _parentName, _bloodPrefabIndex);
    }

    [ClientRpc]
    public void RpcCharacterBloodEffect(Vector3 _localPos, Vector3 _normal, string _parentName, int _bloodPrefabIndex)
    {
        //the shooter made its own
        if (isLocalPlayer)
        {
            return;
        }

        //as on the shooter, no blood while blood effects are off
        if (!pScripts.levelSettingsToPlayerScript.bloodEffects)
        {
            return;
        }

        // _bloodPrefabIndex must be a valid index into bloodPrefabs on every receiving peer, or
        // this throws.
        SpawnUnder(bloodPrefabs[_bloodPrefabIndex], _localPos, _normal, _parentName);
    }

    [Command]
    public void CmdBulletHoles(Vector3 _localPos, Vector3 _normal, string _parentName, bool _playSound)
    {
        // Only relays; the shooter's own client is filtered out in RpcBulletHoles.
        CallRpcBulletHoles(_localPos, _normal, _parentName, _playSound);
    }

    [ClientRpc]
    public void RpcBulletHoles(Vector3 _localPos, Vector3 _normal, string _parentName, bool _playSound)
    {
        // isLocalPlayer is true only on the client that owns this shooter, so every other client
        // adds the hole. A host that isn't the shooter adds it too.
        if (isLocalPlayer)
        {
            return;
        }

        // The flag picks the prefab: bulletHolePrefab when true, bulletHoleNoSoundPrefab when
        // false.
        if (_playSound)
        {
            SpawnUnder(bulletHolePrefab, _localPos, _normal, _parentName);
        }
        else
        {
            SpawnUnder(bulletHoleNoSoundPrefab, _localPos, _normal, _parentName);
        }
    }

    /// <summary>
    /// Places a copy of the prefab under the named object at the local position, facing the normal.
    /// </summary>
    void SpawnUnder(GameObject _prefab, Vector3 _localPos, Vector3 _normal, string _parentName)
    {
        // If no object has that name on this peer, nothing is spawned.
        GameObject parentGM = GameObject.Find(_parentName);
        if (parentGM == null)
        {
            return;
        }

        // Rotation is set in world space before parenting, and parenting keeps it. The spawn
        // position is replaced right after.
        GameObject spawned = Instantiate(_prefab, parentGM.transform.position, Quaternion.LookRotation(_normal));
        spawned.transform.parent = parentGM.transform;
        // A local position puts the effect at the same spot on the object, wherever the object
        // sits on this peer.
        spawned.transform.localPosition = _localPos;
    }

    [Command]
    public void CmdAddForceByName(string _objName, Vector3 _force)
    {
        // Only relays the name and force to all clients.
        CallRpcAddForceByName(_objName, _force);
    }

    [ClientRpc]
    public void RpcAddForceByName(string _objName, Vector3 _force)
    {
        // Only other clients push, so the body is not pushed twice on the client that fired.
        if (isLocalPlayer)
        {
            return;
        }

        GameObject obj = GameObject.Find(_objName);
        if (obj == null)
        {
            return;
        }

        //the shooter pushed the collider's rigidbody, on it or on a parent
        Rigidbody rb = obj.GetComponentInParent<Rigidbody>();
        if (rb != null)
        {
            // Impulse changes velocity at once by force divided by mass. Example: a force of 10 on
            // a body of mass 2 adds 5 to its speed in that direction.
            rb.AddForce(_force, ForceMode.Impulse);
        }
    }

    [Command]
    public void CmdMetalHitEffect(Vector3 _point, Vector3 _normal)
    {
        // Only relays the point and normal to all clients.
        CallRpcMetalHitEffect(_point, _normal);
    }

    [ClientRpc]
    public void RpcMetalHitEffect(Vector3 _point, Vector3 _normal)
    {
        if (isLocalPlayer)
        {
            return;
        }

        // Placed in world space facing the normal and given no parent, so it stays put if the hit
        // object moves.
        Instantiate(metalHitEffectPrefab, _point, Quaternion.LookRotation(_normal));
    }

    [Command]
    public void CmdBreakableObjectGeneric(string _objName, int _damage, int _type)
    {
        // Only relays; the damage is applied on each receiving client in
        // RpcBreakableObjectGeneric.
        CallRpcBreakableObjectGeneric(_objName, _damage, _type);
    }

    [ClientRpc]
    public void RpcBreakableObjectGeneric(string _objName, int _damage, int _type)
    {
        if (isLocalPlayer)
        {
            return;
        }

        GameObject obj = GameObject.Find(_objName);
        if (obj != null)
        {
            // A found object must carry Envi_BreakBuildingPiece, and the damage is applied to this
            // peer's copy.
            obj.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(_damage);
        }
    }

    [Command]
    public void CmdDamageTree(string _treeName, int _damage)
    {
        // Runs on the server only; no RPC is sent for tree damage.
        GameObject tree = GameObject.Find(_treeName);
        if (tree == null)
        {
            return;
        }

        Environment_Tree treeScript = tree.GetComponent<Environment_Tree>();
        // Example: a tree at 25 hit for 10 drops to 15. A further hit of 15 or more takes it to 0
        // or below and destroys it.
        treeScript.health -= _damage;

        if (treeScript.health <= 0)
        {
            // Destroying through the server removes the tree from every client.
            NetworkServer.Destroy(tree);
        }
    }

    [Command]
    public void CmdTellServerBiplaneWasShot(string _vehicleName, int _damage)
    {
        // An unknown name ignores the hit.
        GameObject vehicle = GameObject.Find(_vehicleName);
        if (vehicle == null)
        {
            return;
        }

        //the name is the hit collider's, which may be a part of the plane
        Biplane biplaneScript = vehicle.GetComponentInParent<Biplane>();
        // Requires a Biplane on the hit object or one of its parents. Example: health 50 hit for
        // 60 goes to -10, which triggers the destruction below.
        biplaneScript.health -= _damage;

        if (biplaneScript.health <= 0)
        {
            //seated players leave first, or they would be destroyed with the plane
            foreach (Player_Vehicles vehiclesScript in FindObjectsOfType<Player_Vehicles>())
            {
                // Matches players whose biplane field is this plane. The pilot and co-pilot flags
                // are checked separately, so each seat's exit runs for the player in that seat.
                if (vehiclesScript.biplane == biplaneScript.gameObject)
                {
                    if (vehiclesScript.isBiplanePilot)
                    {
                        biplaneScript.ExitPlane(vehiclesScript.gameObject.name);
                    }
                    if (vehiclesScript.isBiplaneCoPilot)
                    {
                        biplaneScript.ExitPlaneCoPilot(vehiclesScript.gameObject.name);
                    }
                }
            }

            // The root Biplane object is destroyed, not the hit part named in the message.
            NetworkServer.Destroy(biplaneScript.gameObject);
        }
    }

    [Command]
    public void CmdShootAIPlayer(string _aiName, Vector3 _force, int _damageID)
    {
        // Only relays; the AI death is repeated on each other client in RpcShootAIPlayer.
        CallRpcShootAIPlayer(_aiName, _force, _damageID);
    }

    [ClientRpc]
    public void RpcShootAIPlayer(string _aiName, Vector3 _force, int _damageID)
    {
        if (isLocalPlayer)
        {
            return;
        }

        GameObject aiPlayer = GameObject.Find(_aiName);
        if (aiPlayer != null)
        {
            // The force and _damageID reach AIPlayerDie unchanged on every client except the
            // shooter's own.
            aiPlayer.GetComponent<AI_Player_Death>().AIPlayerDie(_force, _damageID);
        }
    }

    #endregion

    #region ComanLineCmdFix

    /// <summary>
    /// Reads two strings, a packed damage value cast back to int, and the force, in the order
    /// CallCmdTellServerWhoWasShot writes them.
    /// </summary>
    protected static void InvokeCmdCmdTellServerWhoWasShot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTellServerWhoWasShot called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdTellServerWhoWasShot(reader.ReadString(), reader.ReadString(), (int)reader.ReadPackedUInt32(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the name, then the force, matching CallCmdHeadOff.
    /// </summary>
    protected static void InvokeCmdCmdHeadOff(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdHeadOff called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdHeadOff(reader.ReadString(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads name, force and point in the order they were written.
    /// </summary>
    protected static void InvokeCmdCmdKnockOverPlayerAndApplyForce(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdKnockOverPlayerAndApplyForce called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdKnockOverPlayerAndApplyForce(reader.ReadString(), reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads both vectors before the name and the prefab index; the index comes back from its
    /// packed unsigned form.
    /// </summary>
    protected static void InvokeCmdCmdCharacterBloodEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCharacterBloodEffect called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdCharacterBloodEffect(reader.ReadVector3(), reader.ReadVector3(), reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The bool is read last because CallCmdBulletHoles writes it last.
    /// </summary>
    protected static void InvokeCmdCmdBulletHoles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBulletHoles called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdBulletHoles(reader.ReadVector3(), reader.ReadVector3(), reader.ReadString(), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads the object name, then the force.
    /// </summary>
    protected static void InvokeCmdCmdAddForceByName(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAddForceByName called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdAddForceByName(reader.ReadString(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the point, then the normal; swapping the two reads would swap them.
    /// </summary>
    protected static void InvokeCmdCmdMetalHitEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMetalHitEffect called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdMetalHitEffect(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Two packed values follow the name, damage first and then _type, as
    /// CallCmdBreakableObjectGeneric writes them.
    /// </summary>
    protected static void InvokeCmdCmdBreakableObjectGeneric(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBreakableObjectGeneric called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdBreakableObjectGeneric(reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the tree name and a packed damage value cast back to int.
    /// </summary>
    protected static void InvokeCmdCmdDamageTree(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDamageTree called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdDamageTree(reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the vehicle name, then the damage.
    /// </summary>
    protected static void InvokeCmdCmdTellServerBiplaneWasShot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTellServerBiplaneWasShot called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdTellServerBiplaneWasShot(reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the AI name, the force, then the packed _damageID.
    /// </summary>
    protected static void InvokeCmdCmdShootAIPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdShootAIPlayer called on client.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).CmdShootAIPlayer(reader.ReadString(), reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// RPC handlers need an active client; a server with no local client logs and returns.
    /// </summary>
    protected static void InvokeRpcRpcHeadOff(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcHeadOff called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcHeadOff(reader.ReadString(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads only the name; the get-up delay comes from the receiving peer's own field.
    /// </summary>
    protected static void InvokeRpcRpcKnockOverPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcKnockOverPlayer called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcKnockOverPlayer(reader.ReadString());
    }

    /// <summary>
    /// Same read order as the command: two vectors, then the name, then the index.
    /// </summary>
    protected static void InvokeRpcRpcCharacterBloodEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCharacterBloodEffect called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcCharacterBloodEffect(reader.ReadVector3(), reader.ReadVector3(), reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Same read order as InvokeCmdCmdBulletHoles, with the bool last.
    /// </summary>
    protected static void InvokeRpcRpcBulletHoles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBulletHoles called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcBulletHoles(reader.ReadVector3(), reader.ReadVector3(), reader.ReadString(), reader.ReadBoolean());
    }

    /// <summary>
    /// Name, then force, matching CallRpcAddForceByName.
    /// </summary>
    protected static void InvokeRpcRpcAddForceByName(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddForceByName called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcAddForceByName(reader.ReadString(), reader.ReadVector3());
    }

    /// <summary>
    /// Point, then normal, matching CallRpcMetalHitEffect.
    /// </summary>
    protected static void InvokeRpcRpcMetalHitEffect(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMetalHitEffect called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcMetalHitEffect(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Damage, then _type, both cast back from packed uint.
    /// </summary>
    protected static void InvokeRpcRpcBreakableObjectGeneric(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBreakableObjectGeneric called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcBreakableObjectGeneric(reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Name, force, then _damageID, matching CallRpcShootAIPlayer.
    /// </summary>
    protected static void InvokeRpcRpcShootAIPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShootAIPlayer called on server.");
            return;
        }
        ((Player_Shoot_secondAttempt)obj).RpcShootAIPlayer(reader.ReadString(), reader.ReadVector3(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Refuses to run without an active client and runs the body directly on a host. Otherwise it
    /// writes type, ID, netId and the arguments and sends the command on channel 0.
    /// </summary>
    public void CallCmdTellServerWhoWasShot(string _shooterName, string _playerHitName, int _damage, Vector3 _force)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTellServerWhoWasShot called on server.");
            return;
        }
        if (isServer)
        {
            CmdTellServerWhoWasShot(_shooterName, _playerHitName, _damage, _force);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTellServerWhoWasShot);
        // The netId picks this object's component on the server, so the command runs for the
        // shooter that sent it.
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_shooterName);
        networkWriter.Write(_playerHitName);
        // Packed as uint: a damage of 25 goes out as 25, and a negative int keeps its bits and is
        // restored by the cast in the Invoke method.
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.Write(_force);
        this.SendCommandInternal(networkWriter, 0, "CmdTellServerWhoWasShot");
    }

    /// <summary>
    /// Sends the name and force; on a host the relay to RpcHeadOff starts directly.
    /// </summary>
    public void CallCmdHeadOff(string _playerHitName, Vector3 _force)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdHeadOff called on server.");
            return;
        }
        if (isServer)
        {
            CmdHeadOff(_playerHitName, _force);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdHeadOff);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerHitName);
        networkWriter.Write(_force);
        this.SendCommandInternal(networkWriter, 0, "CmdHeadOff");
    }

    /// <summary>
    /// Three arguments go out: name, force, point.
    /// </summary>
    public void CallCmdKnockOverPlayerAndApplyForce(string _playerHitName, Vector3 _force, Vector3 _point)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdKnockOverPlayerAndApplyForce called on server.");
            return;
        }
        if (isServer)
        {
            CmdKnockOverPlayerAndApplyForce(_playerHitName, _force, _point);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdKnockOverPlayerAndApplyForce);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerHitName);
        networkWriter.Write(_force);
        networkWriter.Write(_point);
        this.SendCommandInternal(networkWriter, 0, "CmdKnockOverPlayerAndApplyForce");
    }

    public void CallCmdCharacterBloodEffect(Vector3 _localPos, Vector3 _normal, string _parentName, int _bloodPrefabIndex)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCharacterBloodEffect called on server.");
            return;
        }
        if (isServer)
        {
            CmdCharacterBloodEffect(_localPos, _normal, _parentName, _bloodPrefabIndex);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdCharacterBloodEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localPos);
        networkWriter.Write(_normal);
        networkWriter.Write(_parentName);
        // The index goes out packed and must still be valid for bloodPrefabs where the RPC lands.
        networkWriter.WritePackedUInt32((uint)_bloodPrefabIndex);
        this.SendCommandInternal(networkWriter, 0, "CmdCharacterBloodEffect");
    }

    public void CallCmdBulletHoles(Vector3 _localPos, Vector3 _normal, string _parentName, bool _playSound)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBulletHoles called on server.");
            return;
        }
        if (isServer)
        {
            CmdBulletHoles(_localPos, _normal, _parentName, _playSound);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdBulletHoles);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localPos);
        networkWriter.Write(_normal);
        networkWriter.Write(_parentName);
        // The bool goes last, where InvokeCmdCmdBulletHoles reads it.
        networkWriter.Write(_playSound);
        this.SendCommandInternal(networkWriter, 0, "CmdBulletHoles");
    }

    public void CallCmdAddForceByName(string _objName, Vector3 _force)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddForceByName called on server.");
            return;
        }
        if (isServer)
        {
            CmdAddForceByName(_objName, _force);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAddForceByName);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Name first, then force.
        networkWriter.Write(_objName);
        networkWriter.Write(_force);
        this.SendCommandInternal(networkWriter, 0, "CmdAddForceByName");
    }

    public void CallCmdMetalHitEffect(Vector3 _point, Vector3 _normal)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMetalHitEffect called on server.");
            return;
        }
        if (isServer)
        {
            CmdMetalHitEffect(_point, _normal);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdMetalHitEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Point first, then normal.
        networkWriter.Write(_point);
        networkWriter.Write(_normal);
        this.SendCommandInternal(networkWriter, 0, "CmdMetalHitEffect");
    }

    public void CallCmdBreakableObjectGeneric(string _objName, int _damage, int _type)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBreakableObjectGeneric called on server.");
            return;
        }
        if (isServer)
        {
            CmdBreakableObjectGeneric(_objName, _damage, _type);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdBreakableObjectGeneric);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_objName);
        // Damage, then _type, the order InvokeCmdCmdBreakableObjectGeneric reads them.
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.WritePackedUInt32((uint)_type);
        this.SendCommandInternal(networkWriter, 0, "CmdBreakableObjectGeneric");
    }

    public void CallCmdDamageTree(string _treeName, int _damage)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDamageTree called on server.");
            return;
        }
        if (isServer)
        {
            CmdDamageTree(_treeName, _damage);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDamageTree);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_treeName);
        // Damage goes out packed, like every int argument in this class.
        networkWriter.WritePackedUInt32((uint)_damage);
        this.SendCommandInternal(networkWriter, 0, "CmdDamageTree");
    }

    public void CallCmdTellServerBiplaneWasShot(string _vehicleName, int _damage)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTellServerBiplaneWasShot called on server.");
            return;
        }
        if (isServer)
        {
            CmdTellServerBiplaneWasShot(_vehicleName, _damage);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTellServerBiplaneWasShot);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_vehicleName);
        // Packed damage after the vehicle name.
        networkWriter.WritePackedUInt32((uint)_damage);
        this.SendCommandInternal(networkWriter, 0, "CmdTellServerBiplaneWasShot");
    }

    public void CallCmdShootAIPlayer(string _aiName, Vector3 _force, int _damageID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShootAIPlayer called on server.");
            return;
        }
        if (isServer)
        {
            CmdShootAIPlayer(_aiName, _force, _damageID);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdShootAIPlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_aiName);
        networkWriter.Write(_force);
        // _damageID goes out packed after the name and force.
        networkWriter.WritePackedUInt32((uint)_damageID);
        this.SendCommandInternal(networkWriter, 0, "CmdShootAIPlayer");
    }

    /// <summary>
    /// Only callable where the server is active. The message goes to the clients, where
    /// InvokeRpcRpcHeadOff unpacks it and runs RpcHeadOff.
    /// </summary>
    public void CallRpcHeadOff(string _playerHitName, Vector3 _force)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcHeadOff called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcHeadOff);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerHitName);
        networkWriter.Write(_force);
        this.SendRPCInternal(networkWriter, 0, "RpcHeadOff");
    }

    public void CallRpcKnockOverPlayer(string _playerHitName)
    {
        // RPC senders write the same header shape as command senders; only the message type and
        // the ID differ.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcKnockOverPlayer called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcKnockOverPlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_playerHitName);
        this.SendRPCInternal(networkWriter, 0, "RpcKnockOverPlayer");
    }

    /// <summary>
    /// Mirrors CallCmdCharacterBloodEffect field for field, so the relay passes the values on
    /// unchanged.
    /// </summary>
    public void CallRpcCharacterBloodEffect(Vector3 _localPos, Vector3 _normal, string _parentName, int _bloodPrefabIndex)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCharacterBloodEffect called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcCharacterBloodEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localPos);
        networkWriter.Write(_normal);
        networkWriter.Write(_parentName);
        networkWriter.WritePackedUInt32((uint)_bloodPrefabIndex);
        this.SendRPCInternal(networkWriter, 0, "RpcCharacterBloodEffect");
    }

    /// <summary>
    /// Same layout as CallCmdBulletHoles, with the bool last.
    /// </summary>
    public void CallRpcBulletHoles(Vector3 _localPos, Vector3 _normal, string _parentName, bool _playSound)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBulletHoles called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcBulletHoles);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_localPos);
        networkWriter.Write(_normal);
        networkWriter.Write(_parentName);
        networkWriter.Write(_playSound);
        this.SendRPCInternal(networkWriter, 0, "RpcBulletHoles");
    }

    /// <summary>
    /// Name and force, matching InvokeRpcRpcAddForceByName.
    /// </summary>
    public void CallRpcAddForceByName(string _objName, Vector3 _force)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddForceByName called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAddForceByName);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_objName);
        networkWriter.Write(_force);
        this.SendRPCInternal(networkWriter, 0, "RpcAddForceByName");
    }

    /// <summary>
    /// Point and normal, matching InvokeRpcRpcMetalHitEffect.
    /// </summary>
    public void CallRpcMetalHitEffect(Vector3 _point, Vector3 _normal)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMetalHitEffect called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcMetalHitEffect);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_point);
        networkWriter.Write(_normal);
        this.SendRPCInternal(networkWriter, 0, "RpcMetalHitEffect");
    }

    /// <summary>
    /// Damage and _type packed in the same order as the command.
    /// </summary>
    public void CallRpcBreakableObjectGeneric(string _objName, int _damage, int _type)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBreakableObjectGeneric called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcBreakableObjectGeneric);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_objName);
        networkWriter.WritePackedUInt32((uint)_damage);
        networkWriter.WritePackedUInt32((uint)_type);
        this.SendRPCInternal(networkWriter, 0, "RpcBreakableObjectGeneric");
    }

    /// <summary>
    /// Name, force and packed _damageID, matching InvokeRpcRpcShootAIPlayer.
    /// </summary>
    public void CallRpcShootAIPlayer(string _aiName, Vector3 _force, int _damageID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShootAIPlayer called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcShootAIPlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_aiName);
        networkWriter.Write(_force);
        networkWriter.WritePackedUInt32((uint)_damageID);
        this.SendRPCInternal(networkWriter, 0, "RpcShootAIPlayer");
    }

    /// <summary>
    /// Binds eleven command IDs and eight RPC IDs to their Invoke methods, once for the type. A
    /// message's ID must match a registered one to reach a method here.
    /// </summary>
    static Player_Shoot_secondAttempt()
    {
        kCmdCmdTellServerWhoWasShot = 1025674612;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdTellServerWhoWasShot, new CmdDelegate(InvokeCmdCmdTellServerWhoWasShot));
        kCmdCmdHeadOff = 2022199156;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdHeadOff, new CmdDelegate(InvokeCmdCmdHeadOff));
        kCmdCmdKnockOverPlayerAndApplyForce = -1455130586;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdKnockOverPlayerAndApplyForce, new CmdDelegate(InvokeCmdCmdKnockOverPlayerAndApplyForce));
        kCmdCmdCharacterBloodEffect = 1437093213;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdCharacterBloodEffect, new CmdDelegate(InvokeCmdCmdCharacterBloodEffect));
        kCmdCmdBulletHoles = 1536870742;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdBulletHoles, new CmdDelegate(InvokeCmdCmdBulletHoles));
        kCmdCmdAddForceByName = 286306119;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdAddForceByName, new CmdDelegate(InvokeCmdCmdAddForceByName));
        kCmdCmdMetalHitEffect = 570300440;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdMetalHitEffect, new CmdDelegate(InvokeCmdCmdMetalHitEffect));
        kCmdCmdBreakableObjectGeneric = 413977754;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdBreakableObjectGeneric, new CmdDelegate(InvokeCmdCmdBreakableObjectGeneric));
        kCmdCmdDamageTree = -988170872;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdDamageTree, new CmdDelegate(InvokeCmdCmdDamageTree));
        kCmdCmdTellServerBiplaneWasShot = 413592413;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdTellServerBiplaneWasShot, new CmdDelegate(InvokeCmdCmdTellServerBiplaneWasShot));
        kCmdCmdShootAIPlayer = -328523123;
        RegisterCommandDelegate(typeof(Player_Shoot_secondAttempt), kCmdCmdShootAIPlayer, new CmdDelegate(InvokeCmdCmdShootAIPlayer));
        kRpcRpcHeadOff = 496520926;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcHeadOff, new CmdDelegate(InvokeRpcRpcHeadOff));
        kRpcRpcKnockOverPlayer = 676039992;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcKnockOverPlayer, new CmdDelegate(InvokeRpcRpcKnockOverPlayer));
        kRpcRpcCharacterBloodEffect = 312748595;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcCharacterBloodEffect, new CmdDelegate(InvokeRpcRpcCharacterBloodEffect));
        kRpcRpcBulletHoles = -261553216;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcBulletHoles, new CmdDelegate(InvokeRpcRpcBulletHoles));
        kRpcRpcAddForceByName = -1139776355;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcAddForceByName, new CmdDelegate(InvokeRpcRpcAddForceByName));
        kRpcRpcMetalHitEffect = -855782034;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcMetalHitEffect, new CmdDelegate(InvokeRpcRpcMetalHitEffect));
        kRpcRpcBreakableObjectGeneric = -2044408848;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcBreakableObjectGeneric, new CmdDelegate(InvokeRpcRpcBreakableObjectGeneric));
        kRpcRpcShootAIPlayer = -2037093769;
        RegisterRpcDelegate(typeof(Player_Shoot_secondAttempt), kRpcRpcShootAIPlayer, new CmdDelegate(InvokeRpcRpcShootAIPlayer));
        NetworkCRC.RegisterBehaviour("Player_Shoot_secondAttempt", 0);
    }

    /// <summary>
    /// Set once in the static constructor and read by each Call method when it writes the message
    /// ID.
    /// </summary>
    private static int kCmdCmdTellServerWhoWasShot;

    private static int kCmdCmdHeadOff;

    private static int kCmdCmdKnockOverPlayerAndApplyForce;

    private static int kCmdCmdCharacterBloodEffect;

    private static int kCmdCmdBulletHoles;

    private static int kCmdCmdAddForceByName;

    private static int kCmdCmdMetalHitEffect;

    private static int kCmdCmdBreakableObjectGeneric;

    private static int kCmdCmdDamageTree;

    private static int kCmdCmdTellServerBiplaneWasShot;

    private static int kCmdCmdShootAIPlayer;

    /// <summary>
    /// The RPC IDs are stored the same way as the command IDs, but they are registered with
    /// RegisterRpcDelegate instead.
    /// </summary>
    private static int kRpcRpcHeadOff;

    private static int kRpcRpcKnockOverPlayer;

    private static int kRpcRpcCharacterBloodEffect;

    private static int kRpcRpcBulletHoles;

    private static int kRpcRpcAddForceByName;

    private static int kRpcRpcMetalHitEffect;

    private static int kRpcRpcBreakableObjectGeneric;

    private static int kRpcRpcShootAIPlayer;

    #endregion
}
