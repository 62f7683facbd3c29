using UnityEngine;

/// <summary>
/// A tree that bullets wear down; the server's bullet command lowers its health and destroys it at 0.
/// </summary>
public class Environment_Tree : MonoBehaviour
{
    public int health = 100;
}
