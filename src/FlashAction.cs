/*
 * Spawns a pooled flash sprite parented at the origin of the miner's follower, and each fixed step
 * sets its alpha from FlashCurve sampled at the relative time. Finishing returns the flash
 * instance to the pool.
 */
using UnityEngine;

public class FlashAction : ActionWithDuration {
    public PoolableObject FlashSprite;
    private PoolableObject _flashInstance;
    private tk2dSprite _sprite;
    public EvaluableCurve FlashCurve;
    private float _elapsedTime;

    protected override void StartAction()
    {
        base.StartAction();
        _flashInstance = FlashSprite.PoolInstantiate();
        _flashInstance.transform.parent = FunSingleton<Miner>.Instance.Follower.transform;
        _flashInstance.transform.localPosition = Vector3.zero;
        _sprite = _flashInstance.GetComponent<tk2dSprite>();
        Debug.Log("Spawned " + _flashInstance);
        _elapsedTime = 0;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // Color is a struct, so it is copied, given the new alpha and assigned back as a whole.
        var color = _sprite.color;
        color.a = FlashCurve.animationCurve.Evaluate(this.RelativeTime);
        _sprite.color = color;
    }

    public override void FinishAction()
    {
        base.FinishAction();

        _flashInstance.PoolDestroy();
    }
}
