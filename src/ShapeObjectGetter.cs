using System.Collections.Generic;

/// <summary>
/// One shape of a mine: the objects named by itemNames (the mine data's list for that shape),
/// placed in that order one after another down a column. Item i is placed only if its prefab
/// allows it inside a shape at index i.
/// </summary>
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
		GeneratedObject prefab = prefabs[inShape];
		if (prefab == null || !prefab.canGenerate(inShape))
			return false;
		help.setGO(prefab);
		return true;
	}
}
