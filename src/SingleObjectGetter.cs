/*
 * Generates one fixed prefab: a shape is accepted only when that prefab is set and allows it, and
 * the prefab is then handed to the helper.
 */
using UnityEngine;

public class SingleObjectGetter : GeneratedObjectGetter
{
	public GeneratedObject prefabToGenerate;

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
