/*
 * Adds a looping idle animation to the equipment figure. The head, helm, lantern, magic item and
 * pickaxe hand move along curves copied from the shared MinerAnimator. Awake builds the curves and
 * caches rest positions. Update advances a cycle timer and, at each cycle end, re-rolls whether
 * the next cycle digs, plus the helm tilt and magic swing. OnEnable resets the timer and returns
 * every part to rest. stopAnim lets the running cycle finish, then resets and disables the
 * component.
 */
using UnityEngine;

public class MinerEquipmentSetterWitnAnim : MinerEquipmentSetter
{

    public Transform pickaxeHand;
    public EvaluableCurve pickAxeCurve;

	private Transform lanternTransform;
	public Transform lanternHandTransform;
    private EvaluableCurve lanternCurve;
    private Vector3 lanternPos;
	private Vector3 lanternHandPos;

    private EvaluableCurve headCurve;

    private Transform magicTransform;
    private float magicRotation;
    private Vector3 magicPos;
    private AnimationCurve magicCurve;

    private Transform helmTransform;
    private EvaluableCurve helmCurve;
    Vector3 helmPos;
    float helmRotation;

    float startRotation;
    
    float time;
    float animTime;
    bool digOnThisAnim;
    bool digOnNextAnim;
    bool awaked = false;

    /// <summary>
    /// Scales only the vertical bob of the head and helm; the magic item uses the head's unscaled
    /// value.
    /// </summary>
    public float multiplay = 1;
    public float speedUp = 1;

    bool stopAnimNextCycle = false;

    protected override void Awake()
    {
        base.Awake();

        MinerAnimator anim = MinerAnimator.minerAnimator;
        animTime = anim.animTime;

        pickAxeCurve = new EvaluableCurve();
        pickAxeCurve.animationCurve = anim.pickAxeCurve.animationCurve;
        pickAxeCurve.XWhatGraphValue_1_EqualsTo = 1;
        pickAxeCurve.YWhatGraphValue_1_EqualsTo = anim.pickAxeCurve.YWhatGraphValue_1_EqualsTo;

        startRotation = anim.startRotation;
        // Example: start 10 with Y scale 40 becomes start 50 with scale -40, so start plus curve
        // value moves the other way from the shifted start.
        if (startRotation < pickAxeCurve.YWhatGraphValue_1_EqualsTo)
        {
            startRotation += pickAxeCurve.YWhatGraphValue_1_EqualsTo;
            pickAxeCurve.YWhatGraphValue_1_EqualsTo = -pickAxeCurve.YWhatGraphValue_1_EqualsTo;
        }

		// When a lantern is present, lanternHandTransform must be assigned too, because its rest
		// position is cached here.
		if (lantern != null) {			
			lanternTransform = lantern.transform;
			lanternPos = lanternTransform.localPosition;
			lanternHandPos = lanternHandTransform.localPosition;
			
			lanternCurve = new EvaluableCurve ();
			lanternCurve.animationCurve = anim.lanternCurve.animationCurve;
			lanternCurve.XWhatGraphValue_1_EqualsTo = 1;
			lanternCurve.YWhatGraphValue_1_EqualsTo = 6;

		}

        if (magic != null)
        {
            // The magic sprite's parent is what moves. Its active state is kept matching the
            // sprite's, which repaint toggles.
            magicTransform = magic.transform.parent;
            magicPos = magicTransform.localPosition;
            magicCurve = anim.necklescurve;
        }

        headCurve = new EvaluableCurve();
        headCurve.animationCurve = anim.headCurve.animationCurve;
        headCurve.XWhatGraphValue_1_EqualsTo = 1;
        headCurve.YWhatGraphValue_1_EqualsTo = 4;

        helmTransform = helm.transform;
        helmPos = helmTransform.localPosition;
        helmCurve = new EvaluableCurve();
        helmCurve.animationCurve = anim.helmCurve.animationCurve;
        helmCurve.XWhatGraphValue_1_EqualsTo = 1;
        helmCurve.YWhatGraphValue_1_EqualsTo = 8;
        
        awaked = true;

        if (magicTransform != null)
        {
            magicTransform.gameObject.SetActive(magic.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Rebuilds the helm's rest position with the same per-character offset the base applied, so
    /// the bob centres on the right spot. The character comes from Settings even when an equipment
    /// list is set.
    /// </summary>
    public override void repaint()
    {
        base.repaint();

        helmPos = baseHelmPos;
        Settings.CharakterType actualMinerChoosen = InGameSerializedSingleton<Settings>.Instance.minerChoosen;
        switch (actualMinerChoosen)
        {
            case Settings.CharakterType.Woman:
                helmPos.y += girlHelmOffsetY;
                break;
            case Settings.CharakterType.Alien:
                helmPos.y -= girlHelmOffsetY;
                break;
        }

        // magicTransform exists only after Awake, and repaint can run before it.
        if (awaked && magicTransform != null)
        {
            magicTransform.gameObject.SetActive(magic.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Also reused as the reset when a stop is requested. Before Awake only the counters reset,
    /// because no rest positions are cached yet.
    /// </summary>
    void OnEnable()
    {
        time = 0;
        digOnThisAnim = false;
        digOnNextAnim = false;
        stopAnimNextCycle = false;
        if (awaked)
        {
            helmPos = baseHelmPos;
            Settings.CharakterType actualMinerChoosen = InGameSerializedSingleton<Settings>.Instance.minerChoosen;
            switch (actualMinerChoosen)
            {
                case Settings.CharakterType.Woman:
                    helmPos.y += girlHelmOffsetY;
                    break;
                case Settings.CharakterType.Alien:
                    helmPos.y -= girlHelmOffsetY;
                    break;
            }


            if (pickaxeHand != null)
            {
                pickaxeHand.rotation = Quaternion.identity;
            }
			
			if (lantern != null) {
				lanternTransform.rotation = Quaternion.identity;
				lanternTransform.localPosition = lanternPos;
				lanternHandTransform.localPosition = lanternHandPos;
			}

            headTransform.localPosition = headPos;

            if (magic != null) {
                magicTransform.rotation = Quaternion.identity;
                magicTransform.localPosition = magicPos;
                magicRotation = 1;
            }

            helmTransform.rotation = Quaternion.identity;
            helmTransform.localPosition = helmPos;
            helmRotation = 0;

            if (magicTransform != null)
            {
                magicTransform.gameObject.SetActive(magic.gameObject.activeSelf);
            }
        }
    }

    public void stopAnim()
    {
        stopAnimNextCycle = true;
    }
	
    void Update()
    {
        // animTime comes from MinerAnimator, and speedUp above 1 shortens each cycle.
        time += Time.deltaTime * speedUp;

        // At cycle end, a pending stop resets and disables the component first. Otherwise time
        // wraps but keeps its overshoot, and the dig flag shifts forward. The next cycle digs with
        // 2 in 10 odds (integer range 0 to 9), the helm tilt factor lies in -0.5 to 0.5, and the
        // magic swing lies in 10 to 20.
        if (time > animTime) {

            if (stopAnimNextCycle)
            {
                OnEnable();
                this.enabled = false;
                return;
            }

            time -= animTime;

            digOnThisAnim = digOnNextAnim;
            digOnNextAnim = Random.Range(0, 10) < 2;

            helmRotation = Random.value - 0.5f;
            magicRotation = 10 + Random.value * 10;
        }

        float blend = time / animTime;

        if (pickaxeHand != null)
        {
            // In a dig cycle the pickaxe follows the curve throughout. Otherwise, a rotation left
            // over from the previous dig eases back along the curve during the first 30% of the
            // cycle, then snaps to rest.
            if (digOnThisAnim)
            {
                pickaxeHand.rotation = Quaternion.Euler(0, 0, startRotation + pickAxeCurve.GetYValue(blend));
            }
            else if (pickaxeHand.rotation != Quaternion.identity)
            {
                if (blend < 0.3f)
                {
                    float v = pickAxeCurve.GetYValue(blend);
                    // A value below -startRotation would make the total angle negative, so the
                    // hand returns to rest instead.
                    if (v < -startRotation)
                    {
                        pickaxeHand.rotation = Quaternion.identity;
                    }
                    else
                    {
                        pickaxeHand.rotation = Quaternion.Euler(0, 0, v + startRotation);
                    }
                }
                else
                {
                    pickaxeHand.rotation = Quaternion.identity;
                }
            }

            // In the last 60% of a cycle before a dig, the hand starts following the curve once
            // the total angle is positive. It is then already raised when the dig cycle begins.
            if (digOnNextAnim && blend > 0.4f)
            {
                float v = pickAxeCurve.GetYValue(blend);
                if (v > -startRotation)
                {
                    pickaxeHand.rotation = Quaternion.Euler(0, 0, v + startRotation);
                }
            }
        }
		if (lantern != null) {
			// The same curve value is used as a vertical offset and as a rotation in degrees. The
			// hand gets the same offset so it stays with the lantern.
			float yValue = lanternCurve.GetYValue (blend);
			Vector3 plus = new Vector3 (0, yValue, 0);
			lanternTransform.localPosition = lanternPos + plus;
			lanternTransform.localRotation = Quaternion.Euler (0, 0, yValue);
				
			lanternHandTransform.localPosition = lanternHandPos + plus;
		}


        // The head's value is reused for the magic item's position, so it bobs together with the
        // head.
        float yV = headCurve.GetYValue(blend);
        Vector3 pos = headPos;
        pos.y += yV * multiplay;
        headTransform.localPosition = pos;

        if (magic != null)
        {
            
            pos = magicPos;
            pos.y += yV;
            magicTransform.localPosition = pos;
            // Subtracting 0.5 centres the swing. A curve value of 1 with magicRotation 20 gives 10
            // degrees.
            magicTransform.rotation = Quaternion.Euler(0, 0, (magicCurve.Evaluate(blend) - 0.5f) * magicRotation);
        }

        yV = helmCurve.GetYValue(blend);
        pos = helmPos;
        pos.y += yV * multiplay;
        helmTransform.localPosition = pos;
        // Tilt is the bob value times the random factor, so yV 4 with helmRotation 0.25 gives 1
        // degree.
        helmTransform.rotation = Quaternion.Euler(0, 0, yV * helmRotation);
    }
}
