/*
 * A component with no members, so it adds no behaviour.
 */
using UnityEngine;

public class Flag_Base_Team2 : MonoBehaviour
{
}
