/*
 * On Awake, plays one random impact clip if enabled, shows one random hole variant and destroys
 * itself after 25 seconds.
 */
using UnityEngine;

public class BulletHoles : MonoBehaviour {
	public GameObject[] bulletHolesArray;
	[SerializeField] AudioSource audioSource;
	[SerializeField] AudioClip[] audioClip;
	public bool playSound = true;

   // Use this for initialization
   void Start () {		
	}
	void Awake(){
		if(playSound){
		PlaySound(Random.Range(0,audioClip.Length));
			
		}
		// Only the chosen child is activated; the others are left as they were.
		bulletHolesArray[Random.Range(0,bulletHolesArray.Length)].SetActive(true);
		 Destroy(gameObject, 25);
	}
	// Update is called once per frame
	void Update () {				
	}
	void PlaySound(int _clip){
		audioSource.clip = audioClip[_clip];
		audioSource.volume = Random.Range(0.8f,1f);
		audioSource.pitch = Random.Range(0.8f,1.2f);
		audioSource.Play();
	}
}
