/*
 * Holds public surface-type flags for an object; isDefault starts true.
 */
using UnityEngine;

public class matID : MonoBehaviour
{
    public bool isSand, isDirt, isSnow, isMetal, isBleedsWhenShot, isDefault = true;
}
