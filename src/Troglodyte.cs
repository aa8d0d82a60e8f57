/*
 * Enemy that, once canMove is set, walks toward the miner in FixedUpdate and animates its head,
 * hands and legs from animation curves in Update. Hitting it while the miner is drilling costs
 * less energy. HideStarted enables the MinerPartDieAnimator components and stops the curve
 * animation, so those components drive the parts from then on.
 */
using UnityEngine;

public class Troglodyte : Enemy {
    public bool canMove = false;

    public const float animationCycle = 1.8f;

    private float myTime  = 0;

    public Transform head;
    public Transform handLeft;
    public Transform handRight;
    public Transform legs;

    private Vector3 headPos;
    private Vector3 leftHandPos;
    private Vector3 rightHandPos;
    private Vector3 legsPos;

    public AnimationCurve legAnimationPos;

    public AnimationCurve headAnimationPos;
    public AnimationCurve headAnimationRot;

    public AnimationCurve handAnimationPos;

    public MinerPartDieAnimator[] animParts;

    private bool canUpdate;

    /// <summary>
    /// Scale applied to EnergyDecrease while drilling: 40 becomes RoundToInt(10) = 10.
    /// </summary>
    public float drillDamageMultiplier = 0.25f;
    
    public float faster = 1.2f;
    /// <summary>
    /// Seconds of chasing, summed from fixed steps, after which canMove is cleared.
    /// </summary>
    public float followTime = 20;
    protected override void Awake() {
        base.Awake();
        headPos = head.localPosition;
        leftHandPos = handLeft.localPosition;
        rightHandPos = handRight.localPosition;
        legsPos = legs.localPosition;
    }

    public override void InitialiseObject() {
        for (int i = 0; i < animParts.Length; i++) {
            animParts[i].enabled = false;
        }
        canMove = false;
        myTime = 0;
        base.InitialiseObject();
        // A random start phase keeps instances from animating in step.
        animationTimer = Random.Range(0, animationCycle);
        prewAnim = false;
        if (headPos.z < - 0.001f) { // back to original pos
            head.localPosition = headPos;
            handLeft.localPosition = leftHandPos;
            handRight.localPosition = rightHandPos;
            legs.localPosition = legsPos;
        }
        head.localRotation = Quaternion.identity;
        canUpdate = true;
    }

    public override void OnMinerCollision() {
        if (!alreadyAdded) {
            FunSingleton<Miner>.Instance.tryPerfectDrill(50, labelOffset);
        }
        // EnergyDecrease is scaled only for the base call and restored afterwards, so the next
        // collision starts from the original value.
        int realDecrease = this.EnergyDecrease;
        if (FunSingleton<Miner>.Instance.realDrilling) {
            EnergyDecrease = Mathf.RoundToInt(EnergyDecrease * drillDamageMultiplier);
        }
        base.OnMinerCollision();
        EnergyDecrease = realDecrease;
    }

    public override void FreeResources() {
        canMove = false;
        base.FreeResources();
    }

    void FixedUpdate() {

        if (canMove && FunSingleton<Miner>.Instance.IsMoveEnabled) {
            bool upUp = FunSingleton<Miner>.Instance.isUpUpUp;
            Vector3 dirToMiner = FunSingleton<Miner>.Instance.cachedTransform.localPosition - transform.localPosition;
            dirToMiner.z = 0;
            float currFaster = faster;
            // If dirToMiner.y is positive without isUpUpUp, or negative with it, vertical pursuit
            // is dropped and speed falls to 40%: 1.2 × 0.4 = 0.48 times the miner's base speed.
            if (dirToMiner.y > 0 && !upUp || dirToMiner.y < 0 && upUp) {
                dirToMiner.y = 0;
                currFaster *= 0.4f;
            }
            // Horizontal gaps under 0.2 are treated as aligned.
            if (dirToMiner.x < 0.2f && dirToMiner.x > -0.2f) {
                dirToMiner.x = 0;
            }
            Vector3 move = (dirToMiner.normalized * FunSingleton<Miner>.Instance.BaseDestinationSpeedValue * currFaster) * Time.fixedDeltaTime;
            // Stops sideways overshoot: a step larger than the gap is cut to 90% of the gap.
            if (Mathf.Abs(move.x) > Mathf.Abs(dirToMiner.x)) {
                move.x = dirToMiner.x * 0.9f;
            }
            transform.Translate(move, Space.World);
            myTime += Time.fixedDeltaTime;
            if (myTime > followTime) { // priliš dlouho?, jdi pryč
                canMove = false;
            }
        }
    }

    public override void HideStarted() {
        base.HideStarted();
        canUpdate = false;
        for (int i = 0; i < animParts.Length; i++) {
            animParts[i].enabled = true;
        }
    }
    float animationTimer;
    bool prewAnim = false;
    void Update() {
        if (!canUpdate) return;
        float loopedAnimationTimer = animationTimer + Time.deltaTime;
        // Wraps the timer to at most animationCycle; with a 1.8 cycle, 1.75 + 0.1 = 1.85 becomes
        // 0.05.
        while (loopedAnimationTimer > animationCycle) {
            loopedAnimationTimer -= animationCycle;
        }

        float animPos = (loopedAnimationTimer / animationCycle);

        if (canMove || (prewAnim && loopedAnimationTimer > animationTimer)) {
            prewAnim = loopedAnimationTimer > animationTimer;
            Vector3 legPos = legsPos;
            legPos.y += legAnimationPos.Evaluate(animPos) * 0.1f;
            legs.localPosition = legPos;

            legPos = headPos;
            // Head and hands sample their curves at twice and three times the leg rate, and the
            // hands move in opposite directions by the same offset.
            legPos.y += headAnimationPos.Evaluate(animPos * 2) * 0.15f;
            head.localPosition = legPos;
            float handOffset = handAnimationPos.Evaluate(animPos * 3) * 0.25f;

            legPos = leftHandPos;
            legPos.y += handOffset;
            handLeft.localPosition = legPos;

            legPos = rightHandPos;
            legPos.y -= handOffset;
            handRight.localPosition = legPos;
        }
        else if (legs.localPosition != legsPos) {
            legs.localPosition = legsPos;
        }
        // Head rotation is applied every frame, even when the limbs are at rest.
        head.localRotation = Quaternion.Euler(0, 0, headAnimationRot.Evaluate(animPos) * 10);

        animationTimer = loopedAnimationTimer;
    }
}
