using UnityEngine;

public class ploPlayerAttack : MonoBehaviour
{
    public playerPlugInScript PIPScript;

    /// <summary>
    /// attack
    /// </summary>
    public void Attack(bool _isClientFX)
    {
        //if player selected an item
        switch (PIPScript.ploPlayerInventoryScript.selectedItem)
        {
            case 0:
                break;
        }
    }
}
