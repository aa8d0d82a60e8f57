using UnityEngine;

/// <summary>
/// Gives one prefab, whenever that prefab allows another instance.
/// </summary>
public class SingleObjectGetter : GeneratedObjectGetter
{
	public GeneratedObject prefabToGenerate;

	/// <summary>
	/// Readies the getter for a mine before a dig.
	/// </summary>
	public virtual void preparByData(DataForMine mine, bool heroic)
	{
		setProbabilities();
	}

	public override bool setObjectToGenerate(GeneratorHelper help, int inShape)
	{
		if (prefabToGenerate == null || !prefabToGenerate.canGenerate(inShape))
			return false;
		help.setGO(prefabToGenerate);
		return true;
	}
}
