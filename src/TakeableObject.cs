/*
 * Base for collectible generated objects. A trigger from the miner, or from an item magnet when
 * getByItemmagned is set, collects the object once. Collecting adds the content from the component
 * found in Awake to inventories, adds score, shows a label and a smile, and removes the object
 * from the grid or the pool. Objects with multipleObject set are not removed: they play particles
 * instead and rearm when the collider leaves. ShowStarted registers the object with the score
 * manager and plays its ambient sound when one is set.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TakeableObject : GeneratedObject
{
	public bool HasCollidedSinceInstatiation;
	public bool multipleObject = false;
	public bool onlyRealMiner = false;

	public bool getByItemmagned = false;
	protected TakeableObjectContent content;
	public int takenScore = 0;
	public ScoreManager.scoreType itemTypeForScore = ScoreManager.scoreType.items;
	public AudioClip inSceneSound;
	public bool HasContent
	{
		get{return content!=null;}
	}
	
	public bool canShowLabel = true;
	public Vector3 labelOffset = Vector3.zero;
	public string labelName = "Not set yet!!";
	public bool translateCaption = true;

	public bool showSmile = true;
	
	public float ambinentsoundVolume = 0.3f;
	
	
	public override void InitialiseObject ()
	{
		base.InitialiseObject ();
		HasCollidedSinceInstatiation = false;
		labelOffset = new Vector3(0f, -1.5f, 0f);
	}
	
	public virtual void OnMinerCollision()
	{
		if(HasContent)
			content.AddContentToInvetories();

		int score = takenScore;
		// A negative takenScore skips the score manager and is passed on unchanged as the label
		// score.
		if(takenScore>=0)
			score =ScoreManager.Instance.addScore(takenScore,itemTypeForScore);

		// With labels turned off, a captionless popup still appears, but only when the score is
		// positive.
		if(canShowLabel)
			FunSingleton<Miner>.Instance.onItemCollision(labelName, score, labelOffset, translateCaption);
		else if(score>0)
			FunSingleton<Miner>.Instance.onItemCollision(null, score, labelOffset, translateCaption);

		if(showSmile)
			FunSingleton<Miner>.Instance.mouth.updateMouth(MinerMouthInGame.MouthState.good, 0.5f);


		if (!multipleObject)
		{
			// An undefined first mapped position sends the object straight to PoolDestroy.
			// Otherwise the generator removes it at that cell.
			if(mappedPositions[0].isUndefined)
				PoolDestroy();
			else
				GeneratorParent.DestroyObjectAtMapped(mappedPositions[0],this);
		}
		else
		{
			ParticlesPlayer.particlePlayer.playParticles(tag, transform);
		}
	}

	public override void collectItem ()
	{
		OnMinerCollision ();
	}

	
	public virtual void OnMinerCoinMagnetCollision()
	{
	}
	
		
	#region BuildIn Functions

	public void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Miner")
		{

			// onlyRealMiner limits collection to the collider named MinerDrill among those tagged
			// Miner.
			if(!HasCollidedSinceInstatiation && (!onlyRealMiner || other.name == "MinerDrill"))
            {
                HasCollidedSinceInstatiation = true;
						OnMinerCollision();
			}
        }
		// Contact with the coin magnet does not set the flag, so it fires again on later entries
		// until a real collection happens.
		if (other.tag == "CoinMagnet" && !HasCollidedSinceInstatiation)
        {
			OnMinerCoinMagnetCollision();
        }
		if (getByItemmagned)
		{
			if (other.tag == "ItemMagned" &&!HasCollidedSinceInstatiation)
			{
				HasCollidedSinceInstatiation = true;
				OnMinerCollision();
			}
		}
	}

    public virtual void OnTriggerExit(Collider col)
	{
		if(multipleObject)
			HasCollidedSinceInstatiation = false;
	}


	public override void ShowStarted ()
	{
		base.ShowStarted ();
		ScoreManager.Instance.GeneratedObject(this);
		if (inSceneSound != null)
		{
			FunSingleton<ObjectPoolsManager>.Instance.ingameSoundObject.instantinateAtGlobalPositionAndPlay(transform.position, inSceneSound, ambinentsoundVolume, this);			
		}
	}

	#endregion

	protected override void Awake ()
	{
		base.Awake ();
		content = GetComponent<TakeableObjectContent>();
	}
}
