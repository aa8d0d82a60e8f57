/*
 * Drives the digging character: it falls, or rises when isUpUpUp is set, at a speed that eases
 * toward CurrentDestinationSpeed, and it tilts Angle to steer toward a target grid column that
 * swipes change. TurnMinerOn configures speeds and orientation, DigStarted resets the run and
 * starts EnableMoveInTime, and that coroutine slides the miner into place before enabling
 * movement. From then on, each FixedUpdate consumes one swipe, steers, sets the rigidbody velocity
 * and counts down effect timers and near-miss slow motion. Drill and oil bonuses are added to and
 * removed from the target speed under the drillSpeedUse and oilSpeedUse flags, and magic first
 * zeroes that target and then doubles it. When energy runs out, play pauses and either a revive
 * dialog opens or Kill runs, and Kill raises MinerKilledAfterParticlesDissapeared once the death
 * particles are done.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Init does the setup and Awake subscribes to the gem-collection and magic-animation events.
/// </summary>
public class Miner : FunSingleton<Miner>
{

    /// <summary>
    /// HandleInputState compares a swipe direction with LEFT by its integer value, so LEFT must
    /// keep the same number as the swipe enum's left member.
    /// </summary>
    public enum INPUT_STATE
    {
        LEFT = 0,
        RIGHT = 1,
        FREE = 2
    }

    /// <summary>
    /// Raised by OnDigDistancePassed, but only while the camera follows the miner and the miner is
    /// alive.
    /// </summary>
    public event System.Action NextPieceDigged;

    /// <summary>
    /// Raised by SetInputState. Init subscribes OnMinerChangedDirection to it, and that handler
    /// moves aktualCol.
    /// </summary>
    public event System.Action<INPUT_STATE> InputStateChanged;

    /// <summary>
    /// Raised at the end of checkAllDeathComplete, after the death particles have stopped or been
    /// cut off.
    /// </summary>
    public event System.Action MinerKilledAfterParticlesDissapeared;

	/// <summary>
	/// Each second of slime lowers slimeMult by this much, down to a floor of 0.5. Ten seconds, for
	/// example, gives 1 - 0.3 = 0.7.
	/// </summary>
	public const float slimeSpeedupPerSec = 0.03f;

	/// <summary>
	/// Scales speed data into scene units and scales teleport distances. It is also the distance
	/// step given to the position checker. For example, teleportBack(5) moves the miner by 8.5
	/// units.
	/// </summary>
	public const float coordToMeter = 1.7f;

	/// <summary>
	/// Cleared while magic runs. startDrill and startDrillNoAnim do nothing while it is false.
	/// </summary>
	public bool canDrill = true;

	/// <summary>
	/// Lower end of the SmoothStep range that FixedUpdate uses for Follower.Delay. The delay
	/// reaches this value once steering has ramped _lightStep fully.
	/// </summary>
	public float LightDelay = 0.8f;

    /// <summary>
    /// Recomputed in TurnMinerOn with a floor of 10.54. DigStarted copies it into CurrentSpeed and
    /// both target speeds.
    /// </summary>
    public float NormalSpeed = 8f;

    /// <summary>
    /// Length of a magic period in seconds. FixedUpdate ends magic once Time.time is this far past
    /// GemSetManager.startUseTime.
    /// </summary>
    public float magicTime = 4f;

    /// <summary>
    /// The actual speed applied to the rigidbody. UpdateVelocity moves it a fraction of the way
    /// toward CurrentDestinationSpeed on each fixed step.
    /// </summary>
    public float CurrentSpeed = 7f;

    /// <summary>
    /// Multiplied by _lightStep to give the steering "slow" factor. With 0.1, ten steps of turning
    /// take the follower delay down to LightDelay.
    /// </summary>
    public float LightDelayChange = 0.1f;

    /// <summary>
    /// Indexed by reviveIndex. A small revive costs the entry and a big revive costs ten times the
    /// entry. Once reviveIndex reaches the array length, onEnergyChanged calls Kill instead of
    /// offering a revive.
    /// </summary>
    public static int[] reviveCosts = new int[] { 50, 100, 200, 400, 600, 900, 1200 };   

    /// <summary>
    /// Reverses the travel direction so the miner rises. TurnMinerOn uses it to swap head pose,
    /// drill rotation, particle gravity and collider centres.
    /// </summary>
    public bool isUpUpUp;

    /// <summary>
    /// Timed mode: the drill runs without pause through startDrillNoAnim, and FixedUpdate kills the
    /// miner once digTime exceeds liveTime.
    /// </summary>
    public bool isSpeed;
    public float liveTime;

    /// <summary>
    /// Shown by DigStarted only in timed (isSpeed) mode.
    /// </summary>
    public RemainingTime timeShower;

    /// <summary>
    /// Its velocity is overwritten each fixed step by UpdateVelocity. A frozen Y position counts as
    /// "not moving" for digTime and the magic timer.
    /// </summary>
    public Rigidbody minerRigidbody;

    public GameObject[] upupupParts;

	public MinerPartDieAnimator roboheadAnimator;
	public SelfDeactiver roboheadDeactiver;
	public GameObject[] roboHead;


    public Transform mainHeadTransform;

	public MinerMouthInGame mouth;

    /// <summary>
    /// Duration of the shrink-and-spin phase in teleportMiner. It is also reused as the delay
    /// passed to the magic-gain sound and as the extra wait after a revive death.
    /// </summary>
    private const float hideTime = 1f;
    /// <summary>
    /// Duration of the invisible glide from the teleport centre to the target point.
    /// </summary>
    private const float moveTime = 2f;
    /// <summary>
    /// Duration of the grow-back phase that ends a teleport.
    /// </summary>
    private const float showTime = 0.75f;

    /// <summary>
    /// Enabled only for magic of type 1, which comes from the start-in-magic booster.
    /// LightMinerOffFire and every stop path disable them again.
    /// </summary>
    public MinerCopy[] minerClones;

    public Transform gameContaintainerScaled;
    public Transform followMinerY;

    public TapChecker MinerTapChecker;
    public Transform MinerTransform;
    public MinerAnimator minerAnimator;
    public Transform DigingTransform;
    public GameObject MinerGraphics;
    public GameObject halucinogenMinerGraphics;
    public GameObject DrillGraphics;
    public GameObject halucinogenDrillGraphics;
    public BoxCollider drillCollider;
    public GameObject PickAxeObject;
    /// <summary>
    /// startDrill returns at once while this is false.
    /// </summary>
    public bool drillAllowed = false;

	/// <summary>
	/// Tint colours. healthGreen marks positive energy labels in onEnemyCollision.
	/// </summary>
	public static Color magicBlue = new Color(0f,0.7529412f,1f);

	public static Color healthGreen = new Color(0.4509804f,0.7921569f,0.047058824f);

    /// <summary>
    /// When set, UpdateVelocity scales the target speed to 0.4, or to 0.6 while drilling or during
    /// magic.
    /// </summary>
    public bool useSpiderwebSpeed = false;

    public ParticleSystem deathParticles;
    public ParticleSystem startDrillParticles;
    public ParticleSystem stopDrillParticles;
    public ParticleSystem drillingparticles;
    public ParticleSystem halucinogenDrillingParticles;
    public ParticleSystem diggedTrail;
    public ParticleSystem[] magicParticles;

    /// <summary>
    /// Target speed that CurrentSpeed eases toward. It equals BaseDestinationSpeedValue plus
    /// whatever drill and oil bonuses are currently flagged, except during magic, which overrides
    /// it.
    /// </summary>
    public float CurrentDestinationSpeed = 0;
    /// <summary>
    /// Target speed without temporary bonuses. It rises with depth and is used to rebuild
    /// CurrentDestinationSpeed after drilling or magic ends.
    /// </summary>
    public float BaseDestinationSpeedValue = 0;

    /// <summary>
    /// Each time the miner gets this many units below lastMinerPosY, both target speeds rise by
    /// speedUpValue. TurnMinerOn derives both values from speed data times coordToMeter.
    /// </summary>
    public float speedUpDis = 25;
    public float speedUpValue = 0.5f;

    /// <summary>
    /// Speed factor from slime, in the range 0.5 to 1. It is restored to 1 when slimeProgressTime
    /// runs out.
    /// </summary>
    private float slimeMult = 1f;

    public bool canGenerateDiggedArea = true;

    public GameObject itemMagned;

    public PoolableObject DiggedObjectPrefab;

    /// <summary>
    /// Number of diamonds granted by purchasesRevive.
    /// </summary>
    public static int ReviveGetDiamond = 70;

    /// <summary>
    /// Head offsets for normal and upward mode. TurnMinerOn picks one, and the upward pose is also
    /// tilted by 30 degrees.
    /// </summary>
    private static Vector3 commonMainHead = new Vector3(0,0.6f, 0f);
    private static Vector3 upupMainHead = new Vector3(-0.293f, 0.57f, 0f);

    /// <summary>
    /// Seconds of blinking left. float.MinValue means no blinking, and FixedUpdate turns the
    /// remaining time into an alpha pulse.
    /// </summary>
    float minerBlick = float.MinValue;

    /// <summary>
    /// Limit for Angle in both directions. UpdateVelocity applies only a third of Angle as visible
    /// rotation.
    /// </summary>
    public int MaxShift = 45;

    /// <summary>
    /// Amount added to Angle per fixed step while the miner is far from its column. Reversals add
    /// 1.5 times as much on top.
    /// </summary>
    public float ChangePerFixedTurning = 2.4f;

    /// <summary>
    /// Amount per fixed step by which Angle returns toward 0 once the miner is near its column.
    /// </summary>
    public float ChangePerFixedBalancing = 2.4f;

    public float drillingDuration = 0.3f;

    /// <summary>
    /// Starting value of drillTime for each drill. Heat alpha is drillTime divided by this value.
    /// </summary>
    public float usedDrillDuration = 0.3f;
    /// <summary>
    /// How far below zero drillTime may fall after realDrilling ends before stopDrill runs.
    /// </summary>
    public float noDrillingDuration = 0.00001f;

    /// <summary>
    /// Bonus added to the target speed while drillSpeedUse is set. Every path that clears that flag
    /// subtracts the bonus again or overwrites the target.
    /// </summary>
    float drillSpeed = 9;

    /// <summary>
    /// Countdown for the current drill, lowered by frame time in drillingCorutine.
    /// </summary>
    float drillTime = 0.3f;

    /// <summary>
    /// Bonus added to the target speed while oilSpeedUse is set. In timed mode, magic adds it
    /// twice.
    /// </summary>
    float oilSpeed = 12;

    public FollowTransform Follower;
    public MinerStateDisplayer stateDisplayer;

    PoolableObject _darkSpriteInstance;

    bool _delaySet = false;

    /// <summary>
    /// Tracks which way the model faces. FixedUpdate flips the model when the steering sign
    /// disagrees with it, and TurnMinerOn resets it to true with identity rotation.
    /// </summary>
    bool _turnedLeft = false;

    PoolableObject _lastDiggedArea;

    /// <summary>
    /// Movement is clamped one unit inside the GameController bounds, and FixedUpdate pushes the
    /// miner a further 0.25 inside whenever it crosses.
    /// </summary>
    private float LeftMoveBoundX
    {
        get
        {
            return FunSingleton<GameController>.Instance.GetLeftBoundX() + 1f;
        }
    }

    private float RightMoveBoundX
    {
        get
        {
            return FunSingleton<GameController>.Instance.GetRightBoundX() - 1f;
        }
    }

    private bool HasReachedLeftBoundary
    {
        get
        {
            return this.transform.localPosition.x < LeftMoveBoundX;
        }
    }

    private bool HasReachedRigtBoundary
    {
        get
        {
            return this.transform.localPosition.x > RightMoveBoundX;
        }
    }

    private Vector3 StartPosition
    {
        get
        {
            return FunSingleton<GameController>.Instance.StartCenterPosition;
        }
    }

	/// <summary>
	/// Shows a sprite label 0.9 units out from the miner, mirrored toward the screen centre. For
	/// example, offset x 0.1 becomes 1.0, or -1.0 when the miner is right of x = 0.
	/// </summary>
	public void onSpriteDisplay(string spriteName, Vector3 offset){

		offset.x += 0.9f;

		if (this.transform.position.x > 0f) {

			offset.x = -offset.x;

		}

		this.labelSpritePrefab.setLabel (spriteName, this.transform.position + offset, this.followMinerY, 0f);

	}

	public void onEnemyCollision(int energy, Vector3 offset, int line, bool hit = true){

		// The drift distance goX is mirrored to point toward the centre, while offset.x is cleared
		// so the label starts over the miner.
		float goX = offset.x + 1.9f;

		offset.x = 0f;

		if (this.transform.position.x > 0f) {

			goX = -goX;

		}

		this.labelScriptPrefab.setLabel(energy.ToString("' +'0;' -'0") + Language.Get("Health"), this.transform.localPosition + offset + new Vector3(0,-0.25f * line / FunSingleton<SizeManagerForGeneratig>.Instance.myScale),this.followMinerY, (energy > 0 ? healthGreen : Color.red), line > 0 ? (labelScriptPrefab.growUpTime * 0.3f) * line : -0.01f, goX, true);

		if (energy < 0 && hit) {
            hitFlash.SetActive(true);
        }
	}

    /// <summary>
    /// Seconds since the last near miss. float.MaxValue means none. FixedUpdate drives
    /// Time.timeScale while it is at most 0.9.
    /// </summary>
    public float fromNearMiss;

    /// <summary>
    /// Shows a blinking label, then starts slow motion by zeroing fromNearMiss, except in timed
    /// mode.
    /// </summary>
    public void onNearMiss(string itemText, int score, Vector3 offset, bool translated)
    {
        onItemCollision(itemText, score, offset, translated, true);
        if (!isSpeed)
        {
            fromNearMiss = 0;
        }
        nearMissFlash.SetActive(true);
        ParticlesPlayer.particlePlayer.playSound(nearmissAudio, 1f);
    }

    /// <summary>
    /// Set by startDrill and cleared by drillingCorutine once drillTime falls 0.05 s below its
    /// starting value. Only a hit within that first window counts as perfect.
    /// </summary>
    public bool isPerfectDrill;
    /// <summary>
    /// Scores a perfect drill only while the drill is still really cutting and the window is open.
    /// The label is raised by 2/myScale.
    /// </summary>
    public void tryPerfectDrill(int score, Vector3 offset)
    {
        if (realDrilling && isPerfectDrill)
        {
            int perectScore = ScoreManager.Instance.addScore(score, ScoreManager.scoreType.perfectDrill);
            onNearMiss("PerfectDrill", perectScore, offset + new Vector3(0, 2f / FunSingleton<SizeManagerForGeneratig>.Instance.myScale, 0), true);
        }
    }

    /// <summary>
    /// Adds a white line under an existing label. Its position and delay grow with line in the same
    /// way as onEnemyCollision.
    /// </summary>
    public void onSublabelShow(string itemText, Vector3 offset, int line, bool translated)
    {
        float goX = offset.x + 1.9f;
        offset.x = 0f;
        if (this.transform.position.x > 0f)
        {
            goX = -goX;
        }
        labelScriptPrefab.setLabel(translated ? Language.Get(itemText) : itemText, this.transform.localPosition + offset + new Vector3(0, -0.25f * line / FunSingleton<SizeManagerForGeneratig>.Instance.myScale), this.followMinerY, Color.white, this.labelScriptPrefab.growUpTime * 0.3f * line, goX, false);
    }

    /// <summary>
    /// Shows optional item text and, below it, a yellow score label. The score label is moved down
    /// by 0.25/myScale only when text was shown, and it appears after 30% of growUpTime. A score of
    /// 0 or less shows nothing.
    /// </summary>
    public void onItemCollision(string itemText, int score, Vector3 offset, bool translated, bool blicking = false){

		float goX = offset.x + 1.9f;

		offset.x = 0f;

		if (this.transform.position.x > 0f) {

			goX = -goX;

		}

		if (itemText != null && itemText.Length > 0) {
			this.labelScriptPrefab.setLabel(translated ? Language.Get(itemText) : itemText,this.transform.position + offset, this.followMinerY, Color.white, 0f, goX, false, blicking);

			offset.y -= 0.25f / FunSingleton<SizeManagerForGeneratig>.Instance.myScale;
		}

        if (score > 0)
        {

            this.labelScriptPrefab.setLabel(score.ToString(" 0 "), this.transform.position + offset, followMinerY, Color.yellow, this.labelScriptPrefab.growUpTime * 0.3f, goX, true);
        }
	}

    /// <summary>
    /// Y position at the last speed-up. OnDigDistancePassed compares against it and TurnMinerOn
    /// resets it.
    /// </summary>
    private float lastMinerPosY;

	public LabelScript labelScriptPrefab;
	public LabelSpriteScript labelSpritePrefab;

    public GameObject hitFlash;
    public GameObject nearMissFlash;

    public ReviveDialog reviveDialog;

    public AudioClip nearmissAudio;
    public AudioClip magicAudio;
    public AudioClip magicGainAudio;
    public AudioClip magicFinishAudio;
    public AudioClip drillStartSound;
    public AudioClip reviveSound;

    public AudioSource audioPlayer;

    /// <summary>
    /// Pooled helper, set up in Init with this transform, coordToMeter and the local XY distance
    /// mode. Its PositionChanged event calls OnDigDistancePassed. It is active from DigStarted
    /// until the miner stops.
    /// </summary>
    UpdateChecker_PositionChange positionCheckerInstance;

    /// <summary>
    /// Drops a dug-area piece 1.3 units ahead along the current velocity. Unity normalizes a zero
    /// velocity to zero, so a stationary miner drops it in place. During the intro, while the
    /// camera is not following, the piece goes a further 1.5 units along the travel direction.
    /// Depth speed-ups, the piece event and the mouth lock happen only while the camera follows.
    /// </summary>
    private void OnDigDistancePassed()
    {
        Vector3 diggedAreaPos = this.transform.localPosition + Vector3.Normalize(minerRigidbody.velocity) * 1.3f;
        if (!cameraFollower.enabled)
        {
            if (isUpUpUp)
            {
                diggedAreaPos.y += 1.5f;
            }
            else
            {
                diggedAreaPos.y -= 1.5f;
            }
        }

        if (canGenerateDiggedArea)
        {
            PoolableObject diggedArea = DiggedObjectPrefab.InstantiateAsChildAtLocal(diggedAreaPos, Quaternion.identity, gameContaintainerScaled);
            _lastDiggedArea = diggedArea;
            diggedArea.UpdateZPosition(-0.5f);
        }

        if (cameraFollower.enabled)
        {

            // For example, with speedUpDis 25 and lastMinerPosY 0, reaching y -26 adds
            // speedUpValue to both targets and moves the reference to -26.
            if (lastMinerPosY - speedUpDis > this.transform.localPosition.y)
            {
                CurrentDestinationSpeed += speedUpValue;
                BaseDestinationSpeedValue += speedUpValue;
                lastMinerPosY = this.transform.localPosition.y;
            }

            if (IsAlive && NextPieceDigged != null)
            {
                NextPieceDigged();
            }

            if (!mouth.isLocked && InGameSerializedSingleton<MineManager>.Instance.isNearComplete)
            {
                mouth.lockInState(MinerMouthInGame.MouthState.good);
            }
        }
    }

    /// <summary>
    /// TurnMinerOff uses positionCheckerInstance, so the checker must exist first. The null check
    /// keeps repeat Init calls from taking a second pooled checker and subscribing twice.
    /// </summary>
    public override void Init()
    {
        base.Init();
        EnergyManagerWithBatteries.Instance.gameEnergyChanged += onEnergyChanged;

        InputStateChanged += OnMinerChangedDirection;

        if (positionCheckerInstance == null)
        {
            positionCheckerInstance = (UpdateChecker_PositionChange)FunSingleton<ObjectPoolsManager>.Instance.Checker_WorldPosition.PoolInstantiate();
            positionCheckerInstance.Setup(transform, coordToMeter, UpdateChecker_PositionChange.TYPE_OF_CHECKING.DISTANCE_XY_LOCAL);
            positionCheckerInstance.PositionChanged += OnDigDistancePassed;

            positionCheckerInstance.gameObject.SetActive(false);
        }

        TurnMinerOff();
        this.transform.localPosition = StartPosition;
        UpdateZPosition(-2);
    }

    /// <summary>
    /// While controls are inverted, LEFT and RIGHT swap. The column is kept within MinColGenerated
    /// to MaxColGenerated - 1, so with a minimum of 0 and a maximum of 5, RIGHT at column 4 does
    /// nothing.
    /// </summary>
    private void OnMinerChangedDirection(INPUT_STATE direction)
    {
        if (invertedControllTime > 0)
        {
            if (direction == INPUT_STATE.RIGHT)
            {
                direction = INPUT_STATE.LEFT;
            }
            else if (direction == INPUT_STATE.LEFT)
            {
                direction = INPUT_STATE.RIGHT;
            }
        }

        if ((int)direction == (int)INPUT_STATE.LEFT && aktualCol > gridGenerator.MinColGenerated)
        {
            aktualCol--;
        }

        if (direction == INPUT_STATE.RIGHT && aktualCol < gridGenerator.MaxColGenerated - 1)
        {
            aktualCol++;
        }
    }

    public GameObject coinMagnet;
    public GameObject shield;

    /// <summary>
    /// Backed directly by the shield object's active state, so there is no separate flag to keep in
    /// sync.
    /// </summary>
    public bool shielded
    {
        get
        {
            return shield.activeSelf;
        }
        set
        {
            shield.SetActive(value);
        }
    }

    public bool startInMagic = false;
    public GameObject startParticles;

    /// <summary>
    /// Only records magic here. EnableMoveInTime acts on it once the intro starts.
    /// </summary>
    public void setBoosters(bool boosterMagic, bool boosterCoinMagnet, bool boosterShield)
    {
        this.startInMagic = boosterMagic;

        this.shielded = boosterShield;
        this.coinMagnet.SetActive(boosterCoinMagnet);
    }

    public void unShield()
    {
        shielded = false;
    }

    public float digTime = 0;

    public int drillUsed = 0;

    public CameraFollow cameraFollower;

    private bool canContinueAfterMagic = false;

    /// <summary>
    /// Resets per-run state and starts the intro. The miner is moved 8 units past the
    /// start-particle height, against its travel direction, and EnableMoveInTime brings it back at
    /// 35 units per second. The drill graphics stay visible until the intro ends.
    /// </summary>
    public void DigStarted()
    {
        if (this.startInMagic || shielded || coinMagnet.activeSelf)
        {
            InGameSerializedSingleton<TutorialProgressManager>.Instance.anyBoosterUse = true;
        }

        mouth.resetShow();
        isPerfectDrill = false;
        fromNearMiss = float.MaxValue;
        Time.timeScale = 1f;
        digTime = 0f;
        drillUsed = 0;
        canGenerateDiggedArea = true;
        minerCollider.enabled = true;
        IsAlive = true;
        BaseDestinationSpeedValue = CurrentDestinationSpeed = CurrentSpeed = NormalSpeed;
        MinerTapChecker.Activate();
        SetInputState(INPUT_STATE.FREE);
        this.cameraFollower.enabled = false;
        this.cameraFollower.callUpdate();
        this.startParticles.SetActive(true);
        timeShower.gameObject.SetActive(isSpeed);
        if (isUpUpUp)
        {
            // Translate works in local space and is relative to the current position, so this
            // offsets rather than sets y.
            this.transform.Translate(0f, startParticles.transform.position.y - 8f, 0f);
        }
        else
        {
            this.transform.Translate(0f, startParticles.transform.position.y + 8f, 0f);
        }

        positionCheckerInstance.gameObject.SetActive(true);

        minerAnimator.enabled = true;
        MinerGraphics.SetActive(false);
        halucinogenMinerGraphics.SetActive(false);
        DrillGraphics.SetActive(true);
        halucinogenDrillGraphics.SetActive(true);
        
        StartCoroutine(EnableMoveInTime(35));
    }
    
    /// <summary>
    /// Sets up a new run. Speeds are converted with coordToMeter; for example, startSpeed 5 with
    /// speedChanged 1 gives 8.5, which the floor raises to 10.54. Orientation-dependent parts are
    /// set before anything is shown, and stopDrill is forced so the graphics reset even though
    /// IsAlive may already be false.
    /// </summary>
    public void TurnMinerOn(MinerSpeedData speedData, ItemsEffects itEffects)
    {
        // Clears only the Y freeze bit and keeps every other constraint.
        minerRigidbody.constraints = minerRigidbody.constraints & (~RigidbodyConstraints.FreezePositionY);
        useSpiderwebSpeed = false;
        reviveCount = 0;
        reviveIndex = 0;
        fromNearMiss = float.MaxValue;
        startDrillParticles.Stop();
        startDrillParticles.Clear();
        NormalSpeed = speedData.startSpeed * coordToMeter * itEffects.speedChanged;
        speedUpDis = speedData.acceleratePer * coordToMeter;
        speedUpValue = speedData.accelerateValue * coordToMeter;
        if (NormalSpeed < 10.54f)
        {
            NormalSpeed = 10.54f;
        }

        Vector3 colliderCenter = drillCollider.center;
        Vector3 drillParticlesPos = new Vector3(0f, -1.0635f, -0.02f);
        Vector3 drilParticlesCentrePos = new Vector3(0f, -3.889757f, -0.02f);

        for (int i = 0; i < upupupParts.Length; i++)
        {
            upupupParts[i].SetActive(isUpUpUp);
        }

        if (isUpUpUp)
        {
            mainHeadTransform.localPosition = upupMainHead;
            mainHeadTransform.localRotation = Quaternion.Euler(0f, 0f, 30f);
            drillingparticles.gravityModifier = 8f;
            halucinogenDrillingParticles.gravityModifier = 8f;
            drilParticlesCentrePos = new Vector3(0f, 5.086205f, -0.02f);
            drillParticlesPos = new Vector3(0f, 2.26f, 0.05f);
            DrillGraphics.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
            colliderCenter.y = -4f;
            for (int i = 0; i < magicParticles.Length; i++)
            {
                Vector3 pos = magicParticles[i].transform.localPosition;
                pos.y = 4.5f;
                magicParticles[i].transform.localPosition = pos;
            }
            diggedTrail.gravityModifier = 1f;
            minerCollider.center = Vector3.zero;
        }
        else
        {
            mainHeadTransform.localPosition = commonMainHead;
            mainHeadTransform.localRotation = Quaternion.identity;
            drillingparticles.gravityModifier = -8f;
            halucinogenDrillingParticles.gravityModifier = -8f;
            DrillGraphics.transform.localRotation = Quaternion.identity;
            colliderCenter.y = -5f;
            for (int i = 0; i < magicParticles.Length; i++)
            {
                Vector3 pos = magicParticles[i].transform.localPosition;
                pos.y = -4f;
                magicParticles[i].transform.localPosition = pos;
            }
            diggedTrail.gravityModifier = -1f;
            minerCollider.center = new Vector3(0f, -0.5f, 0f);
        }

        drillCollider.center = colliderCenter;
        DrillGraphics.transform.localPosition = drillParticlesPos;
        halucinogenDrillingParticles.transform.localPosition = drilParticlesCentrePos;
        drillingparticles.transform.localPosition = drilParticlesCentrePos;

        // The fields reset from here on clear leftovers of the previous run, such as the heat
        // drill, oil, slime, hallucinogen, inverted controls, queued swipes and scale or rotation
        // left by a teleport.
        _delaySet = false;

        gameObject.SetActive(true);
        PickAxeObject.SetActive(true);

        canDrill = true;

        minerBlick = float.MinValue;

        MinerTransform.gameObject.SetActive(true);
        minerAnimator.resetDraw();

        this.halucinogenMiner.preset();

        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].preset();
            minerClones[i].gameObject.SetActive(false);
        }
        minerAnimator.setAlpha(1);

        stopDrill(true);
        stopOil();

        slimeMult = 1f;
        slimeProgressTime = -1;

        itemMagned.SetActive(false);
        transform.localScale = Vector3.one;
        cachedTransform.localRotation = Quaternion.identity;

        _turnedLeft = true;

        MinerTransform.rotation = Quaternion.identity;
        MinerTransform.localScale = Vector3.one;
        MinerTransform.localPosition = Vector3.zero;

        DigingTransform.rotation = Quaternion.identity;
        DigingTransform.localScale = Vector3.one;

        _lightStep = 0;
        invertedControllTime = -1f;
        FinishHalucinogen();

        stateDisplayer.reset();

        MinerTapChecker.swipeDirs.Clear();
        MinerTapChecker.canTooTop = true;

        Vector3 sp = this.StartPosition;
        sp.z = -2;
        aktualCol = 0;
        this.transform.localPosition = sp;

        lastMinerPosY = this.transform.localPosition.y;
    }

    /// <summary>
    /// Every wait is followed by an IsAlive check so that a death during the intro stops it. Each
    /// frame the miner moves by speed times deltaTime; at 35 units/s and 0.02 s that is 0.7 units
    /// per frame. Once y crosses 0, the world translate snaps it back to 0, and then the camera,
    /// the graphics for the mode and movement are switched on.
    /// </summary>
    private IEnumerator EnableMoveInTime(float speed)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);

        if (!IsAlive)
        {
            yield break;
        }

        // Type 1 magic is started while the miner is still sliding in, and the flag is cleared
        // afterward so the normal graphics are not applied over it.
        if (this.startInMagic)
        {
            StartCoroutine(
                LightMinerOnFire(1)
            );
        }

        yield return new WaitForEndOfFrame();

        bool notInPos = true;

        while (notInPos)
        {
            yield return new WaitForEndOfFrame();

            if (!IsAlive)
            {
                yield break;
            }

            bool isPassed = false;
            if (isUpUpUp)
            {
                transform.Translate(0f, speed * Time.deltaTime, 0f);
                isPassed = this.transform.localPosition.y > 0f;
            }
            else
            {
                transform.Translate(0f, -speed * Time.deltaTime, 0f);
                isPassed = this.transform.localPosition.y < 0f;
            }

            if (isPassed)
            {
                transform.Translate(0f, -this.transform.localPosition.y, 0f, Space.World);
                notInPos = false;
            }
        }

        if (!IsAlive)
        {
            yield break;
        }

        cameraFollower.enabled = true;

		if (startInMagic) {
			startInMagic = false;
		} else if (isSpeed) {
			startDrillNoAnim ();
		} else {
			MinerGraphics.SetActive (true);
            halucinogenMinerGraphics.SetActive(true);
			DrillGraphics.SetActive (false);
            halucinogenDrillGraphics.SetActive(false);
		}

		Angle = 0f;

		IsMoveEnabled = true;

		diggedTrail.Play ();
    }

    /// <summary>
    /// Gem collection starts type-0 magic. The lambda lets LightMinerOnFire continue once the gain
    /// animation finishes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        FunSingleton<GemSetManager>.Instance.GemsCollected += GemsCollectedHandler;
        magicGainAnim.animFinished += () => canContinueAfterMagic = true;
    }

	/// <summary>
	/// Activating shows every element and stops the die animator and deactivator. Deactivating
	/// leaves element 0 to those components and switches only the rest off directly.
	/// </summary>
	public void setRobohead(bool active){

		if (active) {

			this.roboheadDeactiver.enabled = false;
			this.roboheadAnimator.enabled = false;
			roboHead [0].SetActive (active);
		} else if (roboHead [0].activeSelf) {

			this.roboheadAnimator.enabled = true;
			this.roboheadDeactiver.enabled = true;
		}

		for (int i = 1; i < roboHead.Length; i++) {
			roboHead [i].SetActive (active);
		}

	}

    private void GemsCollectedHandler()
    {
        StartCoroutine(
            LightMinerOnFire(0)
        );
    }

    /// <summary>
    /// Shifts one column, right for true and left for false, within the same bounds as swipes.
    /// </summary>
    public void changeColByIce(bool add){

		bool overLeft = (this.aktualCol + 1) < this.gridGenerator.MaxColGenerated;
		bool overRight = this.aktualCol > this.gridGenerator.MinColGenerated;

		if (overLeft && add as bool? == true) {

			this.aktualCol ++;

		} else if (overRight && add as bool? == false) {

			this.aktualCol --;

		}
	}


	public MinerCopy halucinogenMiner;

	/// <summary>
	/// Keeps the longer of the remaining time and the new time, and always shows the state
	/// indicator.
	/// </summary>
	public void setInvertedControll(float forTime){
	
		if (invertedControllTime < forTime) {
			this.invertedControllTime = forTime;
		}
		this.stateDisplayer.startControl ();
	}

	/// <summary>
	/// Extends only to a longer time. A newly shown clone goes 5 units left or right: Random.Range
	/// on ints returns 0 or 1, giving -0.5 or 0.5 times 10. That side is flipped at an edge column
	/// so the clone stays over the grid.
	/// </summary>
	public void setHallucinogen(float forTime){

		if (halucinogenTime < forTime) {

			if (!halucinogenMiner.gameObject.activeSelf) {

				float dir = UnityEngine.Random.Range (0, 2) - 0.5f;

				if ((this.aktualCol <= this.gridGenerator.MinColGenerated) && dir < 0) {

					dir = 0.5f;
				}

				if ((this.aktualCol >= this.gridGenerator.MaxColGenerated - 1) && dir > 0) {

					dir = -0.5f;
				}

				halucinogenMiner.offset.x = dir * 10;

				halucinogenMiner.gameObject.SetActive (true);
			}

			this.halucinogenTime = forTime;
		}
	}

	/// <summary>
	/// A time of -1 marks the effect as inactive, so FixedUpdate's countdown skips it.
	/// </summary>
	private void FinishHalucinogen(){

		this.halucinogenTime = -1f;

		this.halucinogenMiner.gameObject.SetActive (false);

        this.halucinogenDrillingParticles.Clear();

	}

	private float slimeProgressTime = 0f;

	/// <summary>
	/// Slowdowns stack, while the timer keeps the longest. Two calls with 5 s give a factor of 1 →
	/// 0.85 → 0.7 and a timer of 5.
	/// </summary>
	public void startSlime(float slimeTime){

		this.slimeMult -= slimeSpeedupPerSec * slimeTime;

		if (this.slimeMult < 0.5f) {

			this.slimeMult = 0.5f;

		}

		if (slimeProgressTime < slimeTime) {

			this.slimeProgressTime = slimeTime;
		}
	}

    float oilSpeedTime;
    bool oilSpeedUse = false;
	/// <summary>
	/// The bonus is added once per oil period and only while the target is positive, for example
	/// not during a magic pause. Repeat calls only extend the timer.
	/// </summary>
	public void startOil(float oilTime){

        if (!oilSpeedUse)
        {
            oilSpeedUse = true;
            if (CurrentDestinationSpeed > 0)
            {
                CurrentDestinationSpeed += oilSpeed;
            }
        }

        if (oilSpeedTime < oilTime)
        {
            oilSpeedTime = oilTime;
        }
	}

    /// <summary>
    /// Removes the bonus under the same positive-target condition it was added under, then clears
    /// the flag.
    /// </summary>
    private void stopOil()
    {
        if (oilSpeedUse)
        {
            if (CurrentDestinationSpeed > 0)
            {
                CurrentDestinationSpeed -= oilSpeed;
            }
            oilSpeedUse = false;
        }
    }

	/// <summary>
	/// The destination is meters times coordToMeter back against the travel direction from
	/// aroundPos; 3 meters gives 5.1 units, upward in normal mode. aroundPos takes the miner's z so
	/// the lerp stays in its plane.
	/// </summary>
	public void teleportBack(float meters, Vector3 aroundPos){

		float y = meters * coordToMeter;

		aroundPos.z = this.cachedTransform.position.z;

		Vector3 backTo = aroundPos;

		if (this.isUpUpUp) {

			backTo.y -= y;

		} else {
		
			backTo.y += y;
		}

		StartCoroutine(teleportMiner(backTo, aroundPos));
	}

	private Transform _cachedTransform;

	/// <summary>
	/// The transform lookup is done once and reused.
	/// </summary>
	public Transform cachedTransform{

		get{

			if (this._cachedTransform == null) {

				this._cachedTransform = this.transform;

			}

			return this._cachedTransform;
		}
	}

	/// <summary>
	/// Input, collision, dug-area creation and the animator are stopped first. Over hideTime, the
	/// miner shrinks to 0, drifts to around.y and orbits around at 720°/s. It then appears at the
	/// centre and glides invisibly over moveTime. Enemies in rows from one above the estimated row
	/// to that plus 3 are cleared before it regrows.
	/// </summary>
	private IEnumerator teleportMiner(Vector3 toPos, Vector3 around){

        MinerTapChecker.Deactivate();
        MinerTapChecker.swipeDirs.Clear();

        IsMoveEnabled = false;
		minerRigidbody.velocity = Vector3.zero;

		this.cameraFollower.enabled = false;

		this.minerCollider.enabled = false;

		this.canGenerateDiggedArea = false;

		this.minerAnimator.pause();

        diggedTrail.Stop();

		Vector3 mPos = this.cachedTransform.position;

		float diff = around.y - mPos.y;

		float mTime = 0f;

		while (mTime < hideTime) {

			yield return new WaitForFixedUpdate ();

			if (!IsAlive) {
				yield break;
			}

			mTime += Time.fixedDeltaTime;

			// Clamping makes the last step land exactly on scale 0.
			if (mTime > hideTime) {

				mTime = hideTime;

			}

			float fract = mTime / hideTime;

			this.cachedTransform.localScale = Vector3.one * (1f - fract);

			this.cachedTransform.Translate (0f, diff * Time.fixedDeltaTime / hideTime, 0f);

			this.cachedTransform.RotateAround (around, Vector3.forward, Time.fixedDeltaTime * 720f);
		}

		if (!IsAlive) {
			yield break;
		}

        minerAnimator.setAlpha(0);
		
        if (isUpUpUp)
        {
            for (int i = 0; i < upupupParts.Length; i++)
            {
                upupupParts[i].SetActive(false);
            }
        }

        cachedTransform.rotation = Quaternion.identity;
        cachedTransform.position = around;

        cameraFollower.enabled = true;

        mTime = 0f;
        while (mTime < moveTime)
        {
            yield return new WaitForFixedUpdate();

            if (!IsAlive)
            {
                yield break;
            }

            mTime += Time.fixedDeltaTime;

            float fract = mTime / moveTime;

            this.cachedTransform.position = Vector3.Lerp(around, toPos, fract);
        }

        if (isUpUpUp)
        {
            for (int i = 0; i < upupupParts.Length; i++)
            {
                upupupParts[i].SetActive(true);
            }
        }

        minerAnimator.setAlpha(1);

        int from = this.gridGenerator.positionMapper.EstimatedMinerLocalPosition.row - 1;
        int to = from + 3;

        if (gridGenerator.removeEnemyInRange != null)
        {
            gridGenerator.removeEnemyInRange(from, to, string.Empty);
        }
        else
        {
            Debug.LogError("No registered event");
        }

        mTime = 0f;

        if (!IsAlive)
        {
            yield break;
        }

        while (mTime < showTime)
        {
            yield return new WaitForFixedUpdate();

            if (!IsAlive)
            {
                yield break;
            }

            mTime += Time.fixedDeltaTime;

            if (mTime > showTime)
            {
                mTime = showTime;
            }

            float fract = mTime / showTime;

            this.cachedTransform.localScale = Vector3.one * fract;

            // fract × 720 gives two full turns by the end of showTime.
            this.cachedTransform.localRotation = Quaternion.Euler(0f, 0f, (fract * 720));
        }

        if (!IsAlive)
        {
            yield break;
        }

        this.cachedTransform.localScale = Vector3.one;

        this.cachedTransform.localRotation = Quaternion.identity;

        yield return new WaitForSeconds(0.25f);

        if (!IsAlive)
        {
            yield break;
        }

        this.minerAnimator.unPause();

        diggedTrail.Play();

        this.canGenerateDiggedArea = true;

        this.minerCollider.enabled = true;

        IsMoveEnabled = true;
        MinerTapChecker.Activate();
    }

    /// <summary>
    /// reviveCount counts every revive, while reviveIndex selects the next price and advances only
    /// on paid revives.
    /// </summary>
    public int reviveCount = 0;
    int reviveIndex = 0;

    /// <summary>
    /// When set, the next small revive is free and does not advance reviveIndex.
    /// </summary>
    public bool canSmallFree = false;

    /// <summary>
    /// Three entry types: 0 comes from collecting gems and plays the gain animation, then waits for
    /// it; 1 comes from the start booster, shortens the period and enables the clones; 2 follows a
    /// revive and first clears nearby rows and brings the miner back to life. The target speed is
    /// zeroed and then set to twice the base, and in timed mode twice the oil bonus is added.
    /// </summary>
    private IEnumerator LightMinerOnFire(int type)
    {
        EnergyManagerWithBatteries.Instance.stopFire();
        if (EnergyManagerWithBatteries.Instance.stopBite())
        {
            SpecialInvetory.Instance.AddSession("ridded_grumpy", 1);
        }

        if (type == 2)
        {
            yield return new WaitForSeconds(1f);

            int from = this.gridGenerator.positionMapper.EstimatedMinerLocalPosition.row - 1;
            int to = from + 5;

            if (gridGenerator.removeEnemyInRange != null)
            {
                gridGenerator.removeEnemyInRange(from, to, string.Empty);
            }
            else
            {
                Debug.LogError("No registered event");
            }

            yield return new WaitForSeconds(0.15f);

            IsAlive = true;
            useSpiderwebSpeed = false;
            IsMoveEnabled = true;
            diggedTrail.Play();
            minerAnimator.enabled = true;
        }

        this.canContinueAfterMagic = false;

        if (drilling)
        {
            stopDrill(false);
        }
        
        stopOil();

        canDrill = false;

        if (type > 0)
        {
            float destTime = 2f;
            if (type == 1)
            {
                // Uses the target before it is zeroed below; for example, a target of 20 gives
                // 238/40 = 5.95 s, so startInStart receives 4 - 5.95 = -1.95.
                destTime = 238f / (CurrentDestinationSpeed * 2f);
            }
            FunSingleton<GemSetManager>.Instance.startInStart(magicTime - destTime);
        }
        else
        {
            FunSingleton<GemSetManager>.Instance.startUse();
        }


        MinerTapChecker.Deactivate();
        MinerTapChecker.swipeDirs.Clear();
        // The base is captured before zeroing. Clearing the bonus flags without subtracting is
        // consistent because the target is overwritten later.
        float mySpeed = this.BaseDestinationSpeedValue;
        drillSpeedUse = false;
        oilSpeedUse = false;
        this.CurrentDestinationSpeed = 0f;
        if (type < 1)
        {
            MinerTransform.localPosition = new Vector3(0f, 0f, -9f);
            magicGainAnim.startAnim();
            ParticlesPlayer.particlePlayer.playSound(magicGainAudio, showTime);
            yield return new WaitForSeconds(0.3f);
        }

        FunSingleton<GemSetManager>.Instance.unFill(magicTime);

        FinishHalucinogen();

        MinerGraphics.SetActive(false);
        halucinogenMinerGraphics.SetActive(false);
        DrillGraphics.SetActive(true);
        minerAnimator.setAlphaForHeatDrill(1f);
        halucinogenDrillGraphics.SetActive(true);
        if (type < 1)
        {
            yield return new WaitForSeconds(0.7f);
        }

        // Only type 0 waits, polling every 0.1 s, for the animation to set canContinueAfterMagic.
        while (!canContinueAfterMagic && type < 1)
        {
            yield return new WaitForSeconds(0.1f);
        }

        this.CurrentDestinationSpeed = 2f * mySpeed;

        if (isSpeed)
        {
            CurrentDestinationSpeed += oilSpeed * 2f;
        }

        for (int i = 0; i < minerClones.Length && type == 1; i++)
        {
            minerClones[i].mColider.enabled = true;
            minerClones[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Play();
        }
        
        if (InGameSerializedSingleton<Settings>.Instance.allowedSound)
        {
            audioPlayer.Stop();
            audioPlayer.clip = magicAudio;
            audioPlayer.loop = true;
            audioPlayer.volume = InGameSerializedSingleton<Settings>.Instance.soundVolume * 1f;
            audioPlayer.Play();
        }

        MinerTransform.localPosition = Vector3.zero;
        MinerTapChecker.Activate();
    }

    /// <summary>
    /// Setting startUseTime to MaxValue stops FixedUpdate's expiry test from firing again while
    /// LightMinerOffFire runs.
    /// </summary>
    void endMagic()
    {
        FunSingleton<GemSetManager>.Instance.startUseTime = float.MaxValue;
        StartCoroutine(LightMinerOffFire());
    }

    /// <summary>
    /// Rebuilds the target from the base plus any bonuses flagged since. It then blinks for 2 s,
    /// and only after that calls finishUse.
    /// </summary>
    private IEnumerator LightMinerOffFire()
    {
        CurrentDestinationSpeed = this.BaseDestinationSpeedValue;
        if (drillSpeedUse)
        {
            CurrentDestinationSpeed += drillSpeed;
        }
        if (oilSpeedUse)
        {
            CurrentDestinationSpeed += oilSpeed;
        }

        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }

        audioPlayer.Stop();

        canDrill = true;

        if (isSpeed)
        {
            startDrillNoAnim();
        }
        else
        {
            MinerGraphics.SetActive(true);
            halucinogenMinerGraphics.SetActive(true);
            DrillGraphics.SetActive(false);
            halucinogenDrillGraphics.SetActive(false);
            minerAnimator.setAlphaForHeatDrill(0f);
        }
        
        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].gameObject.SetActive(false);
        }

        ParticlesPlayer.particlePlayer.playSound(magicFinishAudio, 1f);

        this.minerBlick = 2f;

        yield return new WaitForSeconds(this.minerBlick);

        FunSingleton<GemSetManager>.Instance.finishUse();
    }

    /// <summary>
    /// Also stops the dug-area checker and the trail so nothing is produced while the miner is
    /// hidden.
    /// </summary>
    public void TurnMinerOff()
    {
        gameObject.SetActive(false);
        MinerTapChecker.Deactivate();

        positionCheckerInstance.gameObject.SetActive(false);

        diggedTrail.Stop();
        diggedTrail.Clear();
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }
    }

    /// <summary>
    /// askRevive is passed as both payment callbacks. After payment, the price index advances
    /// unless the free small revive was used. For example, at index 0 a paid small revive costs 50,
    /// a big one 500, and the next prices are 100 and 1000.
    /// </summary>
    public void reviveDo(bool isBig)
    {
        int cost = isBig ? bigReviveCost : smallReviveCost;

        if (SpecialInvetory.Instance.canPayCrystals(cost, true, askRevive, askRevive))
        {
            SpecialInvetory.Instance.Add("revive-spent", cost, false);

            SpecialInvetory.Instance.logSpendCrystals("revive", cost);
            SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, cost, true);

            reviveCount++;
            if (!canSmallFree || isBig)
            {
                reviveIndex++;
            }
            canSmallFree = false;

            EnergyManagerWithBatteries.Instance.IncreaseGameEnergy(isBig ? 10000000f : 10f, true, true);

            reviveDialog.enabled = true;
            reviveDialog.hide();
            minerAnimator.onMinerRestarted();
            StartCoroutine(LightMinerOnFire(2));

            ParticlesPlayer.particlePlayer.playSound(reviveSound, 1f);

            invertedControllTime = -1f;
            stateDisplayer.reset();
        }

    }
    /// <summary>
    /// Grants ReviveGetDiamond diamonds, then revives fully with the large energy amount, without
    /// advancing reviveIndex.
    /// </summary>
    public void purchasesRevive()
    {
        SpecialInvetory.Instance.Add(SpecialInvetory.Instance.DiamondItem, ReviveGetDiamond, withMessage: true);

        reviveCount++;

        EnergyManagerWithBatteries.Instance.IncreaseGameEnergy(10000000f, true, true);

        reviveDialog.enabled = true;
        reviveDialog.hide();
        minerAnimator.onMinerRestarted();
        StartCoroutine(LightMinerOnFire(2));

        ParticlesPlayer.particlePlayer.playSound(reviveSound, 1f);

        invertedControllTime = -1f;
        stateDisplayer.reset();
    }

    /// <summary>
    /// A non-null argument plays the death visuals and opens the dialog with both current prices. A
    /// null argument only resets the dialog timer.
    /// </summary>
    private void askRevive(object o)
    {
        IsAlive = false;
        if (o != null)
        {
            minerAnimator.onMInerKilled();
            deathParticles.transform.position = MinerTransform.position - new Vector3(0, 0, -1);
            deathParticles.Play();
            reviveDialog.show(this, smallReviveCost, bigReviveCost);
        }
        else
        {
            reviveDialog.resetTimer();
        }
    }

    /// <summary>
    /// Zero when the free small revive is available. Out of range, it falls back to 999, and the
    /// big price falls back to 9990.
    /// </summary>
    private int smallReviveCost
    {
        get
        {
            if (canSmallFree)
            {
                return 0;
            }
            else
            if (reviveIndex >= 0 && reviveIndex < reviveCosts.Length)
            {
                return reviveCosts[reviveIndex];
            }
            else
            {
                return 999;
            }
        }
    }

    private int bigReviveCost
    {
        get
        {
            if (reviveIndex >= 0 && reviveIndex < reviveCosts.Length)
            {
                return reviveCosts[reviveIndex] * 10;
            }
            else
            {
                return 999 * 10;
            }
        }
    }

    /// <summary>
    /// Acts only on decreases that reach 0 while alive. Motion, drill, trail, animator and audio
    /// stop, and a revive is offered while reviveIndex is below the price count. With 7 prices, the
    /// eighth depletion kills directly.
    /// </summary>
    private void onEnergyChanged(float energy, bool dir)
    {
        if (IsAlive && !dir)
        {
            if (energy <= 0)
            {
                FinishHalucinogen();
                IsMoveEnabled = false;
                this.minerRigidbody.velocity = Vector3.zero;
                diggedTrail.Stop();
                stopDrill(true);
                minerAnimator.pause();
                EnergyManagerWithBatteries.Instance.IncreaseGameEnergy(0f, true, true);
                audioPlayer.Stop();

                if (reviveIndex < reviveCosts.Length)
                {
                    askRevive(this);
                }
                else
                {
                    Kill();
                }
            }
        }
    }

    private INPUT_STATE lastInputState;
    /// <summary>
    /// FREE is reported only on a change, but LEFT and RIGHT are reported every time, so each swipe
    /// moves one column even if it repeats.
    /// </summary>
    private void SetInputState(INPUT_STATE state)
    {
        if (this.InputStateChanged != null && (lastInputState != state || state != INPUT_STATE.FREE))
        {
            this.InputStateChanged(state);
        }

        lastInputState = state;
    }

    /// <summary>
    /// drilling spans from startDrill to stopDrill. realDrilling ends earlier, when the drill stops
    /// cutting, which leaves a short grace before the full stop.
    /// </summary>
    private bool drilling = false;
    public bool realDrilling = false;
    bool drillSpeedUse = false;

    public bool pauseBeforeDrill;
    /// <summary>
    /// Optional callback run once per drill when the cutting phase begins after the optional pause.
    /// </summary>
    public System.Action drillStart;

    /// <summary>
    /// Frame counter. While it is 0 or more, drillTime is held at no less than 80% of the duration.
    /// It drops by 1 per loop pass until negative.
    /// </summary>
    public int canStopDrilling;

    /// <summary>
    /// Refused when drilling is not allowed, a drill is running or magic blocks it. It resets the
    /// timer to usedDrillDuration, opens the perfect-drill window and hands the rest to
    /// drillingCorutine.
    /// </summary>
    public void startDrill()
    {
        if (!drillAllowed)
        {
            return;
        }

        if (drilling || !canDrill)
        {
            return;
        }

        if (EnergyManagerWithBatteries.Instance.stopBite())
        {
            SpecialInvetory.Instance.AddSession("ridded_grumpy", 1);
        }

        mouth.updateMouth(MinerMouthInGame.MouthState.drill);
        
        drillUsed++;
        drillTime = usedDrillDuration;
        drilling = true;
        realDrilling = true;
        canStopDrilling = 0;
        startDrillParticles.Play();
        if (pauseBeforeDrill)
        {
            MinerTapChecker.Deactivate();
            MinerTapChecker.swipeDirs.Clear();
        }

        isPerfectDrill = true;
        ParticlesPlayer.particlePlayer.playSound(drillStartSound, 1f);
        StartCoroutine(drillingCorutine());
    }

    /// <summary>
    /// Used in timed mode. It starts cutting at once without the coroutine, so no timer ends it;
    /// only stopDrill or magic do.
    /// </summary>
    private void startDrillNoAnim()
    {
        if (canDrill)
        {
            drilling = true;
            realDrilling = true;
            minerAnimator.setParticlesPosition(true);
            MinerGraphics.SetActive(false);
            halucinogenMinerGraphics.SetActive(false);
            DrillGraphics.SetActive(true);
            halucinogenDrillGraphics.SetActive(true);
            drillSpeedUse = true;
            CurrentDestinationSpeed = BaseDestinationSpeedValue + drillSpeed;
            if (oilSpeedUse)
            {
                CurrentDestinationSpeed += oilSpeed;
            }
            drillingparticles.Play();
            halucinogenDrillingParticles.Play();
            minerAnimator.setAlphaForHeatDrill(1f);

        }
    }

    /// <summary>
    /// force applies the idle graphics even when the miner is dead. The drill bonus is removed only
    /// if it was added.
    /// </summary>
    private void stopDrill(bool force = false)
    {
        minerAnimator.setParticlesPosition(false);
        drilling = false;
        realDrilling = false;
        minerAnimator.setAlphaForHeatDrill(0f);

        if (IsAlive || force)
        {
            mouth.updateMouth(MinerMouthInGame.MouthState.drill, 0.001f);
            MinerGraphics.SetActive(true);
            halucinogenMinerGraphics.SetActive(true);
            DrillGraphics.SetActive(false);
            halucinogenDrillGraphics.SetActive(false);
        }

        if (drillSpeedUse)
        {
            CurrentDestinationSpeed -= drillSpeed;
            drillSpeedUse = false;
        }
        drillingparticles.Stop();
        halucinogenDrillingParticles.Stop();

        audioPlayer.Stop();
    }

    /// <summary>
    /// With usedDrillDuration 0.3, minDrillTimeAfterStone is 0.24. pauseBeforeDrill halts the miner
    /// for 0.3 s before the bonus target is set. Each pass lowers drillTime by frame time. At 0 or
    /// below, with the hold over, cutting ends and drillTime is set to -0.1, which is already below
    /// -noDrillingDuration, so stopDrill runs in the same pass.
    /// </summary>
    private IEnumerator drillingCorutine()
    {
        float minDrillTimeAfterStone = usedDrillDuration * 0.8f;
        minerAnimator.setParticlesPosition(true);
        if (pauseBeforeDrill)
        {
            CurrentDestinationSpeed = 0;
            CurrentSpeed = 0;
            yield return new WaitForSeconds(0.3f);
        }
        if (drilling)
        {
            if (drillStart != null)
            {
                drillStart();
            }

            if (pauseBeforeDrill)
            {
                MinerTapChecker.Activate();
            }
            MinerGraphics.SetActive(false);
            halucinogenMinerGraphics.SetActive(false);
            minerAnimator.setAlphaForHeatDrill(1f);
            DrillGraphics.SetActive(true);
            halucinogenDrillGraphics.SetActive(true);
            drillSpeedUse = true;
            CurrentDestinationSpeed = BaseDestinationSpeedValue + drillSpeed;
            if (oilSpeedUse)
            {
                CurrentDestinationSpeed += oilSpeed;
            }
            drillingparticles.Play();
            halucinogenDrillingParticles.Play();
        }
        else
        {
            Debug.LogError("start drilling corutine but no drillig set!!!!");
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        while (drilling && this.IsAlive)
        {
            if (drillTime < usedDrillDuration - 0.05f)
            {
                isPerfectDrill = false;
            }
            if (realDrilling)
            {
                if (canStopDrilling < 0)
                {
                    if (drillTime <= 0f)
                    {
                        realDrilling = false;
                        if (IsAlive)
                        {
                            MinerGraphics.SetActive(true);
                            halucinogenMinerGraphics.SetActive(true);
                            DrillGraphics.SetActive(false);
                            halucinogenDrillGraphics.SetActive(false);
                        }
                        drillTime = -0.1f;
                        if (drillSpeedUse)
                        {
                            CurrentDestinationSpeed -= drillSpeed;
                            drillSpeedUse = false;
                        }
                        drillingparticles.Stop();
                        halucinogenDrillingParticles.Stop();
                    }
                }
                else if (drillTime < minDrillTimeAfterStone)
                {
                    drillTime = minDrillTimeAfterStone;
                }

            }
            if (drillTime < -noDrillingDuration && !realDrilling)
            {
                stopDrillParticles.Play();
                stopDrill();
            }
            else
            {
                // Heat fades with the remaining time; 0.15 of 0.3 gives alpha 0.5.
                minerAnimator.setAlphaForHeatDrill(Mathf.Clamp01(drillTime / usedDrillDuration));
            }
            if (canStopDrilling >= 0)
            {
                canStopDrilling--;
            }
            yield return new WaitForEndOfFrame();
            drillTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Takes at most one queued swipe per fixed step. Down drills, while up drills only in upward
    /// mode, and both release steering to FREE. An empty queue also reports FREE.
    /// </summary>
    private void HandleInputState()
    {
        if (MinerTapChecker.swipeDirs.Count > 0)
        {
            var dir = MinerTapChecker.swipeDirs.Dequeue();

            if ((int)dir == (int)INPUT_STATE.LEFT)
            {
                SetInputState(INPUT_STATE.LEFT);
            }
            if (dir == TapChecker.SwipeMainDirection.RIGHT)
            {
                SetInputState(INPUT_STATE.RIGHT);
            }
            if (dir == TapChecker.SwipeMainDirection.DOWN)
            {
                SetInputState(INPUT_STATE.FREE);
                startDrill();
            }

            if (dir == TapChecker.SwipeMainDirection.TOP)
            {
                SetInputState(INPUT_STATE.FREE);
                if (isUpUpUp)
                {
                    startDrill();
                }
            }
        }
        else
        {
            SetInputState(INPUT_STATE.FREE);
        }
    }

    public EndDigAnimator endAnimator;

    public GameObject flawlessFlash;
    
    /// <summary>
    /// Ignored once the miner is dead. A completed mine plays the end animation, with the flawless
    /// variant when no damage was taken. Otherwise the mine resets after a short delay. The camera
    /// stops following and 100 is added to the target, and UpdateVelocity keeps applying that until
    /// a coroutine disables movement.
    /// </summary>
    public void finishMine(bool completed)
    {
        if (!IsAlive)
        {
            return;
        }
        useSpiderwebSpeed = false;
        if (completed)
        {
            if (!EnergyManagerWithBatteries.Instance.isFlawless)
            {
                endAnimator.presetAndStart();
            }
            else
            {
                endAnimator.presetAndStart(flawless: true);
                StartCoroutine(flawlessMineStart());
            }
        }

        else
        {
            StartCoroutine(doMineFinishedAndRestart());
        }

        fromNearMiss = float.MaxValue;
        Time.timeScale = 1f;
        this.IsAlive = false;
        this.cameraFollower.enabled = false;
        CurrentDestinationSpeed += 100f;
        MinerTapChecker.Deactivate();
    }

    /// <summary>
    /// After 1 s it stops effects and movement, then shows the flash 0.15 s later and hands over to
    /// GameController 0.05 s after that.
    /// </summary>
    private IEnumerator flawlessMineStart()
    {
        SpecialInvetory.Instance.AddSession("flawless_finished", 1);

        EnergyManagerWithBatteries.Instance.IncreaseGameEnergy(0f, true, true);

        yield return new WaitForSeconds(1f);
        diggedTrail.Stop();
        drillingparticles.Stop();
        halucinogenDrillingParticles.Stop();
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }
        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].gameObject.SetActive(false);
        }
        positionCheckerInstance.gameObject.SetActive(false);

        IsMoveEnabled = false;
        minerRigidbody.velocity = Vector3.zero;

        yield return new WaitForSeconds(0.15f);

        flawlessFlash.SetActive(true);

        yield return new WaitForSeconds(0.05f);

        FunSingleton<GameController>.Instance.prepareFlawless();
    }

    /// <summary>
    /// Waits 1 s for the miner to leave the view, stops every effect and movement, then asks
    /// GameController to reset after 0.5 s.
    /// </summary>
    private IEnumerator doMineFinishedAndRestart()
    {
        yield return new WaitForSeconds(1f);

        coinMagnet.SetActive(false);
        diggedTrail.Stop();
        drillingparticles.Stop();
        halucinogenDrillingParticles.Stop();
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }
        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].gameObject.SetActive(false);
        }
        positionCheckerInstance.gameObject.SetActive(false);

        IsMoveEnabled = false;
        minerRigidbody.velocity = Vector3.zero;

        yield return new WaitForSeconds(0.5f);
        FunSingleton<GameController>.Instance.resetMine();
    }

    /// <summary>
    /// Same shutdown as the finish coroutines but immediate. It then waits for the death particles
    /// and raises the killed event.
    /// </summary>
    public void finishMineFinished()
    {
        coinMagnet.SetActive(false);
        diggedTrail.Stop();
        drillingparticles.Stop();
        halucinogenDrillingParticles.Stop();
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }
        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].gameObject.SetActive(false);
        }
        positionCheckerInstance.gameObject.SetActive(false);

        IsMoveEnabled = false;
        minerRigidbody.velocity = Vector3.zero;

        StartCoroutine(checkAllDeathComplete(false));
    }

    /// <summary>
    /// Runs at most once per life because of the IsAlive guard. fromRevive skips the death
    /// animation, which askRevive already played, and makes checkAllDeathComplete wait showTime
    /// longer.
    /// </summary>
    public void Kill(bool fromRevive = false)
    {
        if (!IsAlive)
        {
            return;
        }
        fromNearMiss = float.MaxValue;
        Time.timeScale = 1f;
        this.IsAlive = false;

        coinMagnet.SetActive(false);
        diggedTrail.Stop();
        drillingparticles.Stop();
        halucinogenDrillingParticles.Stop();
        for (int i = 0; i < magicParticles.Length; i++)
        {
            magicParticles[i].Stop();
        }
        for (int i = 0; i < minerClones.Length; i++)
        {
            minerClones[i].gameObject.SetActive(false);
        }
        if (!fromRevive)
        {
            minerAnimator.onMInerKilled();
            deathParticles.transform.position = MinerTransform.position - new Vector3(0, 0, -1);
            deathParticles.Play();
        }
        positionCheckerInstance.gameObject.SetActive(false);

        IsMoveEnabled = false;
        minerRigidbody.velocity = Vector3.zero;
        MinerTapChecker.Deactivate();
        InGameSerializedSingleton<MineManager>.Instance.dieNow();
        StartCoroutine(checkAllDeathComplete(fromRevive));
    }

    /// <summary>
    /// Waits while the death particles play. It counts frames whose particle time is effectively
    /// zero and gives up after 10 of them, then lets a still-playing system run 0.8 s more before
    /// stopping and clearing it.
    /// </summary>
    private IEnumerator checkAllDeathComplete(bool reviveShowed)
    {
        int counter = 0;
        while (deathParticles.isPlaying && counter < 10)
        {
            yield return new WaitForEndOfFrame();
            if (deathParticles.time < 1e-8f)
            {
                counter += 1;
            }
        }
        if (deathParticles.isPlaying)
        {
            yield return new WaitForSeconds(0.8f);
            deathParticles.Stop();
            deathParticles.Clear();
        }

        if (reviveShowed)
        {
            yield return new WaitForSeconds(showTime);
        }
        yield return new WaitForSeconds(0.25f);

        if (this.MinerKilledAfterParticlesDissapeared != null)
        {
            this.MinerKilledAfterParticlesDissapeared();
        }
        yield return true;
    }

    /// <summary>
    /// Positive when the target column lies to the right. FixedUpdate treats a gap over 0.55 as
    /// "turn".
    /// </summary>
    public float distToMyCol()
    {
        return this.gridGenerator.positionMapper.GetColsSceneX(this.aktualCol) - base.transform.localPosition.x;
    }

    public float myColX()
    {
        return this.gridGenerator.positionMapper.GetColsSceneX(this.aktualCol);
    }

    public const float minerStartYMove = 8f;

    public bool IsAlive = false;

    public SphereCollider minerCollider;
    public MagicGetAnimation magicGainAnim;

    private float invertedControllTime = 0f;

    private float halucinogenTime = 0f;

    /// <summary>
    /// True only when movement is enabled and the rigidbody's Y position is not frozen.
    /// </summary>
    public bool IsMinerMoving
    {
        get
        {
            return IsMoveEnabled && ((minerRigidbody.constraints & RigidbodyConstraints.FreezePositionY) == 0);
        }
    }

    /// <summary>
    /// Target column index, changed by swipes, ice and nothing else in steering. The miner's x
    /// follows it through Angle.
    /// </summary>
    private int aktualCol;

    /// <summary>
    /// Ramp for the follow delay. It rises by 1 per turning step until slow reaches 1 and falls
    /// back while balancing.
    /// </summary>
    private int _lightStep = 1;
    public bool IsMoveEnabled = false;

    public float Angle = 0f;

    public float CalcAngle = 0;

    public Vector3 moveVector;

    /// <summary>
    /// Order per step: blink alpha, effect timers, near-miss time scale, steering and velocity,
    /// magic expiry, oil expiry, then the timed-mode limits.
    /// </summary>
    private void FixedUpdate()
    {
        if (EnergyManagerWithBatteries.Instance.tutorialImortality && minerBlick <= 0)
        {
            minerBlick = 0.333333f;
        }
        if (minerBlick > 0)
        {
            float lastBlick = minerBlick - Time.fixedDeltaTime;
            float alpha = 1f;
            if (lastBlick > 0.05f)
            {
                // Triangle wave with a 1/3 s period; for example, 0.4 s left gives 2.4 → 0.4 →
                // |−0.6| = 0.6 alpha.
                alpha = lastBlick * 6f;
                while (alpha > 2)
                {
                    alpha -= 2;
                }
                alpha = Mathf.Abs(alpha - 1);
                minerBlick = lastBlick;
            }
            else
            {
                minerBlick = float.MinValue;
            }
            minerAnimator.setAlpha(alpha);
        }

        if (IsAlive)
        {
            if ((minerRigidbody.constraints & RigidbodyConstraints.FreezePositionY) == 0)
            {
                // Dig time counts only while the rigidbody can move vertically.
                digTime += Time.fixedDeltaTime;
            }
            if (invertedControllTime > 0)
            {
                invertedControllTime -= Time.fixedDeltaTime;

                if (invertedControllTime <= 0)
                {
                    this.stateDisplayer.stopControl();
                }
            }
            if (halucinogenTime > 0)
            {
                halucinogenTime -= Time.fixedDeltaTime;

                if (halucinogenTime <= 0)
                {
                    FinishHalucinogen();
                }
            }
            if (this.slimeProgressTime > 0)
            {
                float resTime = this.slimeProgressTime - Time.fixedDeltaTime;
                if (resTime > 0)
                {
                    this.slimeProgressTime = resTime;
                }
                else
                {
                    this.slimeMult = 1;
                    this.slimeProgressTime = -1;
                }
            }
        }

        if (fromNearMiss <= 0.9f)
        {
            if (fromNearMiss < 0.1f)
            {
                // Slow motion eases in over 0.1 s, for example 0.05 gives 1 − 0.7×0.5 = 0.65.
                // After that the formula gives values such as 0.04 at 0.1, which the 0.3 floor
                // lifts, and 0.47 at 0.5. Past 0.5, normal speed returns.
                Time.timeScale = 1f - ((0.7f) * (fromNearMiss * 10f));
            }
            else
            {
                float timeSlow = 0.2f + 0.7f * ((fromNearMiss - 0.25f) / 0.65f);
                if (timeSlow < 0.3f)
                {
                    Time.timeScale = 0.3f;
                }
                else
                {
                    Time.timeScale = timeSlow;
                }
            }
            fromNearMiss += Time.fixedDeltaTime;
            if (fromNearMiss > 0.5f)
            {
                Time.timeScale = 1f;
            }
        }
        if (Time.timeScale > 0)
        {
            // Scaling the physics step with timeScale keeps the number of fixed steps per real
            // second at 50 during slow motion.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }
        if (IsMoveEnabled)
        {
            HandleInputState();

            float slow = _lightStep * this.LightDelayChange;

            float tangens = this.distToMyCol();

            if (Mathf.Abs(tangens) > 0.55f)
            {
                float changeAngle = tangens > 0f ? this.ChangePerFixedTurning : -this.ChangePerFixedTurning;

                this.Angle += changeAngle;

                // Reversing adds 1.5 times more on top; for example, Angle -10 with +2.4 becomes
                // -7.6, then -4.0.
                if ((this.Angle < 0f && changeAngle > 0f) || (this.Angle > 0f && changeAngle < 0f))
                {
                    this.Angle += changeAngle * 1.5f;
                }

                this.Angle = this.Angle < 0f ? Mathf.Max(this.Angle, -this.MaxShift) : Mathf.Min(this.Angle, this.MaxShift);

                // The model faces the steering direction by rotating 180° about up and mirroring z
                // scale.
                if ((!this._turnedLeft && changeAngle > 0f) || (this._turnedLeft && changeAngle < 0f))
                {
                    this.MinerTransform.Rotate(Vector3.up, 180f);
                    Vector3 ls = this.MinerTransform.localScale;
                    ls.z *= -1;
                    this.MinerTransform.localScale = ls;
                    this._turnedLeft = !this._turnedLeft;
                }

                // SmoothStep from 1 down toward LightDelay as slow goes from 0 to 1.
                this.Follower.Delay = Mathf.SmoothStep(this.LightDelay, 1f, 1f - slow);
                if (slow < 1)
                {
                    _lightStep++;
                }
            }
            else
            {
                // Returns toward 0 in steps until within the step size plus 0.4, then snaps to
                // exactly 0.
                if (Math.Abs(this.Angle) >= this.ChangePerFixedBalancing + 0.4f)
                {
                    float changeAngle = this.Angle > 0f ? -this.ChangePerFixedBalancing : this.ChangePerFixedBalancing;

                    this.Angle += changeAngle;
                }
                else
                {
                    this.Angle = 0f;
                }
                this.Follower.Delay = Mathf.SmoothStep(this.LightDelay, 1f, 1f - slow);
                if (slow > 0)
                {
                    _lightStep--;
                }
            }

            this.UpdateVelocity(this.Angle);

            // Crossing a bound puts the miner 0.25 back inside and cancels the tilt.
            if (this.HasReachedLeftBoundary)
            {
                ToolsGameObject.UpdateXPosition(this.cachedTransform, this.LeftMoveBoundX + 0.25f);
                this.Angle = 0f;
            }
            else if (this.HasReachedRigtBoundary)
            {
                ToolsGameObject.UpdateXPosition(this.cachedTransform, this.RightMoveBoundX - 0.25f);
                this.Angle = 0f;
            }

        }

        if (FunSingleton<GemSetManager>.Instance.inUse)
        {
            // Time with Y frozen pushes the start time forward, so it does not use up the magic
            // period.
            if ((minerRigidbody.constraints & RigidbodyConstraints.FreezePositionY) > 0)
            {
                FunSingleton<GemSetManager>.Instance.startUseTime += Time.fixedDeltaTime;
            }
            if (Time.time - magicTime > FunSingleton<GemSetManager>.Instance.startUseTime)
            {
                this.endMagic();
            }
        }

        if (oilSpeedUse)
        {
            oilSpeedTime -= Time.fixedDeltaTime;
            if (oilSpeedTime <= 0)
            {
                stopOil();
            }
        }

        // The mouth locks to the bad state for the last 3 seconds of timed mode.
        if (isSpeed && digTime + 3 > liveTime && !mouth.isLocked)
        {
            mouth.lockInState(MinerMouthInGame.MouthState.bad);
        }

        if (isSpeed && digTime > liveTime && IsAlive)
        {
            Kill();
            endAnimator.showFromTimeLeft();
        }
    }

	public GeneratorController gridGenerator;

    /// <summary>
    /// The speed factor combines spiderweb and slime. The lerp factor is 0.3/mul, which Mathf.Lerp
    /// clamps to 1; for example, current 10, target 20 and mul 1 give 13. Visible tilt is a third
    /// of the angle, with its sign flipped while cutting or in magic without drilling, and again in
    /// upward mode. Sideways speed is a fixed 26 × sign × mul whenever there is any angle.
    /// </summary>
    private void UpdateVelocity(float byAngle)
    {
        float mul = 1f;
        if (useSpiderwebSpeed)
        {
            mul = 0.4f;
            if (realDrilling || FunSingleton<GemSetManager>.Instance.inUse)
            {
                mul = 0.6f;
            }
        }
        mul *= slimeMult;
        this.CurrentSpeed = Mathf.Lerp(this.CurrentSpeed, this.CurrentDestinationSpeed * mul, 0.3f / mul);

        float sub = 0.333f;
        if (isUpUpUp)
        {
            sub = -sub;
        }
        // The condition groups as realDrilling || (inUse && !canDrill), since && binds tighter
        // than ||.
        this.transform.rotation = Quaternion.AngleAxis(-byAngle * ((realDrilling || FunSingleton<GemSetManager>.Instance.inUse && !canDrill) ? -sub : sub), Vector3.forward);

        float shiftX = 0f;
        if (byAngle != 0 && CurrentSpeed > 0.1f)
        {
            shiftX = 26f * Mathf.Sign(byAngle) * mul;
        }

        if (isUpUpUp)
        {
            this.moveVector = new Vector3(shiftX, this.CurrentSpeed, 0);
        }
        else
        {
            this.moveVector = new Vector3(shiftX, -this.CurrentSpeed, 0);
        }

        // speedScale converts scene-unit speed into the rigidbody velocity.
        this.minerRigidbody.velocity = this.moveVector * FunSingleton<SizeManagerForGeneratig>.Instance.speedScale;
    }
}
