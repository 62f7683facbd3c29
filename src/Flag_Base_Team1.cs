/*
 * An empty component: it adds no fields, methods or behaviour.
 */
using UnityEngine;

public class Flag_Base_Team1 : MonoBehaviour
{
}
