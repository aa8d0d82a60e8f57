/*
 * Enemy that waits just off the screen edge, with an optional warning sign tracking the miner,
 * until its start trigger fires. It then moves 100 units vertically at WormBody.speedInGame toward
 * the sign's column. When the ObjectMover reports the move ended, it removes itself through
 * GeneratorParent. The trigger is made a child in InitialiseObject, detached in Update and
 * re-attached in FreeResources, so it goes back to the pool with the enemy.
 */
using UnityEngine;

[RequireComponent(typeof(ObjectMover))]
public class TargetingEnemy : Enemy {
    public ObjectMover Mover;
    public WarningSign WarningSignPrefab;

    private int _distanceCovered;
    private WarningSign _sign;
    private Vector3[] _originalPositions;

    public ActionTrigger startTrigger;

    private Transform triggerTransform;
    public bool started ;
    /// <summary>
    /// Local offset of the start trigger; its y is negated when isUpUpUp is set.
    /// </summary>
    static public Vector3 triggerPosition = new Vector3(0, 35, 0);
    protected override void Awake() {
        base.Awake();
        startTrigger.Triggered += handleMoveStart;
    }

    public override void InitialiseObject() {
        base.InitialiseObject();
        started = false;
        _distanceCovered = 0;

        if (Mover == null) {
            Mover = GetComponent<ObjectMover>();
        }
        Mover.TransformToMove = transform;
        Mover.enabled = false;

        if (WarningSignPrefab != null) {
            float y;
            // The sign sits 2 units inside the top edge of the view with isUpUpUp, or 2 units
            // inside the bottom edge otherwise, at the miner's x and one unit lower in z.
            if (FunSingleton<Miner>.Instance.isUpUpUp) {
                y = Camera.main.ViewportToWorldPoint(new Vector2(1, 1)).y - 2f;
            }
            else {
                y = Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).y + 2f;
            }
            _sign = WarningSignPrefab.PoolInstantiate(new Vector3(
                    FunSingleton<Miner>.Instance.transform.position.x,
                    y,
                    FunSingleton<Miner>.Instance.transform.position.z - 1), Quaternion.identity) as WarningSign;
        } else {
            _sign = null;
        }
        // Subscribed on each initialisation and removed in FreeResources, so reuse from the pool
        // does not stack handlers.
        Mover.MoveEnded += handleMoveEnd;

        if (triggerTransform == null) {
            triggerTransform = startTrigger.transform;
        }
        triggerTransform.parent = transform;
        triggerTransform.localScale = Vector3.one;

        if (FunSingleton<Miner>.Instance.isUpUpUp) {
            Vector3 newPos = triggerPosition;
            newPos.y = - triggerPosition.y;
            triggerTransform.localPosition = newPos;
        }
        else {
            triggerTransform.localPosition = triggerPosition;
        }
    }
    public override void UpdatePosition(int col, int row) {
        base.UpdatePosition(col, row);
        if (_sign != null)
            UpdateXPosition(_sign.transform.position.x);
    }

    private void handleMoveStart() {
        // Runs only once per initialisation; started is reset in InitialiseObject.
        if (started) {
            return;
        }
        started = true;
        // distToMyCol is added to the sign's x, and that sum is used for both the enemy's x and
        // the mover's target x.
        float dist = FunSingleton<Miner>.Instance.distToMyCol();
        if (_sign != null) {
            UpdateXPosition(_sign.transform.position.x + dist);
            
            Mover.Target = new Vector3(_sign.transform.position.x + dist,
                                       transform.localPosition.y + 100f,
                                       FunSingleton<Miner>.Instance.transform.position.z);
        } else {
            Mover.Target = new Vector3(transform.localPosition.x,
                                       transform.localPosition.y + 100f,
                                       FunSingleton<Miner>.Instance.transform.position.z);
        }
        Mover.speed = WormBody.speedInGame;
        Mover.enabled = true;

        // The sign is released to the pool as soon as the attack starts.
        if (_sign != null)
            _sign.MarkAsPoolFree();
    }

    private void handleMoveEnd() {
        GeneratorParent.DestroyObjectAtMapped(mappedPositions[0], this, false);
    }

    public override void FreeResources() {
        base.FreeResources();
        Mover.MoveEnded -= handleMoveEnd;
        Mover.MoveStarted -= handleMoveStart;
        if (_sign != null && _sign.StateInPool == PoolableObject.STATE_IN_POOL.USED)
            _sign.MarkAsPoolFree();

        triggerTransform.parent = transform;
    }

    protected virtual void Update() {
        // Assigning parent keeps the world position, so the trigger stays where it was placed
        // while the enemy is held at the screen edge below.
        if (triggerTransform != null && triggerTransform.parent == transform) {
            triggerTransform.parent = transform.parent;
        }
        // Until it moves, the enemy is held off-screen. With isUpUpUp it sits 3 units above the
        // top edge, plus 1.5 per worm segment when a sign is used (9 segments give 16.5).
        // Otherwise it sits 2 units below the bottom edge.
        if (!Mover.IsMoving) {
            if (FunSingleton<Miner>.Instance.isUpUpUp) {
                if (WarningSignPrefab != null)
                    UpdateYPosition(Camera.main.ViewportToWorldPoint(new Vector2(1, 1)).y + 3f + WormBody.bodyCount * 1.5f);
                else
                    UpdateYPosition(Camera.main.ViewportToWorldPoint(new Vector2(1, 1)).y + 3f);
            }
            else
                UpdateYPosition(Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).y - 2f);
        }

    }

    public void OnDisable() {
        if (_sign != null) {
            _sign.gameObject.SetActive(false);
        }
    }

    public bool isCollected() {
        return HasCollidedSinceInstatiation;
    }
}
