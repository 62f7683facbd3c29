/*
 * A MonoBehaviour with no members beyond what its base provides.
 */
using UnityEngine;

public class Player_Weapon_Recoil : MonoBehaviour
{
}
