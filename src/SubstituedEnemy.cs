/*
 * An enemy that carries a random ingredient. When asked to instantiate, it spawns itself only if
 * the content getter can generate and a random roll passes; otherwise it spawns the substitute
 * enemy. Once shown, it takes a random ingredient for its label, score and sprite. It gives that
 * ingredient to the inventory when drilled, when immunity or no-die magic applies, or when
 * collected.
 */
using UnityEngine;

public class SubstituedEnemy : Enemy {

	
	public int baseScore = 25;
	public IngredientObjectGetter contentGetter;
	public int probabilityLimit;
	public int probability = 50;
	public Enemy substitueObject;
	public tk2dSprite sprite;
	public string nameAppendix = "-stone";


	InventoryItem item;


	public override PoolableObject InstantiateAsChildAtLocal ( UnityEngine.Vector3 position , UnityEngine.Quaternion rotation, UnityEngine.Transform parent)  {
		// Random.Range(0, probability) on ints gives 0 to probability − 1, so probability 50 with
		// probabilityLimit 10 passes 10 times in 50.
		if ( contentGetter.canGenerate2 () && Random.Range (0, probability) < probabilityLimit ) {
			return  base.InstantiateAsChildAtLocal ( position , rotation, parent);
		} else {
			return substitueObject.InstantiateAsChildAtLocal ( position , rotation, parent);
		}
	}

	public override bool canGenerate ( int inShape )  {
		
		// inShape is ignored; this only checks that fewer pooled copies are in use than
		// MaxActiveObjects.
		return GetPoolOfObject().poolManagers[ this as PoolableObject ].UsedCount < MaxActiveObjects;
	}

	public override void ShowStarted ()  {
		
		base.ShowStarted ();
		item = contentGetter.getRandomIngredient2 ();
		if ( item != null ) {
			labelName = item.IngameName + nameAppendix;
			takenScore = baseScore + item.takenScore;
			// The block sprite is found by replacing item-stone with game-stoneblock in the item's
			// sprite name.
			sprite.spriteId = sprite.GetSpriteIdByName ( item.SpriteName.Replace ( "item-stone" , "game-stoneblock" ) );
		} else {
			Debug.LogError ( "SubstituedEnemy - null item" );
		}
	}

	public override void OnMinerCollision ()  {

		// The item is given when no-die magic is active, when the miner really drills a drillable
		// block, or when the miner is immune this dig. Otherwise only the label offset is reset to
		// 0.
		if ( (!GemSetManager.Instance.noDieMagic && ( !drillable || !Miner.Instance.realDrilling ) && !isImuneThisDig[tag] ) ) {
			labelOffset.x = 0;
		} else {
			addItem ();
		}
		
		base.OnMinerCollision ();
	}

	void addItem () {

		if ( item == null ) {
			return;
		}
		labelOffset.x = 1.8f;

		Miner.Instance.onSpriteDisplay ( item.SpriteName , labelOffset );
		InventoryOfItems.Instance.AddSession ( item.name , 1 );
		ParticlesPlayer.particlePlayer.playParticles ( item , transform );
	}

	public override void collectItem ()  {
		addItem ();
		base.collectItem ();
	}
}
