/*
 * Keeps a second miner figure visually in step with the MinerAnimator. preset copies the sprite
 * ids and active flags once, along with the head and drill transforms of Miner.Instance. Update
 * then copies the animated local positions and rotations every frame and places the copy at the
 * animator's world position plus offset. Update reads animTransform, which only preset assigns, so
 * preset has to run before the first Update. Lantern, pickaxe, hand and robot references may be
 * left unset, and each use of them is null-checked.
 */
using UnityEngine;

public class MinerCopy : MonoBehaviour
{
    public MinerAnimator minerAnimator;
	public Transform miner;
    public tk2dSprite body;
    public tk2dSprite helm;
    public tk2dSprite lantern;
    public tk2dSprite necklace;
    public tk2dSprite head;
    public tk2dSprite pickAxe;

    public Transform headT;
    public Transform helmT;
    public Transform lhandT;
    public Transform rHandT;
    public Transform neckLaceT;
    public Transform lanternT;
    public Transform robotT;
    public Vector3 offset;
    public tk2dSprite[] baseHands;
    public tk2dSprite pickAxeHand;
    public ParticleSystem particles;
    public Collider mColider;
    public Transform cachedTransform;
    public Transform mainHeadTransform;
    public Transform drillpartTransform;
    Transform animTransform;
    /// <summary>
    /// Copies the sprite choices and visibility that resetDraw set on the animator; run it again
    /// after each resetDraw, or the copy keeps the old look.
    /// </summary>
    public void preset()
    {
        body.spriteId = minerAnimator.bodySprite.spriteId;
        helm.spriteId = minerAnimator.helmSprite.spriteId;
        helm.gameObject.SetActive(minerAnimator.helmSprite.gameObject.activeSelf);
        head.spriteId = minerAnimator.headSprie.spriteId;
        if (lantern != null)
        {
            lantern.spriteId = minerAnimator.lanternSprite.spriteId;
            lantern.gameObject.SetActive(minerAnimator.lanternSprite.gameObject.activeSelf);
        }
        if (pickAxe != null)
        {
            pickAxe.spriteId = minerAnimator.pickAxeSprite.spriteId;
            // Visibility comes from the pickaxe transform's object, not from the pickaxe sprite's
            // object that supplied the sprite id.
            pickAxe.gameObject.SetActive(minerAnimator.pickAxe.gameObject.activeSelf);
        }
        if (rHandT != null)
        {
            // The right hand takes the pickaxe's position once here, because that position only
            // changes in resetDraw; Update copies only its rotation.
            rHandT.localPosition = minerAnimator.pickAxe.localPosition;
        }

        necklace.spriteId = minerAnimator.necklesSprite.spriteId;
        neckLaceT.gameObject.SetActive(minerAnimator.necklesTransform.gameObject.activeSelf);
        cachedTransform = transform;
        animTransform = minerAnimator.transform;

        mainHeadTransform.localPosition = Miner.Instance.mainHeadTransform.localPosition;
        mainHeadTransform.localRotation = Miner.Instance.mainHeadTransform.localRotation;
        drillpartTransform.localPosition = Miner.Instance.DrillGraphics.transform.localPosition;
        drillpartTransform.localRotation = Miner.Instance.DrillGraphics.transform.localRotation;

        if (pickAxeHand != null)
        {
            pickAxeHand.spriteId = minerAnimator.pickAxeHandSprite.spriteId;
        }

        // Every hand copy takes the first source hand's id; resetDraw gives all source hands the
        // same id.
        for (int k = 0; k < baseHands.Length; ++k)
        {
            baseHands[k].spriteId = minerAnimator.baseHandSprites[0].spriteId;
        }

        // Copied here as well as in Update, so the heat drill alpha is right even before the first
        // Update runs.
        heatDrill.color = minerAnimator.heatDrill.color;
    }

    public tk2dSprite heatDrill;

    private void Update()
    {
        neckLaceT.localPosition = minerAnimator.necklesTransform.localPosition;
        neckLaceT.localRotation = minerAnimator.necklesTransform.localRotation;
        headT.localPosition = minerAnimator.head.localPosition;
        headT.localRotation = minerAnimator.head.localRotation;
        helmT.localPosition = minerAnimator.helm.localPosition;
        helmT.localRotation = minerAnimator.helm.localRotation;
        if (lanternT != null)
        {
            lanternT.localPosition = minerAnimator.lantern.localPosition;
            lanternT.localRotation = minerAnimator.lantern.localRotation;
        }
        if (lhandT != null)
        {
            lhandT.localRotation = minerAnimator.lanternHand.localRotation;
        }
        if (rHandT != null)
        {
            rHandT.localRotation = minerAnimator.pickAxe.localRotation;
        }

        // World rotation, scale and position are copied, so the copy mirrors the animator even
        // when the two have different parents.
        cachedTransform.rotation = animTransform.rotation;
        cachedTransform.localScale = animTransform.localScale;
        cachedTransform.position = animTransform.position + offset;

        if (robotT != null)
        {
            // Only the position is copied, because updateDraw moves the robot without rotating it.
            robotT.localPosition = minerAnimator.robot.localPosition;
        }

        heatDrill.color = minerAnimator.heatDrill.color;
    }
}
