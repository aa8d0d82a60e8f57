/*
 * Laser enemy built from a start object paired with a LaserEnd taken from a shared static queue.
 * When shown, a start takes a waiting end if there is one and draws the beam, and otherwise queues
 * itself in LaserEnd.unusedStarts. startLaser rotates both ends to face each other and sizes the
 * trigger box, sprite and particles to the distance between them. laserEnter applies
 * equipment-scaled damage when the miner crosses the beam. Freeing the start switches the beam off
 * and unlinks the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserStart : Enemy
{
	public LaserEnd endInstance;
	public MapPosition endOffset;
	public BoxCollider laserArea;
	public tk2dSprite laserSprite;
	
	public int laserDamage = 25;
	public int[] laserDamageByWorld;
	public ParticleSystem laserParticle;
	
	static public Queue<LaserEnd> unusedLaserEnds = new Queue<LaserEnd>();
	
	override public void FreeResources()
	{
		base.FreeResources();
		endLaser();
		if(endInstance!=null)
			endInstance.startInstance = null;
		endInstance = null;
	}
	
	override public void InitialiseObject()
	{
		base.InitialiseObject();
		endInstance = null;
		// Damage index is the world type times two, plus four in heroic mode, clamped to the last
		// entry. World type 1 in heroic mode gives 2+4=6, which becomes 4 when the array has five
		// entries.
		int wordId = (int)InGameSerializedSingleton<MineManager>.Instance.selectedMineData.mineBGType;
		wordId *= 2;
		if(InGameSerializedSingleton<MineManager>.Instance.isHeroic)
			wordId +=4;
		if(wordId>=laserDamageByWorld.Length)
			wordId = laserDamageByWorld.Length-1;
		laserDamage = laserDamageByWorld[wordId];
	}
	
	override public void ShowStarted()
	{
		base.ShowStarted();
		if(unusedLaserEnds.Count>0)
		{
			endInstance = unusedLaserEnds.Dequeue();
			endInstance.startInstance = this;
			startLaser();
		}
		else
			LaserEnd.unusedStarts.Enqueue(this);
	}
		
	public void startLaser()
	{
		float xDelta = endInstance.transform.localPosition.x - transform.localPosition.x;
		float yDelta = endInstance.transform.localPosition.y - transform.localPosition.y;
		float length = Mathf.Sqrt(xDelta*xDelta+yDelta*yDelta);
		Vector3 angles = Vector3.zero;
		// Acos gives 0 to 180 degrees from the x component, and multiplying by the sign of yDelta
		// mirrors the angle for ends lower down, so every direction is covered. A delta of (0, -5)
		// gives 90 * -1 = -90.
		angles.z = Mathf.Acos(xDelta/length) * Mathf.Rad2Deg * Mathf.Sign(yDelta);
		Quaternion rotation = Quaternion.Euler(angles);
		transform.localRotation = rotation;
		endInstance.transform.localRotation = rotation;
		
		laserArea.transform.localPosition = Vector3.zero;
		angles = laserArea.size;
		// angles is reused to hold the box size, with x set to the length minus 6. A length of 20
		// gives 14, and the sprite scale x below becomes (14+2.25)*6.4 = 104.
		angles.x = length-6;
		laserArea.size = angles;
		
		angles.x = (angles.x+2.25f) * 6.4f;
		laserSprite.scale = angles;
		
		angles = Vector3.zero;
		// Particles sit on the negative x side, half the shortened length away, and their lifetime
		// is that length over 15. A length of 18.75 gives x = -7.5 and a lifetime of 1 second.
		angles.x = -(length-3.75f)*0.5f;
		angles.z = -0.3f;
		laserParticle.transform.localPosition = angles;
		laserParticle.startLifetime = (length-3.75f)/15;
		
		angles.x = 2.5f - angles.x;
		angles.z = 0.1f;
		// Moves the box by 2.5 minus the particle x, which is 2.5 plus half the shortened length.
		// Translate uses the box's own axes, so the offset follows the rotation set above.
		laserArea.transform.Translate(angles);
		laserArea.gameObject.SetActive(true);
		laserParticle.Play();
	}
		
	public void endLaser()
	{
		laserArea.gameObject.SetActive(false);
		laserParticle.Stop();
		// ObjectFreed is raised only while a pooled destroy has not been called.
		if(!WasDestroyPooledCalled)
			if(ObjectFreed!=null)
				ObjectFreed(this);
	}

	
	public void laserEnter(int line)
	{
		// With noDieMagic set, nothing happens, not even the sound. Laser immunity for this dig
		// skips only the damage.
		if(!FunSingleton<GemSetManager>.Instance.noDieMagic)
		{
			if(!Enemy.isImuneThisDig["Laser"])
			{
				int damageDone= Mathf.RoundToInt(laserDamage * EquipmentInventory.Instance.getDamageMult(false, tag));

				if(damageDone > 0)
				{
					FunSingleton<Miner>.Instance.onEnemyCollision(-damageDone, labelOffset, line, hit:true);
					EnergyManagerWithBatteries.Instance.DecreaseGameEnergy(damageDone, "Laser", false, true);
				}
			}

			ParticlesPlayer.particlePlayer.playSound(ParticlesPlayer.particlePlayer.laserSound, 1f);
		}
	}
}
