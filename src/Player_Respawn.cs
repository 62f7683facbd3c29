/*
 * Empty component; nothing is declared inside the class body.
 */
using UnityEngine;

public class Player_Respawn : MonoBehaviour
{
}
