/*
 * Simulates a bullet that moves in fixed hops, with a separate tracer object that chases it
 * smoothly. Awake starts a loop in which FireBullet raycasts one hop ahead, then either stops at
 * the hit point or moves forward and tilts down more the farther the tracer has travelled, and
 * then schedules the next hop through IterateBullet. Update moves and turns the tracer toward the
 * bullet every frame. Both objects are destroyed once the tracer reaches a bullet that has hit, or
 * once the tracer is more than 350 units from the start.
 */
using System.Collections;
using UnityEngine;

public class Bullet : MonoBehaviour {
	public LayerMask mask;
	int bulletIterations = 0;
	Vector3 bulletStartPos;
	float bulletDist;
	bool bulletHasHit;
	public string shooterID;
	float bulletIterDist = 1;
	float bulletIterWait = 1;
	[SerializeField] GameObject bulletTracer;
	[SerializeField] GameObject bulletTracerMesh;
	Vector3 bulletTracerTrargetPos;
	float bulletTracerMetersPerSecond = 1;
	float bulletSpeed = 14.9f;
	int maxBulletIterations = 1000;
	float maxBulletDist = 350;
	float bulletDrop = 4;
	[SerializeField] GameObject BulletHolePrefab;
	[SerializeField] GameObject ImpactFragmentsPrefab;
	[SerializeField] AudioSource audioSource;
	[SerializeField] AudioClip[] audioClip;
	float distCamToTracer;

   // Use this for initialization
   void Start () {		
	}
	/// <summary>
	/// The tracer is unparented first so that the bullet's hops do not drag it along, and it can
	/// follow at its own speed.
	/// </summary>
	void Awake(){
		bulletStartPos = transform.position;
		bulletTracer.transform.parent = null;
		IterateBullet();
		PlaySound(0);
	}
	// Update is called once per frame
	void Update () {
		bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
		// With the default values the step is 1 * 14.9 * (1 * 14.9) = 222.01 units per second,
		// which matches one 14.9-unit hop every 1/14.9 seconds.
		bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);
		// Both objects are destroyed only when the bullet has hit and the tracer has caught up to
		// within 0.1 units, so the tracer always finishes drawing the shot.
		if(bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1f){  Destroy(gameObject); Destroy(bulletTracer); }
		bulletTracerMesh.transform.localScale = new Vector3(1,1,1 * bulletSpeed);
		bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
	}
	void PlaySound(int _clip){
		audioSource.clip = audioClip[_clip];
		audioSource.volume = Random.Range(0.3f,0.7f);
		audioSource.pitch = Random.Range(1.6f,2f);
		audioSource.Play();
	}
	IEnumerator FireBullet(){
		RaycastHit _hit;
		// The ray covers exactly one hop (1 * 14.9 = 14.9 units), so nothing between the old and
		// new position is skipped.
		if(Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask)){
			transform.position = _hit.point;
			bulletHasHit = true;
		}
		if(!bulletHasHit){			
			bulletTracerTrargetPos = transform.position;
			transform.Translate(0,0,bulletIterDist * bulletSpeed);			
			// The pitch added grows with range. With the tracer 175 units out, each hop adds (175
			// / 350) * 4 = 2 degrees of downward tilt.
			transform.localEulerAngles += new Vector3((1 * (bulletDist / maxBulletDist)) * bulletDrop,0,0);
		}
		// The wait is 1 / 14.9, about 0.067 seconds per hop.
		yield return new WaitForSeconds(bulletIterWait / bulletSpeed);
		// The range check uses the tracer's distance from the start, not the bullet's, so the
		// bullet may be one hop farther out when it is removed.
		if(bulletDist > maxBulletDist){ Destroy(gameObject); Destroy(bulletTracer); }
		IterateBullet();		
	}
	void IterateBullet(){
		StartCoroutine(FireBullet());
	}
}
