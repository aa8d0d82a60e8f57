/*
 * Moves this object toward followedTransform plus offset on X and Y, once in Awake and then each
 * Update or FixedUpdate depending on UseFixedUpdate. X and Y are eased with Mathf.SmoothStep using
 * Delay as its interpolation value; forceY disables the eased Y path and snaps Y exactly instead.
 */
using UnityEngine;
//Script supposed to follow specified Transform.
public class FollowTransform : FunBehaviour {
    public Transform followedTransform;
    public bool UseFixedUpdate;
    public Vector3 offset;
    public bool followX = true;
    public bool followY = true;
    public bool forceY = false;
    float _delay;
    public float Delay
    {
        get { return _delay; }
        set { _delay = value;}
    }

    protected override void Awake()
    {
        // With Delay 1, SmoothStep returns the target, so following is immediate; a value of 0.5
        // would move halfway each call.
        Delay = 1.0f;
        base.Awake();
        if (forceY)
        {
            followY = false;
        }
        UpdatePosition();
    }

    void FixedUpdate()
    {
        if (UseFixedUpdate)
            this.UpdatePosition();
    }

    protected void Update()
    {
        if (!UseFixedUpdate)
            this.UpdatePosition();
    }

    void UpdatePosition()
    {
        if(followX)
            UpdateXPosition(Mathf.SmoothStep(transform.position.x, followedTransform.position.x + offset.x, Delay));
        if(followY)
            UpdateYPosition(Mathf.SmoothStep(transform.position.y, followedTransform.position.y + offset.y, Delay));
        if(forceY)
            UpdateYPosition(followedTransform.position.y + offset.y);
    }
}
