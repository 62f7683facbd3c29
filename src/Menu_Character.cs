/*
 * An empty component; attaching it gives the object no behaviour.
 */
using UnityEngine;

public class Menu_Character : MonoBehaviour
{
}
