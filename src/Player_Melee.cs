using UnityEngine;

/// <summary>
/// Has no fields or methods, so on a GameObject it adds no behaviour.
/// </summary>
public class Player_Melee : MonoBehaviour
{
}
