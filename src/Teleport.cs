/*
 * Pickup that spins continuously. When the miner hits it, it calls teleportBack with teleportDist
 * and its own position, adds one to the session "teleport" count and plays collideSound.
 */
using UnityEngine;

public class Teleport : TakeableObject  {

    public float teleportDist;
    private Transform cachedTransform;

    public AudioClip collideSound;
    public float baseRotateSpeed = 160;
    public float rotateSpeed = 160;
	protected override void Awake () {
        base.Awake();
        cachedTransform = transform;
	}

    public override bool canGenerate(int inShape) {
        // Not generated until depth in this dig exceeds teleportDist; a depth equal to it is
        // rejected.
        if (InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig <= teleportDist) {
            return false;
        }
        return base.canGenerate(inShape);
    }


    public override void OnMinerCollision() {
        base.OnMinerCollision();
        FunSingleton<Miner>.Instance.teleportBack(teleportDist, cachedTransform.position);

        SpecialInvetory.Instance.AddSession("teleport", 1);
        ParticlesPlayer.particlePlayer.playSound(collideSound);
    }

    public override void collectItem() {
    }

    public override void ShowStarted() {
        base.ShowStarted();
        rotateSpeed = baseRotateSpeed;
    }
    public override void HideStarted() {
        base.HideStarted();
        // Each hide call multiplies the speed by 1.5; ShowStarted restores the base value.
        rotateSpeed *= 1.5f;
    }

    void Update() {
        cachedTransform.Rotate(0, 0, Time.deltaTime*rotateSpeed);

    }
}
