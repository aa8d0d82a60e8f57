/*
 * Awards a near-miss when the Miner enters and then leaves this trigger without the base enemy
 * having been hit. showStart prepares the glow sprite and picks a particle system before
 * activating the object, and OnEnable plays that system. On a scored near-miss the glow script is
 * disabled and its sprite made transparent. Update then runs a 0.21 s fade driven by the glow
 * curve, after which the base enemy is told it was killed by the near-miss. Without a glow, the
 * checker just deactivates.
 */
using UnityEngine;

public class NearMissChecker : MonoBehaviour {

	public Enemy baseEnemy;

	public AudioClip nearMissClip;

	bool collisionStarted = false;

	public const int score = 50;

	public BlickScript glowShower;
	
	public int[] glowIds;
	public Vector3[] glowPos;
	
	public ParticleSystem[] particles;

	float myBlickTime;

	/// <summary>
	/// pi starts at int.MaxValue, so OnEnable plays nothing until showStart has chosen a particle
	/// index.
	/// </summary>
	int pi = int.MaxValue;

	public void showStart ( int index ) {


		if ( glowShower ) {
			glowShower.sprite.spriteId = glowIds[ index ];
			glowShower.transform.localPosition = glowPos [ index ];
			glowShower.enabled = true;
			var localPosition = glowShower.transform.localPosition;
			localPosition.z = 0.1f;
			glowShower.transform.localPosition = localPosition;
			
			myBlickTime = -1;
		}
		
		if ( particles != null ){
			for ( int i = 0 ; i < particles.Length ; i++ ){
				particles[i].Stop();
				particles[i].Clear();
			}
			
			// Even indices use particle system 0 and odd ones system 1; OnEnable plays it when the
			// object is activated.
			pi = index % 2;
		}

		collisionStarted = false;
		gameObject.SetActive ( true );
	}

	void OnEnable () {
		
		if ( pi < particles.Length )
			particles[ pi ].Play();
	}

	void OnTriggerEnter ( Collider col ) {

		if ( col.tag == "Miner" ) {
			collisionStarted = true;
		}
	}

	void OnTriggerExit ( Collider col ) {

		// Score is given only if the Miner entered first and the base enemy records no collision
		// since it was instantiated.
		if ( col.tag == "Miner" && collisionStarted && !baseEnemy.HasCollidedSinceInstatiation ) {

			var scoreAdded = ScoreManager.Instance.addScore ( score , ScoreManager.scoreType.nearMiss );
			Miner.Instance.onNearMiss ( "NearMiss" , scoreAdded , baseEnemy.labelOffset , true );
			
			
			
			if ( glowShower != null ){
				glowShower.enabled = false;
				var localPosition1 = glowShower.transform.localPosition;
				localPosition1.z = -0.1f;
				glowShower.transform.localPosition = localPosition1;
				myBlickTime = 0.21f;
				var c = Color.white;
				c.a = 0;
				glowShower.sprite.color = c;
			} else {	
				if ( !baseEnemy.drillable )
					gameObject.SetActive ( false );
				else {
					
					gameObject.SetActive ( false );
				}
				
			}

			if ( nearMissClip != null ) {
				ParticlesPlayer.particlePlayer.playSound ( nearMissClip , 1f );

			}
		}
	}
	void Update ()  {
		if ( myBlickTime > 0 ) {
			
			var nMB = myBlickTime - Time.deltaTime;
			if ( nMB <= 0 ) {
				// When the fade ends the enemy is removed, and myBlickTime drops to zero or below,
				// so this runs once.
				baseEnemy.KilledByNearmiss();
			} else {
				
				// num is the remaining time in 0.07 s units with whole cycles removed, so the
				// curve repeats. At 0.15 s left, num is about 2.14, reduced to about 0.14.
				var num = nMB / 0.07f;
				while ( num > 1 ) {
					num --;
				}
				var c = Color.white;
				c.a = glowShower.curve.Evaluate ( num );
				glowShower.sprite.color = c;
			}
			myBlickTime = nMB;
		}

	}
}
