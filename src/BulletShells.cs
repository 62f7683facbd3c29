/*
 * Drives an ejected shell casing. For its first 0.02 seconds collisions are ignored. After that,
 * each bounce adds a small random upward impulse and spin and plays a clip. Once it has bounced
 * and come to rest on an object that is not tagged as a player or weapon, it attaches to that
 * object and freezes.
 */
using System.Collections;
using UnityEngine;

public class BulletShells : MonoBehaviour {
	bool isParented;
	Rigidbody rb;
	[SerializeField] AudioSource audioSource;
	[SerializeField] AudioClip[] audioClip;
	bool playedSound;
	bool secondPassed;
	int maxBounces;
	int Bounces;

	void Awake(){
		StartCoroutine(ShellBehavior());
		rb = GetComponent<Rigidbody>();
		// Random.Range with ints excludes the upper bound, so this always yields 1.
		maxBounces = Random.Range(1,2);
		Destroy(gameObject, 25);
	}
	// Update is called once per frame
	void Update () {				
	}
	IEnumerator ShellBehavior(){
		// This short delay stops contacts made at the moment of ejection from counting as bounces.
		yield return new WaitForSeconds(0.02f);
		secondPassed = true;
		yield return new WaitForSeconds(10);
		// A shell still loose after about ten seconds is hidden. The 25-second Destroy still
		// removes it later.
		if(!isParented){ gameObject.SetActive(false);}
		
	}
	void OnCollisionStay(Collision _col){
		// Bounces >= 1 means a shell resting without ever bouncing stays loose. Disabling the
		// component stops any further callbacks from reparenting it.
		if(rb.velocity.magnitude < 0.01f && _col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" && _col.collider.tag != "Weapon" && Bounces >= 1){
			transform.parent = _col.transform;
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Collider>().enabled = false;
			PlaySound(Random.Range(0,audioClip.Length));
			isParented = true;
			enabled = false;
		}
	}

	//on collider enter
	void OnCollisionEnter(Collision _col){
		if(secondPassed && Bounces < maxBounces){
			Bounces++;
			rb.AddForce(Random.Range(-0.1f,0.1f), Random.Range(0.1f,0.2f), Random.Range(-0.1f,0.1f), ForceMode.Impulse);
			rb.AddRelativeTorque(Random.Range(-100,100),Random.Range(-100,100),Random.Range(-100,100), ForceMode.Impulse);
			PlaySound(Random.Range(0,audioClip.Length));
			playedSound = true;
		}		
	}
	void PlaySound(int _clip){
		audioSource.clip = audioClip[_clip];
		audioSource.volume = Random.Range(0.7f,1f);
		audioSource.pitch = Random.Range(0.8f,1.1f);
		audioSource.Play();
	}
}
