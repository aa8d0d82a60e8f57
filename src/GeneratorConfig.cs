/// <summary>
/// One depth band of a mine's generation: the pool that picks shapes, the chance that a cell left
/// free by the shapes gets a single item, the pool those single items come from, and the depth in
/// meters at which the generator moves on to the next band.
/// </summary>
[System.Serializable]
public class GeneratorConfig
{
	public AttributeAffectedProbabilityPool PrefabContainer;
	public float ProbabilityToGenerate;
	public float SwitchNextOnDepthReached;
	public ProbabilityPool SingleItems;
}
