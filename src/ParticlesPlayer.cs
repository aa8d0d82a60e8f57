/*
 * Plays effects and sounds for the whole scene through the static particlePlayer. Awake sets it,
 * and OnDestroy clears it only if it still points here. Sounds go through one AudioSource and
 * follow the sound setting and volume. Particle effects are spawned from pooled prefabs chosen by
 * tag, by type or for taken items, at a transform or else at the miner. loadAndStart is a
 * coroutine that waits for the world sound bundle and then takes the laser clip from it.
 */
using System.Collections;
using UnityEngine;

public class ParticlesPlayer : MonoBehaviour
{
	public static ParticlesPlayer particlePlayer;

	public enum ParticleType
	{
		Worm
	}

	[System.Serializable]
	public class TaggedParticles
	{
		public string tag;
		public PoolableParticleBase prefab;
	}

	public AudioSource audioSource;
	public AudioClip energyRefill;
	public AudioClip itemSound;
	public AudioClip laserSound;
	public AudioClip buySound;
	public AudioClip newBestSound;
	public string laserSoundName = "laser";

	public PoolableParticleLoop itemParticles;
	public PoolableParticleLoop bigItemParticles;
	public PoolableParticleBase itemTakenParticles;
	public PoolableParticleBase[] particlesByType;
	public TaggedParticles[] particlesByTag;

	[HideInInspector]
	public float soundLoadProgress = 0f;
	private bool soundsLoaded = false;
	private bool soundsLoading = false;

	void Awake()
	{
		particlePlayer = this;
		if (audioSource == null)
		{
			audioSource = GetComponent<AudioSource>();
		}
	}

	void OnDestroy()
	{
		if (particlePlayer == this)
		{
			particlePlayer = null;
		}
	}

	public void playSound(AudioClip clip, float volume = 1f)
	{
		// Nothing plays without a clip or source, or with sound turned off. Volume is multiplied
		// by the setting: 0.8 times 0.5 plays at 0.4.
		if (clip == null || audioSource == null || !InGameSerializedSingleton<Settings>.Instance.allowedSound)
		{
			return;
		}
		// Assigning the clip replaces whatever the single source was playing.
		audioSource.clip = clip;
		audioSource.volume = volume * InGameSerializedSingleton<Settings>.Instance.soundVolume;
		audioSource.Play();
	}

	public void playBuySound()
	{
		playSound(buySound, 1f);
	}

	public void playNewBest()
	{
		playSound(newBestSound, 1f);
	}

	public PoolableParticleLoop getItemParticles(bool big = false)
	{
		// The loop is only taken from the pool; the caller places and plays it.
		return (PoolableParticleLoop)(big ? bigItemParticles : itemParticles).PoolInstantiate();
	}

	public bool playParticles(string objectTag, Transform at)
	{
		return playParticles(objectTag, at, Quaternion.identity);
	}

	public bool playParticles(string objectTag, Transform at, Quaternion rotation)
	{
		if (particlesByTag != null)
		{
			for (int i = 0; i < particlesByTag.Length; i++)
			{
				// The first matching tag that has a prefab wins. A match without a prefab is
				// skipped and the search goes on.
				if (particlesByTag[i].tag == objectTag && particlesByTag[i].prefab != null)
				{
					spawn(particlesByTag[i].prefab, at, rotation);
					return true;
				}
			}
		}
		return false;
	}

	public void playParticles(InventoryItem item, Transform at)
	{
		// Only whether item is null matters: every item gets the same taken effect.
		if (item != null && itemTakenParticles != null)
		{
			spawn(itemTakenParticles, at, Quaternion.identity);
		}
	}

	public void playParticle(ParticleType type, Transform at)
	{
		// The enum value indexes the array, so Worm uses slot 0. A short array or an empty slot
		// plays nothing.
		if (particlesByType != null && (int)type < particlesByType.Length && particlesByType[(int)type] != null)
		{
			spawn(particlesByType[(int)type], at, Quaternion.identity);
		}
	}

	// Without a place, the effect shows where the miner is.
	private void spawn(PoolableObject prefab, Transform at, Quaternion rotation)
	{
		Vector3 position = at != null ? at.position : FunSingleton<Miner>.Instance.transform.position;
		prefab.PoolInstantiate(position, rotation);
	}

	// The first world's sounds are built in; the others come in the sound bundle.
	public bool needLoadSounds(DataForMine mine)
	{
		// Loading is needed only once, outside the first world, and only when a bundle exists for
		// the notSelected world key.
		return !soundsLoaded
			&& mine.mineBGType != DataForMine.MineBG.ClassicFirstWorld
			&& ResourcesManager.Instance.getBundleForWorld(DataForMine.MineBG.notSelected) != null;
	}

	public IEnumerator loadAndStart(bool force)
	{
		// A second call while loading, or after loading, ends at once.
		if (soundsLoading || soundsLoaded)
		{
			yield break;
		}
		ResourcesManager.BundlesToLoad bundle = ResourcesManager.Instance.getBundleForWorld(DataForMine.MineBG.notSelected);
		if (bundle == null)
		{
			yield break;
		}
		soundsLoading = true;
		bool started = false;
		while (true)
		{
			// force is passed only on the first poll, so a forced download is requested once.
			int state = bundle.canGetBundle(this, force && !started);
			if (state >= 1)
			{
				// The built-in laser clip is kept when the bundle has none. soundsLoaded is set
				// either way.
				AudioClip clip = bundle.getAudioClip(laserSoundName, false);
				if (clip != null)
				{
					laserSound = clip;
				}
				soundsLoaded = true;
				break;
			}
			// idle again without the bundle: the download failed or may not start
			if (state == -5 && (started || !force))
			{
				// Without force, the first -5 gives up. With force, the first poll is spared
				// because that poll just requested the download.
				break;
			}
			started = true;
			// Progress stays at least 0.01 while waiting, so a running load never reads as 0, the
			// value it returns to afterwards.
			soundLoadProgress = Mathf.Clamp(bundle.downloadingStatus, 0.01f, 1f);
			yield return null;
		}
		// Reached on success and on failure. On failure soundsLoaded stays false, so a later call
		// can try again.
		soundLoadProgress = 0f;
		soundsLoading = false;
	}
}
