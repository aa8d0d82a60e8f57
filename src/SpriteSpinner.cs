/// <summary>
/// Scrolls a reel of items down until it lands on a reward. startSpinn sets speed, reward and its
/// delay and plays the sound if allowed; OnEnable resumes the sound mid-spin. Each Update moves the
/// lowest item, items[topItem], down by speed times deltaTime, lays the rest distY apart above it,
/// and recycles items at or below -distY to the top, loading null or, once the delay runs out, the
/// reward a single time. After that a lowest item passing -distY is held there and speed drops to
/// 10. The reel stops once speed is at most minSpeed and items[topItem] is at or above -4,
/// reporting its reward and id through rotateStop.
/// </summary>
public class SpriteSpinner : UnityEngine.MonoBehaviour
{
	public SpinnerItem[] items;

	private int topItem;

	private float distY = 185f;

	private float speed = 300f;

	private float minSpeed = 180f;

	public EvaluableCurve slowDownCurve;

	private bool rotating;

	private float limitSpeed = 460f;

	public System.Action<SpinnerItem.SpinnerItemData, int> rotateStop;

	public int id;

	private bool lastGenerated;

	public UnityEngine.ParticleSystem particles;

	public UnityEngine.AudioSource sound;

	private SpinnerItem.SpinnerItemData canReward;

	private float rotateTime;

	private void Start()
	{
		slowDownCurve.XWhatGraphValue_1_EqualsTo = 300f;
		slowDownCurve.YWhatGraphValue_1_EqualsTo = 60f;
		UnityEngine.Vector3 localPosition = items[topItem].localPosition;
		for (int i = 0; i < items.Length; i++)
		{
			items[(topItem + i) % items.Length].setPosition(localPosition);
			localPosition.y -= distY;
		}
	}

	public void setTopSpinner(SpinnerItem.SpinnerItemData data)
	{
		items[topItem].reload(data);
	}

	public void startSpinn(float rotateSpeed, float slowDown, SpinnerItem.SpinnerItemData rew)
	{
		speed = rotateSpeed;
		slowDownCurve.XWhatGraphValue_1_EqualsTo = rotateSpeed;
		slowDownCurve.YWhatGraphValue_1_EqualsTo = slowDown;
		rotating = true;
		lastGenerated = false;
		canReward = rew;
		rotateTime = slowDown;
		if (InGameSerializedSingleton<Settings>.Instance.allowedSound)
		{
			sound.Play();
		}
	}

	private void OnEnable()
	{
		if (rotating && !sound.isPlaying && InGameSerializedSingleton<Settings>.Instance.allowedSound)
		{
			sound.Play();
		}
	}

	public void startBlick(bool playParticles)
	{
		items[topItem].startBlick((!playParticles) ? 0f : 0.6f);
		if (playParticles)
		{
			particles.Play();
		}
	}

	public void stopBlick()
	{
		items[topItem].stopBlick();
	}

	private void Update()
	{
		if (rotating)
		{
			if (speed > minSpeed || items[topItem].localPosition.y < -4f || !lastGenerated)
			{
				rotateTime -= UnityEngine.Time.deltaTime;
				float num = UnityEngine.Time.deltaTime * speed;
				UnityEngine.Vector3 localPosition = items[topItem].localPosition;
				localPosition.y -= num;
				if (localPosition.y < 0f - distY && lastGenerated)
				{
					localPosition.y = 0f - distY;
					speed = 10f;
				}
				for (int i = 0; i < items.Length; i++)
				{
					items[(topItem + i) % items.Length].setPosition(localPosition);
					localPosition.y += distY;
				}
				while (items[topItem].localPosition.y <= 0f - distY)
				{
					items[topItem].setPosition(localPosition);
					if (rotateTime <= 0f && !lastGenerated)
					{
						items[topItem].reload(canReward);
						lastGenerated = true;
					}
					else
					{
						items[topItem].reload(null);
					}
					topItem = (topItem + 1) % items.Length;
				}
			}
			else
			{
				rotating = false;
				sound.Stop();
				if (rotateStop != null)
				{
					rotateStop(items[topItem].getReward(), id);
				}
			}
		}
	}
}
