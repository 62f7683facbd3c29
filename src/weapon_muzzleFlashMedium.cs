/*
 * Shows one randomly chosen muzzle flash variant. It is enlarged by 0.4 to 0.6, rolled up to 200
 * degrees either way, and turned toward the main camera when one exists, and the object is
 * destroyed after 0.04 s.
 */
using UnityEngine;

public class weapon_muzzleFlashMedium : MonoBehaviour
{
	
	// Use this for initialization
	void Awake ()
	{
		float sizeRandom = Random.Range(0.4f, 0.6f);
		float rotRandom = Random.Range(-200.0f, 200.0f);
	
		int i = Random.Range(0, muzzleFlashes.Length);
		muzzleFlashes[i].transform.localScale += new Vector3(sizeRandom, sizeRandom, sizeRandom);
		muzzleFlashes[i].transform.localEulerAngles += new Vector3(0, 0, rotRandom);
		muzzleFlashes[i].SetActive(true);
	
		if(Camera.main != null)
		{
			spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
		}

		Object.Destroy(this.gameObject, 0.04f);
	}

	public GameObject[] muzzleFlashes;
	public GameObject spriteFlash;
}
