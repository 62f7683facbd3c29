using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Lets the level trade the player's shadows for frame rate.
/// </summary>
public class Player_OptimizeForFPS : MonoBehaviour
{
    /// <summary>
    /// "colShad" turns shadow casting off on the player's renderers; any other mode turns it back on.
    /// </summary>
    public void ShadowConfigure(string _mode)
    {
        ShadowCastingMode castMode = ShadowCastingMode.On;
        if (_mode == "colShad")
        {
            castMode = ShadowCastingMode.Off;
        }

        foreach (Renderer rend in gameObject.GetComponentsInChildren<Renderer>())
        {
            rend.shadowCastingMode = castMode;
        }
    }
}
