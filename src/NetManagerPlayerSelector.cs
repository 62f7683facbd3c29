/*
 * Subclasses NetworkManager without adding or overriding anything, so it behaves as the base.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetManagerPlayerSelector : NetworkManager
{
}
