/*
 * A weighted pool of getters. setProbabilities must run first, because chooseGetter draws an index
 * using the sum it stores. The drawn node's getter chooses in turn, so pools can nest. A negative
 * draw or a node without a getter yields null.
 */
using System;
using System.Collections.Generic;

public class ProbabilityPool : GeneratedObjectGetter
{
	[Serializable]
	public class ProbabilityNode : BaseProbabilityNode
	{
		public GeneratedObjectGetter getter;
	}

	public List<ProbabilityNode> ProbablityNodes = new List<ProbabilityNode>();
	int sumProbability;

	public override void setProbabilities()
	{
		sumProbability = mapLimits(ProbablityNodes);
	}

	public override GeneratedObjectGetter chooseGetter()
	{
		int i = drawIndex(ProbablityNodes, sumProbability);
		return i >= 0 && ProbablityNodes[i].getter != null ? ProbablityNodes[i].getter.chooseGetter() : null;
	}
}
