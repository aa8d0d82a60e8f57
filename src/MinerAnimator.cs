/*
 * Animates the miner in a loop by moving the head, helmet, lantern, necklace, pickaxe and robot
 * away from the base positions captured in Awake. The offsets come from curves sampled at
 * actualTime / animTime. Update advances that clock each frame and calls updateDraw. resetDraw
 * rebuilds the look from the chosen character and the equipped items, draws the first frame and
 * then disables the component, so the loop only runs again once the component is re-enabled.
 * onMInerKilled enables every MinerPartDieAnimator in animParts so the parts fly apart;
 * onMinerRestarted sends them back and counts them, and the last finishOne call triggers
 * resetDraw.
 */
using System;
using UnityEngine;

public class MinerAnimator : MonoBehaviour
{
    /// <summary>
    /// Cached instance that the minerAnimator property returns; Awake sets it to this and OnDestroy
    /// clears it.
    /// </summary>
    public static MinerAnimator _animator;
    public static string baseHandSpriteNameHuman = "miner-hand";
    public static string baseHandSpriteNameAlien = "alien-hand";
    public static string pickaxeHandSpriteNameHuman = "miner-hand-forpickaxe";
    public static string pickaxeHandSpriteNameAlien = "alien-hand-forpickaxe";
    /// <summary>
    /// Lazy accessor: it uses the cached instance, or else searches the scene, or else reads the
    /// component off Miner.Instance.MinerTransform; it logs an error and returns null when every
    /// route fails.
    /// </summary>
    public static MinerAnimator minerAnimator
    {
        get
        {
            if (_animator == null)
            {
                _animator = GameObject.FindObjectOfType(typeof(MinerAnimator)) as MinerAnimator;
                if (_animator == null)
                {
                    Miner m = Miner.Instance;
                    if (m == null)
                    {
                        Debug.LogError("MINER IS NULL");
                    }
                    else
                    {
                        _animator = m.MinerTransform.GetComponent<MinerAnimator>();
                        if (_animator == null)
                        {
                            Debug.LogError("Animator not found and still null!!!! - 2");
                        }

                    }
                }
            }
            return _animator;
        }
    }

     void OnDestroy()
    {
        // Clearing the cache makes the next access search the scene again instead of returning
        // this destroyed object.
        _animator = null;
    }

     /// <summary>
     /// Copied from Miner.Instance.isUpUpUp in resetDraw, so it only changes when resetDraw runs;
     /// it picks the pickaxe pose, particle offsets, gravity sign and the pickaxe swing direction.
     /// </summary>
     bool isUPUPUP;

    public Transform lantern;
     /// <summary>
     /// Each *BasePos field is the rest position captured in Awake, and updateDraw adds a curve
     /// offset to it every frame; helmBasePos is also shifted in resetDraw when the helmet sprite
     /// height changes.
     /// </summary>
     Vector3 lanternBasePos;
    public EvaluableCurve lanternCurve;

    public Transform lanternHand;
     Vector3 lanternHandBasePos;

    public Transform head;
     Vector3 headBasePos;
    public EvaluableCurve headCurve;

    public Transform helm;
     Vector3 helmBasePos;
    public EvaluableCurve helmCurve;
     /// <summary>
     /// Helmet tilt factor, multiplied by the helm curve value; it is picked at random in [-16, 16)
     /// in Awake and in [-30, 30) at each wrap of the loop in Update.
     /// </summary>
     float helmRotation;


    public Transform pickAxe;
    /// <summary>
    /// Base Z angle of the pickaxe; resetDraw may shift it and negate
    /// pickAxeCurve.YWhatGraphValue_1_EqualsTo to mirror the swing.
    /// </summary>
    public float startRotation;
    public EvaluableCurve pickAxeCurve;

     /// <summary>
     /// Set at the end of Awake; resetDraw only draws a frame once the base positions have been
     /// captured.
     /// </summary>
     bool started;

    public float animTime = 1f;
     float actualTime;

    public Transform necklesTransform;
    public AnimationCurve necklescurve;
     Vector3 necklesBasePos;
     /// <summary>
     /// Necklace swing amplitude in degrees; Update replaces it each loop with a value in [10, 20).
     /// </summary>
     float necklesRotation = 5;

    public tk2dSprite helmSprite;
    public tk2dSprite lanternSprite;
    public tk2dSprite pickAxeSprite;
    public tk2dSprite bodySprite;
    public tk2dSprite necklesSprite;
    public tk2dSprite headSprie;

    public ParticleSystem digParticles;
    public ParticleSystem digParticlesDig;
    public Transform particleTransform;
    public Vector3 particleBasePos;
    /// <summary>
    /// Particle spawn offset for the current orientation; resetDraw sets it to particleBasePos,
    /// plus particleBasePosAdd when isUPUPUP is set.
    /// </summary>
    Vector3 particleBasePosUse;
    public Vector3 particleBasePosAdd;
    /// <summary>
    /// Holds the particle position; resetDraw seeds it from particleBasePosUse and updateDraw
    /// overwrites only x, so y and z keep that seed.
    /// </summary>
    Vector3 tmpVec;
    Transform cachedTransform;
    Transform cachedParent;
    GameObject pickAxeParent;
    public Transform digingTransform;


    public Transform robot;
    public EvaluableCurve robotCurve;
     Vector3 robotBasePos;

    public MinerPartDieAnimator[] animParts;
     /// <summary>
     /// Vertical helmet offset per character: 0 for Man, 0.2 for Alien and -0.2 for any other type.
     /// </summary>
     float helmDiffY;

    public tk2dSprite[] baseHandSprites;

    public tk2dSprite pickAxeHandSprite;
    public tk2dSprite heatDrill;
    public MinerPartDieAnimator pickaxeHand;
    /// <summary>
    /// Writes the color only when the alpha differs, so calling this every frame with the same
    /// value costs no color assignment.
    /// </summary>
    public void setAlphaForHeatDrill(float alpha)
    {
        Color cl = heatDrill.color;
        if (cl.a != alpha)
        {
            cl.a = alpha;
            heatDrill.color = cl;
        }
    }

     bool isPaused;

    private void Awake()
    {
        // Caches the transform, its parent and the pickaxe's parent object for the per-frame
        // particle placement and the pickaxe visibility check in updateDraw.
        cachedTransform = transform;
        cachedParent = cachedTransform.parent;


        pickAxeParent = pickAxe.parent.gameObject;


        _animator = this;
        // These captures must happen before any updateDraw call, because updateDraw positions each
        // part as base plus offset.
        lanternBasePos = lantern.localPosition;
        lanternHandBasePos = lanternHand.localPosition;
        headBasePos = head.localPosition;
        helmBasePos = helm.localPosition;

        // Random value in [0, 1) minus 0.5, times 32, gives an initial tilt factor in [-16, 16).
        helmRotation = (UnityEngine.Random.value - 0.5f) * 32;
        necklesBasePos = necklesTransform.localPosition;

        robotBasePos = robot.localPosition;

        started = true;
    }
    private void OnEnable()
    {
        // Enabling the component always clears the pause and restarts the smoke particles,
        // whatever state pause() left them in.
        isPaused = false;
        digParticles.Play();
    }

    public void setAlpha(float a)
    {
        for (int k = 0; k < animParts.Length; ++k)
            animParts[k].setAlpha(a);
    }
    /// <summary>
    /// Rebuilds the miner's look for the current orientation, character and equipment, then draws
    /// frame 0 and disables the component.
    /// </summary>
    public void resetDraw()
    {
        setAlphaForHeatDrill(0);

        isUPUPUP = Miner.Instance.isUpUpUp;

        {
            // Flips the swing only when the comparison disagrees with isUPUPUP, so repeated calls
            // with the same orientation change nothing. Example: with startRotation 10, value 30
            // and isUPUPUP false, 10 < 30 is true, which differs from false, so startRotation
            // becomes 40 and the value becomes -30. On the next call 40 < -30 is false and
            // matches, so nothing changes; when isUPUPUP turns true the state goes back to 10 and
            // 30.
            if (startRotation < pickAxeCurve.YWhatGraphValue_1_EqualsTo != isUPUPUP)
            {
                startRotation += pickAxeCurve.YWhatGraphValue_1_EqualsTo;
                pickAxeCurve.YWhatGraphValue_1_EqualsTo = -pickAxeCurve.YWhatGraphValue_1_EqualsTo;
            }
        }



        if (isUPUPUP)
        {
            pickAxe.localPosition = new Vector3(0.984795f, -0.6f, 0);
            particleBasePosUse = particleBasePos + particleBasePosAdd;
            // The gravity sign follows the orientation, so the particles drift the opposite way
            // when isUPUPUP is set.
            digParticles.gravityModifier = 0.07f;
        }
        else
        {
            pickAxe.localPosition = new Vector3(0.8247951f, -1.225394f, 0);
            particleBasePosUse = particleBasePos;
            digParticles.gravityModifier = -0.07f;
        }

        tmpVec = particleBasePosUse;

        // Captures pickaxeHand's current local position as the spot it returns to when its die
        // animation is disabled.
        pickaxeHand.updateBasePosition();

        // Human hand sprites are the default; only Alien swaps both hand sprite names.
        string handSprName = baseHandSpriteNameHuman;
        string pichAxeSprName = pickaxeHandSpriteNameHuman;

        if (Settings.Instance.minerChoosen == Settings.CharakterType.Man)
        {
            helmDiffY = 0;
        }
        else if (Settings.Instance.minerChoosen == Settings.CharakterType.Alien)
        {
            helmDiffY = 0.2f;
            handSprName = baseHandSpriteNameAlien;
            pichAxeSprName = pickaxeHandSpriteNameAlien;
        }
        else
        {
            helmDiffY = -0.2f;
        }

        int handId = bodySprite.GetSpriteIdByName(handSprName);

        for (int k = 0; k < baseHandSprites.Length; ++k)
        {
            baseHandSprites[k].spriteId = handId;
        }
        pickAxeHandSprite.spriteId = pickAxeHandSprite.GetSpriteIdByName(pichAxeSprName);

        // Disabling the parts runs their OnDisable, which snaps each one back to its base position
        // with no rotation.
        for (int k = 0; k < animParts.Length; ++k)
        {
            animParts[k].enabled = false;
        }

        // An empty sprite name means no item is equipped in that slot, and the matching part is
        // hidden.
        string spriteName = EquipmentInventory.Instance.getSpriteNameForCategory(EquipmentInventory.CATEGORIES.HELMET);
        if (spriteName != string.Empty)
        {
            // The helmet base is moved up or down by half the change in untrimmed height, so the
            // helmet's edge stays in place. Example: going from a height of 40 to 50 adds 5; the
            // value builds up on helmBasePos and always compares against the helmet shown before.
            float prevSize = helmSprite.collection.spriteDefinitions[helmSprite.spriteId].untrimmedBoundsData[1].y;
            helmSprite.spriteId = helmSprite.GetSpriteIdByName(spriteName);
            float nextSize = helmSprite.collection.spriteDefinitions[helmSprite.spriteId].untrimmedBoundsData[1].y;

            helmBasePos.y += (nextSize - prevSize) / 2f;
        }
        helmSprite.gameObject.SetActive(spriteName != string.Empty);


        spriteName = EquipmentInventory.Instance.getSpriteNameForCategory(EquipmentInventory.CATEGORIES.LANTERN);
        if (spriteName != string.Empty)
        {
            lanternSprite.spriteId = helmSprite.GetSpriteIdByName(spriteName);
        }
        lanternSprite.gameObject.SetActive(spriteName != string.Empty);

        spriteName = EquipmentInventory.Instance.getSpriteNameForCategory(EquipmentInventory.CATEGORIES.CLOTHES);
        if (spriteName != string.Empty)
        {
            bodySprite.spriteId = helmSprite.GetSpriteIdByName(spriteName);
        }
        bodySprite.gameObject.SetActive(spriteName != string.Empty);

        spriteName = EquipmentInventory.Instance.getSpriteNameForCategory(EquipmentInventory.CATEGORIES.PICKAXE);
        if (spriteName != string.Empty)
        {
            pickAxeSprite.spriteId = helmSprite.GetSpriteIdByName(spriteName);
        }
        pickAxeSprite.gameObject.SetActive(spriteName != string.Empty);

        spriteName = EquipmentInventory.Instance.getSpriteNameForCategory(EquipmentInventory.CATEGORIES.MAGIC);
        if (spriteName != string.Empty)
        {
            necklesSprite.spriteId = necklesSprite.GetSpriteIdByName(spriteName);
        }
        necklesTransform.gameObject.SetActive(spriteName != string.Empty);


        // A character type other than these three leaves the head sprite as it is.
        switch (Settings.Instance.minerChoosen)
        {
            case Settings.CharakterType.Man:
                headSprie.spriteId = headSprie.GetSpriteIdByName("miner-head");
                break;
            case Settings.CharakterType.Woman:
                headSprie.spriteId = headSprie.GetSpriteIdByName("miner-head-girl");
                break;
            case Settings.CharakterType.Alien:
                headSprie.spriteId = headSprie.GetSpriteIdByName("alien-head");
                break;
            default:
                break;
        }

        digParticles.Stop();
        digParticlesDig.Stop();

        // Resetting actualTime and drawing once shows the pose at frac 0 while the component stays
        // disabled.
        if (started)
        {
            actualTime = 0;
            updateDraw();
        }

        enabled = false;
    }

    /// <summary>
    /// Stops the loop and the particles, then enables every part so its OnEnable starts the
    /// fly-away motion.
    /// </summary>
    public void onMInerKilled()
    {
        setAlphaForHeatDrill(0);
        enabled = false;
        digParticles.Stop();
        digParticlesDig.Stop();
        for (int k = 0; k < animParts.Length; ++k)
        {
            animParts[k].enabled = true;
        }
        ParticlesPlayer.particlePlayer.playSound(crashSound, 1);
    }

    /// <summary>
    /// Counts only the parts that moveBack reports as active in the hierarchy; each counted part
    /// later calls finishOne.
    /// </summary>
    public void onMinerRestarted()
    {
        for (int k = 0; k < animParts.Length; ++k)
        {
            if (animParts[k].moveBack(this))
                notFinished++;
        }
    }

     /// <summary>
     /// Number of parts still moving back; it goes up in onMinerRestarted and down in finishOne.
     /// </summary>
     int notFinished;
    public void finishOne() //it's reset of parts too
    {
        // The last returning part brings the count to zero or below, which triggers the full
        // resetDraw.
        notFinished--;
        if (notFinished <= 0)
        {
            resetDraw();
        }
    }

     /// <summary>
     /// frac from the previous updateDraw, used to detect the frame in which the loop crosses the
     /// dig point.
     /// </summary>
     float lastFract;


    /// <summary>
    /// Pausing only stops the clock in Update and the smoke particles; the current pose stays as
    /// drawn.
    /// </summary>
    public void pause()
    {
        isPaused = true;
        digParticles.Stop();
    }
    public void unPause()
    {
        isPaused = false;
        digParticles.Play();
    }

    public AudioClip crashSound;

    void updateDraw()
    {
        // Usually in [0, 1] because Update wraps actualTime; resetDraw passes exactly 0.
        float frac = actualTime / animTime;

        float moveVal = lanternCurve.GetYValue(frac);
        Vector3 add = new Vector3(0, (moveVal));
        lantern.localPosition = lanternBasePos + add;
        // The lantern bobs and tilts by the same curve value, 60 degrees per unit of offset; the
        // lantern hand gets the same vertical offset.
        lantern.localRotation = Quaternion.Euler(new Vector3(0, 0, moveVal * 60));

        lanternHand.localPosition = lanternHandBasePos + add;

        float headMove = (headCurve.GetYValue(frac));
        Vector3 headMoveAdd = new Vector3(0, headMove, 0);
        head.localPosition = headBasePos + headMoveAdd;
        necklesTransform.localPosition = necklesBasePos + headMoveAdd;
        // The necklace follows the head's offset and swings around the curve's midpoint. Example:
        // with a curve value of 1 and necklesRotation 15, the angle is (1 - 0.5) * 15 = 7.5
        // degrees.
        necklesTransform.localRotation = Quaternion.Euler(0, 0, (necklescurve.Evaluate(frac) - 0.5f) * necklesRotation);

        float helmYMove = (helmCurve.GetYValue(frac));
        // helmDiffY is added here rather than baked into helmBasePos, so changing the character
        // never moves the stored base.
        helm.localPosition = helmBasePos + new Vector3(0, helmYMove + helmDiffY, 0);
        //ta value rotation wyliczana w updacie
        helm.localRotation = Quaternion.Euler(0, 0, helmYMove * helmRotation);


        pickAxe.localRotation = Quaternion.Euler(0, 0, startRotation + pickAxeCurve.GetYValue(frac));

        // Fires once per loop, on the frame frac crosses 0.135; after the wrap lastFract is small
        // again, so the next cycle can fire.
        if (frac >= 0.135f && lastFract < 0.135f)
        {
            if (pickAxe.gameObject.activeSelf && pickAxeParent.activeSelf)
            {
                // Only x is recomputed: the spawn x is scaled by the animator's local z scale and
                // shifted by the parent's local x.
                tmpVec.x = particleBasePosUse.x * cachedTransform.localScale.z + cachedParent.localPosition.x;
                particleTransform.localPosition = tmpVec;
                digParticlesDig.Play();
            }
        }
        // The robot bobs only while EnergyManagerWithBatteries reports biting; otherwise it stays
        // where it was last drawn.
        if (EnergyManagerWithBatteries.Instance.biting)
        {
            Vector3 vec0 = robotBasePos;
            vec0.y += robotCurve.GetYValue(frac);
            robot.localPosition = vec0;
        }



        lastFract = frac;

    }

    public Vector3 smokeParticlesBasePos;
    public Vector3 smokeParticlesDrillPos;

    /// <summary>
    /// Places the smoke emitter at the drill or the base position; when isUPUPUP is set it is
    /// raised (8.1 for the drill, 5.4 otherwise) and turned 180 degrees.
    /// </summary>
    public void setParticlesPosition(bool drill)
    {
        if (drill)
            digParticles.transform.localPosition = smokeParticlesDrillPos + (isUPUPUP ? new Vector3(0, 8.1f, 0) : Vector3.zero);
        else
            digParticles.transform.localPosition = smokeParticlesBasePos + (isUPUPUP ? new Vector3(0, 5.4f, 0) : Vector3.zero);
        if (isUPUPUP)
            digParticles.transform.localRotation = Quaternion.Euler(0, 0, 180);
        else
            digParticles.transform.localRotation = Quaternion.identity;
    }

    void Update()
    {
        if (isPaused)
            return;
        actualTime += Time.deltaTime;
        // Subtracting animTime instead of zeroing it keeps the overshoot, so the loop speed does
        // not drift with the frame time.
        if (actualTime > animTime)
        {
            actualTime -= animTime;
            // Each new cycle picks a fresh helmet tilt in [-30, 30) and necklace amplitude in [10,
            // 20), so repeated loops do not look the same.
            helmRotation = (UnityEngine.Random.value - 0.5f) * 60;
            necklesRotation = UnityEngine.Random.value * 10 + 10;
        }

        updateDraw();
    }
}
