/// <summary>
/// Animates a pooled, clickable coin through eight frames and can slide it. setFor stores the
/// index, randomizes the frame and a 0.08 to 0.16 s timer so the sprite steps at once, and
/// re-enables the collider. Each Update adds deltaTime and advances one frame per 0.08 s, wrapping
/// after eight; frame n shows spriteNameFormated with n+1. moveTo and moveToSp, ignored while a
/// move runs, add dir times speed each frame for the given frames, then call their callback once. A
/// click reports the index through onClick, moves the coin to the front panel and tweens it to
/// targets[1] before freeing it to the pool.
/// </summary>
public class CoinInMineMap : PoolableObject
{
	private const int maxFrame = 8;

	private const float frameTime = 0.08f;

	public UISprite mySpritre;

	public string spriteNameFormated = "mince_{0:00}";

	public UnityEngine.BoxCollider boxCollider;

	private int myIndex;

	private float timer;

	private int useFrame;

	private UnityEngine.Vector3 moveDir = UnityEngine.Vector3.zero;

	private bool selfmoving;

	private int moveFrames;

	private float moveSpeed;

	private System.Action moveEndCallback;

	private System.Action<CoinInMineMap> moveSpEndCallBack;

	public System.Action<int> onClick;

	private TweenPositionGlobal tp;

	protected override void Awake()
	{
		base.Awake();
		UIEventListener.Get(base.gameObject).onClick += clicked;
	}

	private void clicked(UnityEngine.GameObject go)
	{
		if (onClick != null)
		{
			onClick(myIndex);
		}
		boxCollider.enabled = false;
		base.gameObject.SetActive(false);
		base.transform.parent = ScreenGuiContainer.Instance.frontPanel;
		base.gameObject.SetActive(true);
		UnityEngine.Vector3 localPosition = base.transform.localPosition;
		localPosition.z = 0f;
		base.transform.localPosition = localPosition;
		UnityEngine.Vector3 position = ScreenGuiContainer.Instance.targets[1].position;
		position.z = base.transform.position.z;
		tp = TweenPositionGlobal.Begin(base.gameObject, 0.5f, position);
		tp.onFinished += delegate
		{
			MarkAsPoolFree();
		};
	}

	public void moveTo(UnityEngine.Vector3 dir, int frames, float speed, System.Action callback)
	{
		if (!selfmoving)
		{
			selfmoving = true;
			moveFrames = frames;
			moveSpeed = speed;
			moveEndCallback = callback;
			moveDir = dir;
		}
	}

	public void moveToSp(UnityEngine.Vector3 dir, int frames, float speed, System.Action<CoinInMineMap> callback)
	{
		if (!selfmoving)
		{
			selfmoving = true;
			moveFrames = frames;
			moveSpeed = speed;
			moveSpEndCallBack = callback;
			moveDir = dir;
		}
	}

	public void setFor(int index)
	{
		if (tp != null)
		{
			tp.enabled = false;
		}
		myIndex = index;
		timer = UnityEngine.Random.Range(0f, 0.08f) + 0.08f;
		useFrame = UnityEngine.Random.Range(0, 8);
		updateSprite();
		boxCollider.enabled = true;
	}

	private void updateSprite()
	{
		int num = useFrame;
		while (timer >= 0.08f)
		{
			timer -= 0.08f;
			num = (num + 1) % 8;
		}
		if (num != useFrame)
		{
			mySpritre.spriteName = string.Format(spriteNameFormated, num + 1);
			useFrame = num;
		}
	}

	private void Update()
	{
		timer += UnityEngine.Time.deltaTime;
		updateSprite();
		if (selfmoving)
		{
			if (moveFrames > 0)
			{
				base.transform.localPosition += moveDir * moveSpeed;
				moveFrames--;
				return;
			}
			selfmoving = false;
			if (moveEndCallback != null)
			{
				moveEndCallback();
				moveEndCallback = null;
			}
			if (moveSpEndCallBack != null)
			{
				moveSpEndCallBack(this);
				moveSpEndCallBack = null;
			}
		}
	}
}
