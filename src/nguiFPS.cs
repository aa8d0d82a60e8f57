/*
 * Measures frame rate and shows it on a UILabel as "(recent minimum) current average". Update sums
 * timeScale divided by deltaTime each frame. The FPS coroutine turns the sum into an average every
 * `frequency` seconds and tracks a rolling minimum. updateDisplay copies the text and colour to
 * the label once per second.
 */
using UnityEngine;
using System.Collections;


class nguiFPS : MonoBehaviour
{
    public Rect startRect = new Rect(10, 10, 75, 50);        
	public bool updateColor = true;        
	public bool allowDrag = true;          
	public float frequency = 0.1F;          
	public int nbDecimal = 1;               

	float accum = 0;
	int frames = 0;
	Color color = Color.white; 
	string sFPS = "";
	/// <summary>
	/// Rebuilt in Awake from nbDecimal clamped to 0 to 10; for example, 2 gives "({0:f2}) {1:f2}".
	/// </summary>
	string format = "({0:f1}) {1:f1}";
	int timerInstance;
	float[] minInLast = new float[20];
	UILabel label;
	int lastIndex = 0;

	/// <summary>
	/// Lowers every slot to the new sample, resets the current slot and returns the next one, which
	/// was last reset 19 samples ago. The result is therefore the minimum of the last 19 samples.
	/// Slots start at 0, so the minimum reads 0 until each slot has been reset once.
	/// </summary>
	float fillAndGetNext(float fps)
	{
		for (int i = 0; i < minInLast.Length; ++i)
		{
			if (minInLast[i] > fps)
			{
				minInLast[i] = fps;
			}
		}

		minInLast[lastIndex] = float.MaxValue;

		lastIndex = (lastIndex + 1) % minInLast.Length;
		return minInLast[lastIndex];
	}

    void Awake()
    {
        format = "(" + "{0:f" + Mathf.Clamp(nbDecimal, 0, 10) + "}) "
            + "{1:f" + Mathf.Clamp(nbDecimal, 0, 10) + "}";

		label = GetComponent<UILabel>();
    }

    void OnEnable()
    {
        // Starts at 1 so the first average never divides by zero.
        frames = 1;
		StartCoroutine(FPS());
		CancelInvoke("updateDisplay");
		InvokeRepeating("updateDisplay", 0, 1);
    }

	void Update() {
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}
	void updateDisplay()
	{
		label.text = sFPS;
		label.color = color;
	}

	IEnumerator FPS() {
        while (true)
        {
            float fps = accum / ((float)frames);
			sFPS = string.Format(format, fillAndGetNext(fps), fps);
            color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);

            accum = 0f;
            frames = 0;

			yield return new WaitForSeconds(frequency);
        }
    }
}
