/*
 * Holds a dropped sniper's ammo counts and destroys the object after timeUntilDestroyed seconds,
 * twenty by default.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Weapon_Drop_Sniper : NetworkBehaviour {

    public int ammo;
    public int ammoInClip;
    public float timeUntilDestroyed = 20f;

	void Awake () {

        Destroy(this.gameObject, timeUntilDestroyed);
	
	}

    void Start()
    {

    }

    void Update()
    {

    }
}
