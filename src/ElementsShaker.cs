/*
 * Moves the object in a randomly wandering circle around where it started. On its first Update it
 * records the start position and draws a random first change time, spin direction and radius.
 * After that, every 1.5 seconds of game time the direction flips with a 40% chance and the radius
 * is redrawn with a 60% chance.
 */
using UnityEngine;

public class ElementsShaker : MonoBehaviour
{
	Vector3 dir;

	Vector3 startPos;
	float _R = 0.05f;
	float angle;
	float _genTime;
	bool to;

	float lastAngle = 0;
	float lastR = 0;

	public bool isInit = false;
	void Update()
	{

		if (!isInit)
		{
			isInit = true;
			dir = Random.insideUnitCircle;
			startPos = transform.localPosition;
			_genTime = Random.Range(0, 2.5f);
			if (Random.Range(0f, 1f) < 0.5f)
			{
				to = !to;
			}
			// This is the integer overload, so the radius is a whole number from 3 to 29; the
			// upper bound is exclusive.
			_R = Random.Range(3,30);
		}
		if (Time.time > _genTime)
		{
			_genTime += 1.5f;
            if (Random.Range(0f, 1f) < 0.4f)
            {
			    to = !to;
            }
            if (Random.Range(0f, 1f) < 0.6f)
            {
			    _R = Random.Range(3,30);
            }
		}
		if (to)
		{
			angle += Time.deltaTime;
		}
		else
		{	
			angle -= Time.deltaTime;
		}

		// The lerp factor is deltaTime, so the shown angle and radius trail their targets. Because
		// lastR starts at 0, the circle grows outward from startPos.
		lastAngle = Mathf.Lerp(lastAngle, angle, Time.deltaTime);
		lastR = Mathf.Lerp(lastR, _R , Time.deltaTime);

		transform.localPosition = startPos + new Vector3(Mathf.Cos(lastAngle)* lastR, Mathf.Sin(lastAngle)* lastR, 0);

	}
}
