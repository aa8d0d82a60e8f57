/*
 * Treasure chest pickup whose type is drawn from TreasureChestManager on initialisation, and that
 * type picks the sprite. While shown it carries a pooled particle loop, which is stopped on
 * collision and returned to the pool in FreeResources. Collision reports the chest's type back to
 * the manager.
 */
using UnityEngine;

internal class TreasureChest : TakeableObject {
    private TreasureChestManager.TreasurechestType myType;


    public tk2dSprite sprite;


    private PoolableParticleLoop particles;
    public override bool canGenerate(int inShape) {

        // Chests appear only at or below allowedDepth; a depth equal to it is allowed.
        if (InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig < FunSingleton<TreasureChestManager>.Instance.allowedDepth)
            return false;
        return base.canGenerate(inShape);
    }

    public override void OnMinerCollision() {
        base.OnMinerCollision();

        FunSingleton<TreasureChestManager>.Instance.TreasureChestTaken(myType);
        if (particles != null)
            particles.stopParticles();
    }

    public override void InitialiseObject() {
        base.InitialiseObject();

        myType = FunSingleton<TreasureChestManager>.Instance.treasureChestGenerated();

        // spriteId is indexed by the chest type's enum value.
        sprite.spriteId = TreasureChestManager.spriteId[(int)myType];

    }

    public override void FreeResources() {
        base.FreeResources();
        if (particles != null)
            particles.MarkAsPoolFree();
        particles = null;
    }
    public override void ShowStarted() {
        base.ShowStarted();
        particles = ParticlesPlayer.particlePlayer.getItemParticles();
        particles.transform.parent = transform;
        particles.transform.localPosition = particlePos;
        particles.transform.localScale = Vector3.one;
        particles.playParticles() ;
    }
}
