/*
 * Builds, for one generator config of a mine, a weighted table of what the dig spawns next, and
 * draws from it. prepareGame makes one node per shape group (good, easy, hard, bad) and one each
 * for magic flask, ingredients and empty vial, weighted by the mine's probability points.
 * setProbabilities then zeroes nodes with nothing to spawn and sums the weights. chooseGetter
 * draws a node by weight, then an evenly chosen member of it. Only config 0 prepares the
 * ingredient and flask pools and initialises every shape.
 */
using System.Collections.Generic;

// The shape pool of one config of a mine.
public class AttributeAffectedProbabilityPool : GeneratedObjectGetter
{
	/// <summary>
	/// How many times a shape holding a Diamond is listed in its node; at 3 it is three times as
	/// likely as a plain shape in the same group.
	/// </summary>
	public static int crystalProbabilityMultiplayer = 1;

	class Node : BaseProbabilityNode
	{
		public List<GeneratedObjectGetter> getters = new List<GeneratedObjectGetter>();
	}

	List<Node> nodes = new List<Node>();
	int sumProbability;
	SingleObjectGetter emptyVial;

	public bool prepareGame(DataForMine mine, int configIndex, GeneratorPools pool)
	{
		// A missing mine or an out-of-range index returns false and leaves the previous nodes in
		// place.
		if (mine == null || configIndex < 0 || configIndex >= mine.configs.Count)
			return false;
		if (configIndex == 0)
		{
			bool heroic = InGameSerializedSingleton<MineManager>.Instance.isHeroic;
			pool.ingredients.preparByData(mine, heroic);
			pool.MagicFlask.preparByData(mine, heroic);
			initShapes(pool.good);
			initShapes(pool.easy);
			initShapes(pool.hard);
			initShapes(pool.bad);
		}
		if (emptyVial == null)
			emptyVial = gameObject.AddComponent<SingleObjectGetter>();
		emptyVial.prefabToGenerate = helper != null ? helper.getPrefab<EmptyManaVial>() : null;

		nodes = new List<Node>();
		addShapes(pool.good, mine.goodProbability);
		addShapes(pool.easy, mine.easyProbability);
		addShapes(pool.hard, mine.hardProbability);
		addShapes(pool.bad, mine.badProbability);
		addNode(mine.magicProbability, pool.MagicFlask);
		addNode(mine.ingredientProbability, pool.ingredients);
		// Without a found prefab the node gets no getter, so setProbabilities gives it weight zero
		// and it is never drawn.
		addNode(mine.emptyMagicProbability, emptyVial.prefabToGenerate != null ? emptyVial : null);
		setProbabilities();
		return true;
	}

	void initShapes(List<ShapeObjectGetter> shapes)
	{
		for (int i = 0; i < shapes.Count; i++)
			shapes[i].Initialise(helper);
	}

	void addShapes(List<ShapeObjectGetter> shapes, int points)
	{
		Node node = addNode(points, null);
		for (int i = 0; i < shapes.Count; i++)
		{
			int weight = shapes[i].Contains<Diamond>() ? crystalProbabilityMultiplayer : 1;
			for (int w = 0; w < weight; w++)
				node.getters.Add(shapes[i]);
		}
	}

	Node addNode(int points, GeneratedObjectGetter getter)
	{
		Node node = new Node();
		node.GenerationProbabiltyPoints = points;
		if (getter != null)
			node.getters.Add(getter);
		nodes.Add(node);
		return node;
	}

	public override void setProbabilities()
	{
		for (int i = 0; i < nodes.Count; i++)
			if (nodes[i].getters.Count == 0)
				nodes[i].GenerationProbabiltyPoints = 0;
		// The sum is what drawIndex draws against in chooseGetter.
		sumProbability = mapLimits(nodes);
	}

	public override GeneratedObjectGetter chooseGetter()
	{
		int i = drawIndex(nodes, sumProbability);
		if (i < 0)
			return null;
		return nodes[i].getters[UnityEngine.Random.Range(0, nodes[i].getters.Count)].chooseGetter();
	}
}
