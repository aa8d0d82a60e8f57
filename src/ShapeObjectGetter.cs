/*
 * Resolves prefab names into prefabs during Initialise, then hands out the prefab at a given
 * position in the shape. ShapeLength counts every name, including unknown ones kept as null
 * entries, so positions stay aligned with itemNames.
 */
using System.Collections.Generic;

// Placed in order down a column.
public class ShapeObjectGetter : GeneratedObjectGetter
{
	public IList<string> itemNames;
	List<GeneratedObject> prefabs = new List<GeneratedObject>();

	public override void Initialise(GeneratorHelper help)
	{
		prefabs = new List<GeneratedObject>();
		if (itemNames != null)
			for (int i = 0; i < itemNames.Count; i++)
			{
				GeneratedObject prefab = help.getPrefab(itemNames[i]);
				if (prefab == null)
					UnityEngine.Debug.LogError("ShapeObjectGetter " + name + " - unknown prefab " + itemNames[i]);
				// Added even when null, so index i still matches itemNames[i].
				prefabs.Add(prefab);
			}
		base.Initialise(help);
	}

	public bool Contains<T>() where T : GeneratedObject
	{
		for (int i = 0; i < prefabs.Count; i++)
			if (prefabs[i] is T)
				return true;
		return false;
	}

	public override int ShapeLength
	{
		get { return prefabs.Count; }
	}

	public override bool setObjectToGenerate(GeneratorHelper help, int inShape)
	{
		// inShape must be below ShapeLength. A null prefab, or one that refuses this position,
		// returns false without setting anything.
		GeneratedObject prefab = prefabs[inShape];
		if (prefab == null || !prefab.canGenerate(inShape))
			return false;
		help.setGO(prefab);
		return true;
	}
}
