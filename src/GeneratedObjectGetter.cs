using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the components that choose what the generator places next. Choices are weighted by
/// probability points: each node's GenerateMappedLimit is the running total of points up to and
/// including it, and a draw below the total picks the first node whose limit exceeds it. A pool
/// chooses one of its getters; a leaf getter gives the prefabs: one, or the items of a shape in
/// order.
/// </summary>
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

	/// <summary>
	/// The getter that gives the next placement: this one for a leaf, a drawn one for a pool; null
	/// when nothing can be drawn.
	/// </summary>
	public virtual GeneratedObjectGetter chooseGetter()
	{
		return this;
	}

	/// <summary>
	/// How many items one placement from this getter has.
	/// </summary>
	public virtual int ShapeLength
	{
		get { return 1; }
	}

	/// <summary>
	/// Puts item inShape (0 for the first) of a placement into help when that prefab may be
	/// generated now; false otherwise. A pool hands the call on to a getter it draws.
	/// </summary>
	public virtual bool setObjectToGenerate(GeneratorHelper help, int inShape)
	{
		GeneratedObjectGetter getter = chooseGetter();
		return getter != null && getter != this && getter.setObjectToGenerate(help, inShape);
	}

	/// <summary>
	/// Rebuilds the running limits of nodes; returns their total.
	/// </summary>
	protected static int mapLimits<T>(List<T> nodes) where T : BaseProbabilityNode
	{
		int sum = 0;
		for (int i = 0; i < nodes.Count; i++)
		{
			sum += Mathf.Max(0, nodes[i].GenerationProbabiltyPoints);
			nodes[i].GenerateMappedLimit = sum;
		}
		return sum;
	}

	/// <summary>
	/// Index of the node a draw below total falls on; -1 when total is 0.
	/// </summary>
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
