// One depth band of a mine's generation.
[System.Serializable]
public class GeneratorConfig
{
	public AttributeAffectedProbabilityPool PrefabContainer;
	public float ProbabilityToGenerate;
	public float SwitchNextOnDepthReached;
	public ProbabilityPool SingleItems;
}
