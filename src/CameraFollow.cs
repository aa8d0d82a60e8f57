/*
 * Keeps the camera's x and z where Awake placed them and moves its y to the followed miner's y
 * every physics step, adding a constant Offset.
 */
using UnityEngine;

public class CameraFollow : FunBehaviour
{
    private Transform followedTransform;

    private Vector3 startPosition;

    public bool FollowX;
    public bool FollowY;
	public Vector3 Offset;

    private Vector2 velocity = new Vector2(0f, 0f);
    private Vector3 _bufferNextPosition = new Vector3(0, 0, 0);

    public void callUpdate()
    {
        FixedUpdate();
    }

    protected virtual void FixedUpdate()
    {
        if (followedTransform != null)
        {
            // Restoring the buffer first removes the Offset added on the previous step, so the
            // offset never piles up from one step to the next.
            transform.position = _bufferNextPosition;
            _bufferNextPosition.x = transform.position.x;
            _bufferNextPosition.z = transform.position.z;
            _bufferNextPosition.y = followedTransform.position.y;
            transform.position = _bufferNextPosition + Offset;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        followedTransform = FunSingleton<Miner>.Instance.transform;
        UpdateXPosition(FunSingleton<GameController>.Instance.StartCenterPosition.x);
        UpdateYPosition(FunSingleton<GameController>.Instance.StartCenterPosition.y);
        // The buffer is seeded after the start position is applied, so the first FixedUpdate
        // starts from there and not from the origin.
        startPosition = _bufferNextPosition = this.transform.position;
    }
}
