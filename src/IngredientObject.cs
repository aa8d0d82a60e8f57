/*
 * Shows a pickup that gets a random ingredient from its getter and takes that ingredient's name,
 * score and sprite. When the draw is rare, it also attaches looping pooled particles. When the
 * miner touches it, it shows the sprite, adds one of the ingredient to the session inventory and
 * plays a taken effect before the base handling. FreeResources returns the particles to their pool
 * and forgets the item, so a pooled instance starts clean on its next show.
 */
using UnityEngine;

public class IngredientObject : TakeableObject
{
	public IngredientObjectGetter objectGetter;
	public tk2dSprite sprite;

	private InventoryItemIngredient item;
	private bool isRare;
	private PoolableParticleLoop particles;

	/// <summary>
	/// False when no getter is assigned or the getter cannot produce an ingredient right now.
	/// </summary>
	public override bool canGenerate(int inShape)
	{
		return base.canGenerate(inShape) && objectGetter != null && objectGetter.canGenerate();
	}

	public override void ShowStarted()
	{
		base.ShowStarted();
		if (objectGetter == null)
		{
			return;
		}
		// Value1 is the ingredient and Value2 says whether it counts as rare.
		Tuple<InventoryItemIngredient, bool> picked = objectGetter.getRandomIngredient();
		item = picked.Value1;
		isRare = picked.Value2;
		if (item == null)
		{
			Debug.LogError("IngredientObject - null item");
			return;
		}
		labelName = item.IngameName;
		takenScore = item.takenScore;
		if (sprite != null)
		{
			sprite.spriteId = sprite.GetSpriteIdByName(item.SpriteName);
		}
		if (isRare)
		{
			particles = ParticlesPlayer.particlePlayer.getItemParticles(false);
			particles.transform.parent = transform;
			particles.transform.localPosition = particlePos;
			particles.transform.localScale = Vector3.one;
			particles.playParticles();
		}
	}

	public override void OnMinerCollision()
	{
		if (item != null)
		{
			Miner.Instance.onSpriteDisplay(item.SpriteName, labelOffset);
			InventoryOfItems.Instance.AddSession(item.name, 1);
			ParticlesPlayer.particlePlayer.playParticles(item, transform);
		}
		base.OnMinerCollision();
		// The rare loop is only stopped here. It goes back to its pool in FreeResources.
		if (particles != null)
		{
			particles.stopParticles();
		}
	}

	public override void FreeResources()
	{
		base.FreeResources();
		if (particles != null)
		{
			particles.MarkAsPoolFree();
		}
		particles = null;
		item = null;
	}
}
