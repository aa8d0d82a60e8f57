/*
 * Base for weighted pickers of what to generate. Subclasses set cumulative node limits with
 * mapLimits, and drawIndex draws a point below the total and returns the first node whose limit
 * exceeds it. setObjectToGenerate passes the work to whatever chooseGetter returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A node's GenerateMappedLimit is the running total of probability points up to and including it.
public abstract class GeneratedObjectGetter : MonoBehaviour
{
	[Serializable]
	public class BaseProbabilityNode
	{
		public int GenerationProbabiltyPoints;
		public int GenerateMappedLimit;
	}

	[NonSerialized]
	public bool WasInitialised;
	protected GeneratorHelper helper;

	public virtual void Initialise(GeneratorHelper help)
	{
		helper = help;
		WasInitialised = true;
		setProbabilities();
	}

	public virtual void setProbabilities()
	{
	}

	public virtual GeneratedObjectGetter chooseGetter()
	{
		return this;
	}

	public virtual int ShapeLength
	{
		get { return 1; }
	}

	public virtual bool setObjectToGenerate(GeneratorHelper help, int inShape)
	{
		GeneratedObjectGetter getter = chooseGetter();
		// The base chooseGetter returns this, so the check ends recursion and the base reports
		// nothing chosen.
		return getter != null && getter != this && getter.setObjectToGenerate(help, inShape);
	}

	protected static int mapLimits<T>(List<T> nodes) where T : BaseProbabilityNode
	{
		int sum = 0;
		for (int i = 0; i < nodes.Count; i++)
		{
			// Negative points count as zero. Points 2, 0, 3 give limits 2, 2, 5, so draws 0–1 pick
			// node 0 and draws 2–4 pick node 2.
			sum += Mathf.Max(0, nodes[i].GenerationProbabiltyPoints);
			nodes[i].GenerateMappedLimit = sum;
		}
		return sum;
	}

	protected static int drawIndex<T>(List<T> nodes, int total) where T : BaseProbabilityNode
	{
		if (total <= 0)
			return -1;
		int draw = UnityEngine.Random.Range(0, total);
		for (int i = 0; i < nodes.Count; i++)
			if (draw < nodes[i].GenerateMappedLimit)
				return i;
		return -1;
	}
}
