using UnityEngine;

/// <summary>
/// A rideable ostrich; the rider sits at playterAttachTrans.
/// </summary>
public class Animal_Ostrich : MonoBehaviour
{
    public Transform playterAttachTrans;
}
